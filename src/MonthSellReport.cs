/*
 * Produces a monthly sales summary from the Consumption table. Show loads the
 * MonthSellInComeReport layout, applies the configured printer, and fills the title, date-range
 * and company parameters. It then binds one row per calendar year and month in the range, with
 * summed Cost, RealPay and their difference. The range defaults to one year back up to now, and
 * progress goes to subscribers through Completing_, from Show and forwarded from the base class.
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
    /// 销售统计月报表
    /// </summary>
    public class MonthSellReport : ReportBase
    {
        /// <summary>
        /// Keeps the handlers attached via Completed. Show calls it directly, so a handler must be
        /// attached before Show.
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

        public MonthSellReport()
        {
            strTitle = "销售统计月报表";
            // One year back to the same day makes the first view span thirteen calendar months:
            // from day 15 of a month to day 15 of that month a year later gives thirteen
            // year-month groups, with the first and last partial.
            paramGPBControl = GetParametDate(DateTime.Now.AddYears(-1), DateTime.Now);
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
                // A replacement box must still hold DateTimePicker controls named dtpStart and
                // dtpEnd, since Show reads them by name.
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
            Completing_.Invoke(0);
            CurReportViewer = new CrystalReportViewer();
            Completing_.Invoke(10);
            ReportDocument cryRpt = new ReportDocument();
            cryRpt.Load(GetReportPath(Report_PaperSize.A4) + "MonthSellInComeReport.rpt");

            Completing_.Invoke(20);
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = cryRpt;
            // Read after ReportSource is set, so it lists the loaded layout's parameters,
            // including ReportTitle, @StartDate, @EndDate and Company.
            ParameterFields fields = CurReportViewer.ParameterFieldInfo;


            Completing_.Invoke(30);
            ConnectReports(cryRpt);

            // A configured printer other than the sentinel string overrides the document's printer
            // and takes the paper size from the stored A4 raw kind.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                cryRpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                cryRpt.PrintOptions.PaperSize = (PaperSize)(SysDispositionFCD.A4_RawKind);
            }



            Completing_.Invoke(40);
            ParameterDiscreteValue parameterDiscreteValueTitle = new ParameterDiscreteValue();
            parameterDiscreteValueTitle.Value = Title;
            ParameterDiscreteValue parameterDiscreteValueStart = new ParameterDiscreteValue();
            DateTime dts = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
            parameterDiscreteValueStart.Value = dts.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterDiscreteValueEnd = new ParameterDiscreteValue();
            Completing_.Invoke(50);
            DateTime dte = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
            parameterDiscreteValueEnd.Value = dte.Date.ToString("yyyy年MM月dd日");

            fields["ReportTitle"].CurrentValues.Add(parameterDiscreteValueTitle);
            fields["@StartDate"].CurrentValues.Add(parameterDiscreteValueStart);
            fields["@EndDate"].CurrentValues.Add(parameterDiscreteValueEnd);


            Completing_.Invoke(60);
            ParameterDiscreteValue parameterDiscreteValueCompany = new ParameterDiscreteValue();
            parameterDiscreteValueCompany.Value = CompanyName;
            fields["Company"].CurrentValues.Add(parameterDiscreteValueCompany);
            string outstorage = "";
            if (SysDispositionFCD.OutStorageSellReport)
            {
                // With the option on, Consumption rows whose ID starts with C drop out of the
                // monthly totals.
                outstorage = " and ID not like 'C%'";
            }
            // Grouping is by year and month, so a range from March to the next April gives two
            // April rows, in date order.
            cryRpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(@"SELECT month(PayDate)  as [Month], sum(Cost) as DayCost , sum(RealPay) as RealPay,sum(RealPay-Cost) as InCome FROM Consumption  where(PayDate>=cdate('{0}') and PayDate<cdate('{1}') {2})  group by year(PayDate), month(PayDate) order by year(PayDate), month(PayDate)", dts.Date, dte.Date.AddDays(1), outstorage)));
            // The bound Month column holds only the month number from 1 to 12. The year is used
            // only for grouping and ordering, so the rows carry no year. {1} in that query is the
            // day after the end date, which keeps the whole end day in range.
            Completing_.Invoke(70);

            ShowReport();
            Completing_.Invoke(100);
        }
    }
}
