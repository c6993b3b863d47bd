/*
 * Builds a daily sales summary from the Consumption table. Show loads a Crystal Reports layout
 * into a new viewer and applies the configured printer. It then fills the title, date-range and
 * company parameters and binds the layout to rows with summed Cost, RealPay and their difference
 * per PayDate. The date pickers come from the group box made in the constructor, which defaults to
 * one month back up to now. Progress goes to subscribers through Completing_, both directly from
 * Show and forwarded from the base class's Completed event.
 */
using System;
using CalmeVik.BRIMETEC.StatisticalReport.Common;
using System.Windows.Forms;
using CalmeVik.BRIMETEC.Facade;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using CrystalDecisions.Windows.Forms;
using CalmeVik.BRIMETEC.DBUtility;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    /// <summary>
    /// 日销售统计日报表
    /// </summary>
    public class DaySellReport : ReportBase
    {
        /// <summary>
        /// Holds the handlers attached through Completed. Show invokes it directly, so at least one
        /// handler must be attached before Show runs.
        /// </summary>
        private CompleteHandler Completing_;
        private string strTitle;
        private GroupBox paramGPBControl;
        public override event CompleteHandler Completed
        {
            add
            {
                Completing_ += value;
            }
            remove
            {
                Completing_ -= value;
            }
        }

        public DaySellReport()
        {
            strTitle = "销售统计日报表";
            paramGPBControl = GetParametDate(DateTime.Now.AddMonths(-1), DateTime.Now);
            // Forwards progress raised by the base class to the handlers stored in Completing_.
            base.Completed += new CompleteHandler(Completing);
        }
        public override string Title
        {
            get
            {
                return strTitle;
            }
        }

        public override GroupBox ParametControl
        {
            get
            {
                return this.paramGPBControl;
            }
            set
            {
                // A replacement group box must still contain DateTimePicker controls named
                // dtpStart and dtpEnd, because Show looks them up by name, casts them and reads
                // their values.
                this.paramGPBControl = value;
            }
        }
        /// <summary>
        /// 报表类型
        /// </summary>
        public override ReportType Type
        {
            get
            {
                return ReportType.销售;
            }
        }
        /// <summary>
        /// 完成方法
        /// </summary>
        /// <param name="present"></param>
        private void Completing(int present)
        {
            Completing_.Invoke(present);
        }

        public override void Show()
        {
            Completing_.Invoke(10);
            CurReportViewer = new CrystalReportViewer();
            ReportDocument cryRpt = new ReportDocument();
            Completing_.Invoke(20);
            cryRpt.Load(GetReportPath(Report_PaperSize.A4) + "DaySellInComeReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = cryRpt;
            Completing_.Invoke(30);
            ConnectReports(cryRpt);

            // The collection is read from the viewer after ReportSource is set, so it holds the
            // loaded layout's parameters. That layout must define ReportTitle, @StartDate,
            // @EndDate and Company.
            ParameterFields fields = CurReportViewer.ParameterFieldInfo;

            // Any configured name other than this sentinel string replaces the document's printer
            // and takes the paper size from the stored A4 raw kind. Otherwise the layout's own
            // print settings stay.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                cryRpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                cryRpt.PrintOptions.PaperSize = (PaperSize)(SysDispositionFCD.A4_RawKind);
            }
            
            Completing_.Invoke(40);
            ParameterDiscreteValue parameterDiscreteValueTitle = new ParameterDiscreteValue();
            parameterDiscreteValueTitle.Value = Title;
            ParameterDiscreteValue parameterDiscreteValueStart = new ParameterDiscreteValue();
            Completing_.Invoke(50);
            DateTime dts = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
            parameterDiscreteValueStart.Value = dts.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterDiscreteValueEnd = new ParameterDiscreteValue();
            DateTime dte = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
            parameterDiscreteValueEnd.Value = dte.Date.ToString("yyyy年MM月dd日");
            fields["ReportTitle"].CurrentValues.Add(parameterDiscreteValueTitle);
            fields["@StartDate"].CurrentValues.Add(parameterDiscreteValueStart);
            fields["@EndDate"].CurrentValues.Add(parameterDiscreteValueEnd);
            Completing_.Invoke(55);
            ParameterDiscreteValue parameterDiscreteValueCompany = new ParameterDiscreteValue();
            parameterDiscreteValueCompany.Value = CompanyName;
            fields["Company"].CurrentValues.Add(parameterDiscreteValueCompany);
            string outstorage = "";
            if (SysDispositionFCD.OutStorageSellReport)
            {
                // With this option on, Consumption rows whose ID starts with C are left out of
                // every daily total.
                outstorage = " and ID not like 'C%'";
            }

            // The end bound is exclusive and falls one day after the chosen end date, so the last
            // day counts in full. An end picker at 15:30 gives dte.Date at midnight, plus one day,
            // so a payment at 23:59 that day is included. Both dates reach cdate in their default
            // string form. Rows group on the raw PayDate value, so there is one row per day only
            // when PayDate has no time part.
            cryRpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(@" SELECT PayDate as [Day], sum(Cost) as DayCost , sum(RealPay) as RealPay  ,sum(RealPay-Cost) as InCome FROM Consumption  where(PayDate>=cdate('{0}') and PayDate<cdate('{1}') {2})  group by PayDate order by PayDate ", dts.Date, dte.Date.AddDays(1),outstorage)));
            Completing_.Invoke(70);
            
            ShowReport();
            Completing_.Invoke(100);
        }
    }
}
