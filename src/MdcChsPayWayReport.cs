/*
 * Builds a Crystal report that totals payments per settlement way over a chosen date range,
 * counting only consumptions whose ID contains 'Z'. The constructor creates a date-picker group
 * box that defaults to the last month. Show later reads the two pickers from that box, fills the
 * report's parameters, runs one grouped query and hands the resulting table to the report before
 * displaying it. While it works, Show raises Completed with rising percentages from 0 to 100, and
 * progress reported by the base class is forwarded through the same event.
 */
using System;
using System.Windows.Forms;

using CalmeVik.BRIMETEC.Facade;
using CalmeVik.BRIMETEC.DBUtility;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    public class MdcChsPayWayReport : Common.ReportBase
    {
        /// <summary>
        /// Raised by Show at each stage and by Completing for progress coming from the base class;
        /// the int is a percentage from 0 to 100.
        /// </summary>
        public override event Common.CompleteHandler Completed;
        string strTitle;
        GroupBox paramGPBControl;
        public MdcChsPayWayReport()
        { 
            strTitle = "中药结算方式统计图报表";
        // Show finds DateTimePickers named dtpStart and dtpEnd in this box by name and casts them,
        // so any box assigned through ParametControl must keep those controls.
        paramGPBControl = GetParametDate(DateTime.Now.AddMonths(-1),DateTime.Now);

        base.Completed += new Common.CompleteHandler(Completing);
        }

        public override string Title
        {
            get { return strTitle; }
        }

        public override GroupBox ParametControl
        {
            get
            {
                return paramGPBControl;
            }
            set
            {
                paramGPBControl = value;
            }
        }
        public override Common.ReportType Type
        {
            get { return Common.ReportType.MdcChsReport; }
        }

        /// <summary>
        /// Passes a progress value from the base class's Completed event on to this class's own
        /// event, so subscribers get one stream of percentages.
        /// </summary>
        private void Completing(int present)
        {
            Completed(present);
        }

        public override void Show()
        {
            Completed(0);
            //构造Crystal Report的显示器
            this.CurReportViewer = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            //构造报表
            CrystalDecisions.CrystalReports.Engine.ReportDocument payWayReport = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            Completed(10);

            //装入报表文件
            payWayReport.Load(GetReportPath(Common.Report_PaperSize.A4) + "MdcChsPayWayReport.rpt");

            this.CurReportViewer.ShowGroupTreeButton = false;
            this.CurReportViewer.DisplayGroupTree = false;
            Completed(20);
            //找到crystalReportViewer中的ReportSource联结
            this.CurReportViewer.ReportSource = payWayReport;
            //显示
            CrystalDecisions.Shared.ParameterFields paramFields = this.CurReportViewer.ParameterFieldInfo;

            Completed(30);
            this.ConnectReports(payWayReport);
            // Any configured printer other than the default-printer label replaces the printer,
            // and the paper size is set from the stored A4 raw kind cast to the Crystal enum.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                payWayReport.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                payWayReport.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
            }
            Completed(40);

            CrystalDecisions.Shared.ParameterDiscreteValue paramReportTitle = new CrystalDecisions.Shared.ParameterDiscreteValue();
            paramReportTitle.Value = this.Title;

            CrystalDecisions.Shared.ParameterDiscreteValue paramStartDate = new CrystalDecisions.Shared.ParameterDiscreteValue();
            //获取起始时间
            DateTime start = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
            paramStartDate.Value = start.Date.ToString("yyyy年MM月dd日");

            CrystalDecisions.Shared.ParameterDiscreteValue paramEndDate = new CrystalDecisions.Shared.ParameterDiscreteValue();
            DateTime end = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
            // Only the day part is printed; the picker's time of day is dropped here and also in
            // the query bounds.
            paramEndDate.Value = end.Date.ToString("yyyy年MM月dd日");
            Completed(50);
 

            // Each value is looked up by parameter name in the viewer's collection, so these names
            // have to exist in the loaded .rpt file.
            paramFields["ReportTitle"].CurrentValues.Add(paramReportTitle);
            paramFields["@StartDate"].CurrentValues.Add(paramStartDate);
            paramFields["@EndDate"].CurrentValues.Add(paramEndDate);
            Completed(60);
            CrystalDecisions.Shared.ParameterDiscreteValue paramCompany = new CrystalDecisions.Shared.ParameterDiscreteValue();
            paramCompany.Value = CompanyName;
            paramFields["Company"].CurrentValues.Add(paramCompany);
            // Company
            string outstorage = "";
            // This fragment fills slot {2} of the query; with the setting on, consumptions whose
            // ID starts with 'C' are left out of the sums.
            if (SysDispositionFCD.OutStorageSellReport)
            {
                outstorage = " and ID not like 'C%'";
            }
            //设置数据源
            payWayReport.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(@" SELECT    BaseInfo.Name, sum(ConsumptionPay.Pay)  as Payed                                              
                                              FROM ((Consumption RIGHT OUTER JOIN  ConsumptionPay ON   Consumption.ID = ConsumptionPay.ConsumptionID) LEFT OUTER JOIN   BaseInfo ON ConsumptionPay.PayWay = BaseInfo.Code)
                                        where(PayDate>=cdate('{0}') and PayDate<cdate('{1}') {2} and BaseInfo.NodeType = 'JS' and ID like '%Z%')  group by Name", start.Date, end.Date.AddDays(1), outstorage))); 


            // The table just set has one row per BaseInfo name with NodeType 'JS'. Payments count
            // from midnight of the start day up to, but not including, midnight after the end day,
            // so an end picked at 15:30 on day D still takes in a payment at 23:00 on D. Pay rows
            // with no matching Consumption have no ID, so the 'Z' test drops them.
            Completed(75);
            //显示报表
            ShowReport();
            Completed(100);
        }
    }
}
