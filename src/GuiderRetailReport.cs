/*
 * Produces a per-guider sales summary for a chosen date range as a Crystal report, with a
 * drill-down subreport that lists the individual retail lines. The constructor builds the
 * date-range parameter box and relays progress raised by the base class through the overridden
 * Completed event. Show loads the .rpt and binds it to a new viewer. It then fills the title and
 * date parameters from the pickers, runs the summary query and hands the table to the report
 * before calling base.ShowReport. When the user drills into a subreport, the handler reads the
 * dates back from the viewer's parameters and fills the first subreport with detail rows for the
 * same range.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using CalmeVik.BRIMETEC.StatisticalReport.Common;
using CrystalDecisions.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using CalmeVik.BRIMETEC.DBUtility;
using CalmeVik.BRIMETEC.Facade;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    /// <summary>
    /// 导购员药品销售报表
    /// </summary>
    public class GuiderRetailReport : ReportBase
    {
        /// <summary>
        /// Backing delegate for the overridden Completed event; Show and Completing invoke it
        /// directly with progress values from 0 to 100.
        /// </summary>
        private CompleteHandler _completed;
        private string strTitle;
        private GroupBox paramGPBControl;

        /// <summary>
        /// Explicit accessors store handlers in _completed rather than in the base class's
        /// delegate, so this class decides when progress is raised.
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
        /// 新建一个导购员药品销售报表对象
        /// </summary>
        public GuiderRetailReport()
        {
            strTitle = "销售人员药品销售报表";
            // The parameter box defaults to a range from one month ago to now; Show later reads
            // its dtpStart and dtpEnd pickers by name.
            paramGPBControl = GetParametDate(System.DateTime.Now.AddMonths(-1), System.DateTime.Now);
            // Relays the base class's own Completed notifications to the handlers stored in
            // _completed.
            base.Completed += new CompleteHandler(Completing);
        }

        /// <summary>
        /// 报表的标题
        /// </summary>
        public override string Title
        {
            get { return strTitle; }
        }

        /// <summary>
        /// A replacement box must still contain DateTimePickers named dtpStart and dtpEnd, because
        /// Show looks them up by name and casts them.
        /// </summary>
        public override GroupBox ParametControl
        {
            get { return paramGPBControl; }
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
            // Show invokes _completed without a null check, so at least one handler must be
            // subscribed to Completed before it runs.
            _completed(0);

            //创建查看器和报表实例
            CurReportViewer = new CrystalReportViewer();
            ReportDocument rptDoc = new ReportDocument();
            _completed(10);

            rptDoc.Load(GetReportPath(Report_PaperSize.A4Landscape) + "GuiderRetailReport.rpt");
            // Subreport rows are not loaded here; they are queried only when the user drills into
            // a subreport, in Guider_DrillDownSubreport.
            CurReportViewer.DrillDownSubreport += new DrillSubreportEventHandler(Guider_DrillDownSubreport);
            //设置查看器的参数
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            _completed(20);

            //绑定报表于查看器
            CurReportViewer.ReportSource = rptDoc;

            // Read after ReportSource is set, so it holds the loaded report's fields; ReportTitle,
            // startDate and EndDate must exist in GuiderRetailReport.rpt.
            ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
            //设置打印默认参数为当前配置中的打印机和纸型
            if (CalmeVik.BRIMETEC.Facade.SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                // Only when a specific printer is configured are the printer name and the
                // configured A4 raw paper kind, cast to the Crystal PaperSize enum, applied;
                // otherwise the report's own settings stay.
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
            // The title replaces the CurrentValues collection wholesale, while the two dates below
            // are appended to the existing collections.
            ParameterField paramField = paramFields["ReportTitle"];
            paramField.CurrentValues = titleValues;

            ParameterDiscreteValue paramDVStart = new ParameterDiscreteValue();
            // Dates are passed as yyyy-MM-dd strings; the query parameters and the drill-down
            // handler both parse these same strings back.
            paramDVStart.Value = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value.ToString("yyyy-MM-dd");
            ParameterDiscreteValue paramDVEnd = new ParameterDiscreteValue();
            paramDVEnd.Value = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value.ToString("yyyy-MM-dd");

            paramFields["startDate"].CurrentValues.Add(paramDVStart);
            paramFields["EndDate"].CurrentValues.Add(paramDVEnd);
            //设置相应的统计语句并应用于报表

            string strCondition = "";
            // When OutStorageSellReport is set, consumptions whose ID starts with C are left out;
            // the drill-down applies the same filter so summary and detail agree.
            if (SysDispositionFCD.OutStorageSellReport)
            {
                strCondition = " and Consumption.ID not like 'C%'";
            }
            // Groups guided consumptions by guider, giving the name via a subquery, total RealPay,
            // total Cost and their difference as Own. OLE DB binds the ? marks by position, so the
            // array order below, start then end, is what matters, not the names.
            string strSql = string.Format("select (select Name from UserInfo where ID=Guider) as GuiderName, Guider,sum(RealPay) as Pays,sum(Cost) as Costs, (sum(RealPay) -sum(Cost)) as Own from Consumption,GuideRecord where ID=ConsumptionID  and PayDate>=cdate(?) and   PayDate<cdate(?) {0} group by Guider"
                , strCondition);
            // The end bound is exclusive and moved one day on: choosing the 15th as the end gives
            // PayDate < the 16th at midnight, so payments made later on the 15th are kept.
            OleDbParameter[] sqlParams = new OleDbParameter[]
            {
                new OleDbParameter("@StartDate", paramDVStart.Value.ToString()),
                new OleDbParameter("@EndDate", Convert.ToDateTime(paramDVEnd.Value).AddDays(1).ToString("yyyy-MM-dd"))
            };

            _completed(50);

            // The query result becomes the main report's data source before the viewer is shown.
            rptDoc.SetDataSource(SQLHelper.ExecuteDataTable(strSql, sqlParams));
            _completed(75);

            base.ShowReport();
            _completed(100);
        }
        #region 子报表
        /// <summary>
        /// Runs when the user drills into a subreport; it fills Subreports[0] with retail lines for
        /// guided consumptions in the range shown in the summary.
        /// </summary>
        private void Guider_DrillDownSubreport(object source, DrillSubreportEventArgs e)
        {
            PageView subRview = source as PageView;
            // Start and end come from the parameter values Show set, as yyyy-MM-dd strings, so the
            // detail uses exactly the summary's range.
            ParameterDiscreteValue paramDVStart = subRview.ParameterFieldInfo["startDate"].CurrentValues[0] as ParameterDiscreteValue;
            ParameterDiscreteValue paramDVEnd = subRview.ParameterFieldInfo["EndDate"].CurrentValues[0] as ParameterDiscreteValue;

            string strCondition = "";
            if (SysDispositionFCD.OutStorageSellReport)
            {
                strCondition = " and Consumption.ID not like 'C%'";
            }


            // The outer joins start from GuideRecord. SumPay is OutPrice × Count × Discount / 100,
            // so Discount is a percentage; for example 10 × 3 × 90 / 100 = 27.
            string subSql = @"SELECT   (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code =Retail.UnitCode)) as Unit ,
                                    (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code =MdcRoom.ProductionFactoryCode )) as ProductionFactory ,       
                                     Retail.BarCode,  Retail.[Count],    Retail.InPrice,OutPrice*[Count]*Retail.Discount/100 as  SumPay,
                                       Retail.OutPrice,  Retail.Discount,  Retail.RetailDate,  MdcRoom.Name, 
                                       MdcRoom.LicenseTitle,  MdcRoom.Standards, 
                                       GuideRecord.Guider, 
                                       GuideRecord.ConsumptionID, 
                                       Consumption.Worker as [Work]
                                FROM (Consumption RIGHT JOIN (GuideRecord LEFT JOIN Retail ON GuideRecord.ConsumptionID = Retail.ConsumptionID) ON Consumption.ID = GuideRecord.ConsumptionID) LEFT JOIN MdcRoom ON Retail.BarCode = MdcRoom.BarCode
                                where Retail.RetailDate>=cdate(?) and Retail.RetailDate<cdate(?) {0} order by Retail.RetailDate ,GuideRecord.ConsumptionID";

            string strSql = string.Format(subSql, strCondition);
            OleDbParameter[] sqlParams = new OleDbParameter[]
            {
                new OleDbParameter("@StartDate", paramDVStart.Value.ToString()),
                new OleDbParameter("@EndDate", Convert.ToDateTime(paramDVEnd.Value).AddDays(1).ToString("yyyy-MM-dd"))
            };
            // ReportSource is still the ReportDocument created in Show; only its first subreport
            // receives the detail table.
            ReportDocument rptDoc = CurReportViewer.ReportSource as ReportDocument;
            rptDoc.Subreports[0].SetDataSource(SQLHelper.ExecuteDataTable(strSql, sqlParams));
        }
        #endregion
    }
}
