/*
 * Lists prescription-drug sales that carry a registration record within a date range, as a Crystal
 * report. The constructor creates a date-range parameter box and relays base-class progress
 * through Completed. Show loads the .rpt into a new viewer and calls ConnectReports, then sets the
 * printer options and fills the title and formatted date parameters. It queries the registered
 * sales, joins them to their stock-in history and sets the table as the report data before
 * base.ShowReport.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using CalmeVik.BRIMETEC.StatisticalReport.Common;
using CalmeVik.BRIMETEC.Facade;
using CalmeVik.BRIMETEC.DBUtility;
using CrystalDecisions.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    /// <summary>
    /// 处方药登记销售报表
    /// </summary>
    public class RegisterPrescribeReport : ReportBase
    {
        /// <summary>
        /// Backing delegate for Completed, invoked directly by Show and Completing; a handler must
        /// be subscribed before Show runs.
        /// </summary>
        private CompleteHandler _completed;
        private string strTitle;
        private GroupBox paramGPBControl;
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
        /// 新建一个登记销售报表对象
        /// </summary>
        public RegisterPrescribeReport()
        {
            strTitle = "处方药登记销售报表";
            // Defaults to the last month; Show reads the dtpStart and dtpEnd pickers from this box
            // by name.
            paramGPBControl = GetParametDate(System.DateTime.Now.AddMonths(-1), System.DateTime.Now);
            // Relays the base class's progress events to this report's subscribers.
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
            // A replacement box must still contain DateTimePickers named dtpStart and dtpEnd.
            set { paramGPBControl = value; }
        }

        /// <summary>
        /// 报表类型
        /// </summary>
        public override ReportType Type
        {
            get { return ReportType.Prescribe; }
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

            rptDoc.Load(GetReportPath(Report_PaperSize.A4Landscape) + "RegisterPrescribeReport.rpt");

            //设置查看器的参数
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            _completed(20);

            //绑定报表于查看器
            CurReportViewer.ReportSource = rptDoc;

            ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
            _completed(30);

            // ConnectReports receives the document after it is bound to the viewer and before the
            // printer, parameter and data setup.
            ConnectReports(rptDoc);
            //设置打印默认参数为当前配置中的打印机和纸型
            if (CalmeVik.BRIMETEC.Facade.SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                rptDoc.PrintOptions.PrinterName = CalmeVik.BRIMETEC.Facade.SysDispositionFCD.ReportPrinter;
                rptDoc.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
            }
            _completed(40);

            //对应报表参数设置的时间控件中的值
            ParameterDiscreteValue paramDVtitle = new ParameterDiscreteValue();
            paramDVtitle.Value = Title;

            ParameterDiscreteValue paramDVStart = new ParameterDiscreteValue();
            DateTime dtStart = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
            // Report parameters get display text in yyyy年MM月dd日 form; the query uses dtStart and
            // dtEnd themselves.
            paramDVStart.Value = dtStart.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue paramDVEnd = new ParameterDiscreteValue();
            DateTime dtEnd = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
            paramDVEnd.Value = dtEnd.Date.ToString("yyyy年MM月dd日");
            _completed(50);

            paramFields["ReportTitle"].CurrentValues.Add(paramDVtitle);
            // Here the start parameter is named BegDate, and it must match the name in
            // RegisterPrescribeReport.rpt.
            paramFields["BegDate"].CurrentValues.Add(paramDVStart);
            paramFields["EndDate"].CurrentValues.Add(paramDVEnd);
            _completed(60);
            //设置相应的统计语句并应用于报表
            string strSql = @" select distinct InStorageHistory.Name as MdcName,BatchNumber,iif( Sex ,'女' ,'男') as Sex ,                                        
                                        (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code =UnitCode)) as Unit ,
                                          (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code =ProductionFactoryCode )) as ProductionFactory ,
                             TempRetail.* from InStorageHistory, ( select BarCode,[Count],RetailDate,InStorageDate, RegisterPrescribe.* from   Retail,RegisterPrescribe where Retail.ConsumptionID=RegisterPrescribe.ConsumptionID and RetailDate>=cdate(?) and RetailDate<cdate(?) ) as TempRetail where InStorageHistory.BarCode=TempRetail.BarCode and InStorageHistory.InStorageDate=TempRetail.InStorageDate order by ConsumptionID";
            // The end moves forward one day because the bound is exclusive, so a sale at any time
            // on the chosen end day is included.
            OleDbParameter[] sqlParams = new OleDbParameter[]
            {
                new OleDbParameter("@StartDate", dtStart.Date.ToString()),
                new OleDbParameter("@EndDate", dtEnd.Date.AddDays(1).ToString())
            };
            rptDoc.SetDataSource(SQLHelper.ExecuteDataTable(strSql, sqlParams));
            _completed(75);

            base.ShowReport();
            _completed(100);
        }
    }
}
