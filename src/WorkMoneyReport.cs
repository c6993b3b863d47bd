/*
 * Computes each guider's commission over a date range and shows it as a Crystal report, with a
 * drill-down subreport of the individual commissioned sales. The constructor builds a date-range
 * parameter box and relays base-class progress through Completed. Show loads the .rpt, binds it to
 * a new viewer and fills the title and yyyy-MM-dd date parameters. It then runs the per-guider
 * total query and sets it as the report data before base.ShowReport. Drilling down reads the dates
 * back from the viewer parameters and fills the first subreport with the matching detail rows.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using CalmeVik.BRIMETEC.StatisticalReport.Common;
using CalmeVik.BRIMETEC.Facade;
using CrystalDecisions.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using CalmeVik.BRIMETEC.DBUtility;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    /// <summary>
    /// 导购员提成报表
    /// </summary>
    public class WorkMoneyReport : ReportBase
    {
        /// <summary>
        /// Backing delegate for Completed; Show invokes it directly without a null check, so a
        /// subscriber must be attached before Show runs.
        /// </summary>
        private CompleteHandler _completed;
        private string strTitle;
        private GroupBox paramGPBControl;

        /// <summary>
        /// Explicit accessors keep handlers in _completed, separate from the base class's delegate,
        /// which is relayed through Completing.
        /// </summary>
        public override event CompleteHandler Completed
        {
            add
            {
                _completed += value;
            }
            remove
            {
                _completed -= value;
            }
        }

        /// <summary>
        /// 新建一个 导购员提成报表 对象
        /// </summary>
        public WorkMoneyReport()
        {
            strTitle = "销售人员药品提成报表";
            // Defaults to the last month; Show and the drill-down depend on the dtpStart and
            // dtpEnd pickers in this box.
            paramGPBControl = GetParametDate(System.DateTime.Now.AddMonths(-1), System.DateTime.Now);
            base.Completed += new CompleteHandler(Completing);
        }

        /// <summary>
        /// 报表的标题
        /// </summary>
        public override string Title
        {
            get { return strTitle; }
        }

        public override GroupBox ParametControl
        {
            get { return paramGPBControl; }
            // A replacement box must still contain DateTimePickers named dtpStart and dtpEnd,
            // looked up by name in Show.
            set { paramGPBControl = value; }
        }

        /// <summary>
        /// 报表类型
        /// </summary>
        public override ReportType Type
        {
            get { return ReportType.Guider; }
        }

        private void Completing(int present)
        {
            _completed(present);
        }
        /// <summary>
        /// 显示报表
        /// </summary>
        public override void Show()
        {
            _completed(0);

            //创建查看器和报表实例
            CurReportViewer = new CrystalReportViewer();
            ReportDocument rptDoc = new ReportDocument();
            _completed(10);

            rptDoc.Load(GetReportPath(Report_PaperSize.A4Landscape) + "WorkedMoneyReport.rpt");
            // The subreport is filled lazily: its rows are queried only when the user drills in,
            // in Guider_DrillDownSubreport.
            CurReportViewer.DrillDownSubreport += new DrillSubreportEventHandler(Guider_DrillDownSubreport);
            //设置查看器的参数
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            _completed(20);

            //绑定报表于查看器
            CurReportViewer.ReportSource = rptDoc;

            // Read after ReportSource is set, so it holds the loaded report's fields; ReportTitle,
            // startDate and EndDate must exist in WorkedMoneyReport.rpt.
            ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
            //设置打印默认参数为当前配置中的打印机和纸型
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                rptDoc.PrintOptions.PrinterName = CalmeVik.BRIMETEC.Facade.SysDispositionFCD.ReportPrinter;
                rptDoc.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
            }
            _completed(30);

            //对应报表参数设置的时间控件中的值
            ParameterValues titleValues = new ParameterValues();
            ParameterDiscreteValue paramDV = new ParameterDiscreteValue();
            paramDV.Value = strTitle;
            titleValues.Add(paramDV);
            _completed(40);
            ParameterField paramField = paramFields["ReportTitle"];
            // The title replaces the CurrentValues collection, while the dates below are appended
            // to the existing ones.
            paramField.CurrentValues = titleValues;

            ParameterDiscreteValue paramDVStart = new ParameterDiscreteValue();
            // Stored as yyyy-MM-dd strings because the query parameters and the drill-down handler
            // both parse them back.
            paramDVStart.Value = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value.ToString("yyyy-MM-dd");
            ParameterDiscreteValue paramDVEnd = new ParameterDiscreteValue();
            paramDVEnd.Value = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value.ToString("yyyy-MM-dd");

            paramFields["startDate"].CurrentValues.Add(paramDVStart);
            paramFields["EndDate"].CurrentValues.Add(paramDVEnd);
            //设置相应的统计语句并应用于报表
            string strSql = @"select  (select Name from UserInfo where ID=Guider) as GuiderName,Guider,sum( [Count]*WorkMoney) as WorkedMoney from MdcRoom ,
                                            (SELECT Retail.BarCode,Retail.RetailDate,[Count],Guider from GuideRecord,Retail where GuideRecord.ConsumptionID=Retail.ConsumptionID and  Retail.RetailDate>=cdate(?) and Retail.RetailDate<cdate(?)) GuideRecordTemp
                                            where MdcRoom.BarCode=GuideRecordTemp.BarCode and WorkMoney>0 group by Guider";
            // Order matches the two ? marks: the start, then the end plus one day, an exclusive
            // bound so the whole end day is included.
            OleDbParameter[] sqlParams = new OleDbParameter[]
            {
                new OleDbParameter("@StartDate", paramDVStart.Value.ToString()),
                new OleDbParameter("@EndDate", Convert.ToDateTime(paramDVEnd.Value).AddDays(1).ToString("yyyy-MM-dd"))
            };

            _completed(50);


            // The grouped totals become the main report's data; subreport rows are supplied only
            // on drill-down.
            rptDoc.SetDataSource(SQLHelper.ExecuteDataTable(strSql, sqlParams));

            _completed(75);

            base.ShowReport();
            _completed(100);
        }
        #region 子报表
        /// <summary>
        /// Handles the viewer's DrillDownSubreport event; it reruns the date-range query per retail
        /// line and sets the result as the data of Subreports[0].
        /// </summary>
        private void Guider_DrillDownSubreport(object source, DrillSubreportEventArgs e)
        {
            PageView subRview = source as PageView;
            // Reads the start and end strings set in Show from the drilled page's parameters, so
            // the detail covers the same range as the totals.
            ParameterDiscreteValue paramDVStart = subRview.ParameterFieldInfo["startDate"].CurrentValues[0] as ParameterDiscreteValue;
            ParameterDiscreteValue paramDVEnd = subRview.ParameterFieldInfo["EndDate"].CurrentValues[0] as ParameterDiscreteValue;


            // Returns one row per commissioned retail line, with unit and factory names looked up
            // in BaseInfo and WorkedMoney = WorkMoney × Count, ordered by retail date, then
            // consumption.
            string strSql = @"SELECT   (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code =GuideRecordTemp.UnitCode)) as Unit ,
                                    (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code =MdcRoom.ProductionFactoryCode )) as ProductionFactory ,       
                                     GuideRecordTemp.BarCode,  GuideRecordTemp.[Count],  WorkMoney,
                                     WorkMoney*[Count] as  WorkedMoney,
                                       GuideRecordTemp.RetailDate,  MdcRoom.Name, 
                                       MdcRoom.LicenseTitle,  MdcRoom.Standards, 
                                       Guider, 
                                       ConsumptionID                                    
                                FROM  MdcRoom ,
                                            (SELECT Retail.BarCode,Retail.RetailDate,[Count],Guider ,GuideRecord.ConsumptionID,UnitCode from GuideRecord,Retail where GuideRecord.ConsumptionID=Retail.ConsumptionID and  Retail.RetailDate>=cdate(?) and Retail.RetailDate<cdate(?)) GuideRecordTemp
                                            where MdcRoom.BarCode=GuideRecordTemp.BarCode and WorkMoney>0 order by GuideRecordTemp.RetailDate ,ConsumptionID";

            OleDbParameter[] sqlParams = new OleDbParameter[]
            {
                new OleDbParameter("@StartDate", paramDVStart.Value.ToString()),
                new OleDbParameter("@EndDate", Convert.ToDateTime(paramDVEnd.Value).AddDays(1).ToString("yyyy-MM-dd"))
            };
            // ReportSource still holds the ReportDocument created in Show; only its first
            // subreport receives the detail table.
            ReportDocument rptDoc = CurReportViewer.ReportSource as ReportDocument;
            rptDoc.Subreports[0].SetDataSource(SQLHelper.ExecuteDataTable(strSql, sqlParams));
        }
        #endregion
    }
}
