/*
 * Lists slow-moving medicines, those unsold within a user-chosen number of days, as a Crystal
 * report. The constructor builds a parameter box with a numeric day count taken from system
 * configuration and relays base-class progress through Completed. Show loads the .rpt into a new
 * viewer, calls ConnectReports, sets printer options and fills the title and day parameters. It
 * then asks StorageManageFCD for detail rows from the computed cut-off date and hands them to the
 * report before base.ShowReport.
 */
using System;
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
    /// 滞销药品报表
    /// </summary>
    public class UnSelledDetailReport : ReportBase
    {
        /// <summary>
        /// Backing delegate for Completed; Show invokes it directly, starting at 10 rather than 0,
        /// so a handler must be subscribed first.
        /// </summary>
        private CompleteHandler _completed;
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
        private string strTitle = "滞销药品报表";
        /// <summary>
        /// 新建一个滞销药品报表对象
        /// </summary>
        public UnSelledDetailReport()
        {
            // The day count starts at the configured UnSelledDay; the user may change numDay
            // before Show reads it.
            paramGPBControl = GetParametUnSellDay(SysDispositionFCD.UnSelledDay);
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
            // A replacement box must still contain a NumericUpDown named numDay, which Show casts
            // by name.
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
            _completed(10);
            //创建查看器和报表实例
            CurReportViewer = new CrystalReportViewer();
            ReportDocument rptDoc = new ReportDocument();

            _completed(20);
            rptDoc.Load(GetReportPath(Report_PaperSize.A4Landscape) + "UnSelledReport.rpt");
            //设置查看器的参数
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            //绑定报表于查看器
            CurReportViewer.ReportSource = rptDoc;

            _completed(30);
            // ConnectReports receives the document after it is bound to the viewer and before
            // print options, parameters and data.
            ConnectReports(rptDoc);
            //设置打印默认参数为当前配置中的打印机和纸型
            if (CalmeVik.BRIMETEC.Facade.SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                rptDoc.PrintOptions.PrinterName = CalmeVik.BRIMETEC.Facade.SysDispositionFCD.ReportPrinter;
                rptDoc.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
            }

            ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
            _completed(40);

            //对应报表参数设置的时间控件中的值
            ParameterDiscreteValue paramDVtitle = new ParameterDiscreteValue();
            paramDVtitle.Value = Title;

            ParameterDiscreteValue paramDVDay = new ParameterDiscreteValue();
            _completed(50);

            NumericUpDown numDay = (NumericUpDown)paramGPBControl.Controls["numDay"];
            // The Day parameter receives the control's decimal value unchanged, for display on the
            // report.
            paramDVDay.Value = numDay.Value;

            paramFields["ReportTitle"].CurrentValues.Add(paramDVtitle);
            paramFields["Day"].CurrentValues.Add(paramDVDay);
            _completed(55);
            //设置相应的统计语句并应用于报表
            StorageManageFCD fcd = new StorageManageFCD();
            // The cut-off is today at midnight minus the chosen days, so 90 gives the date 90 days
            // back as yyyy-MM-dd. Convert.ToInt32 rounds a fractional decimal to the nearest
            // integer, with ties going to the even one.
            string strStartDate = DateTime.Now.Date.AddDays(-Convert.ToInt32(numDay.Value)).ToString("yyyy-MM-dd");

            // The cut-off string is the only input GetXUnSelledDetail receives; its result becomes
            // the report's data source.
            rptDoc.SetDataSource(fcd.GetXUnSelledDetail(strStartDate));
            _completed(70);

            base.ShowReport();
            _completed(100);
        }
    }
}
