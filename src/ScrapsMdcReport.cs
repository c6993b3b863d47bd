/*
 * Builds a listing of InStorageHistory rows, chosen by BarCode suffix and InDate, for a date
 * range. The constructor prepares a start and end date box that defaults to the past month. Show
 * loads the A4 report file into a new viewer, fills the title and date parameters, runs the query
 * and hands the table to the base class for display. Progress goes to Completed subscribers as
 * rising percentages, and progress raised by the base class is forwarded to them too.
 */
using System;
using System.Windows.Forms;

using CalmeVik.BRIMETEC.StatisticalReport.Common;
using CalmeVik.BRIMETEC.Facade;
using CalmeVik.BRIMETEC.DBUtility;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    public class ScrapsMdcReport : ReportBase
    {
        #region 变量
        /// <summary>
        /// 报表完成处理事件
        /// </summary>
        private CompleteHandler _EHandler;
        /// <summary>
        /// Set once in the constructor and passed to the report as ReportTitle.
        /// </summary>
        private string strTitle;
        private GroupBox paramGPBControl;
        #endregion
        #region 属性
        /// <summary>
        /// 提示条文字
        /// </summary>
        public override string Title
        {
            get { return strTitle; }
        }

        /// <summary>
        /// 完成事件
        /// </summary>
        public override event CompleteHandler Completed
        {
            add { _EHandler += value; }
            remove { _EHandler -= value; }
        }

        /// <summary>
        /// 参数控件
        /// </summary>
        public override GroupBox ParametControl
        {
            get
            {
                return paramGPBControl;
            }
            // Show reads the pickers named dtpStart and dtpEnd from this box, so a replacement box
            // must contain both.
            set { paramGPBControl = value; }
        }

        /// <summary>
        /// 报表类型
        /// </summary>
        public override ReportType Type
        {
            // Returns the same ReportType value as EffectingReport and InMdcReport.
            get { return ReportType.药品表; }
        }
        #endregion 
        public ScrapsMdcReport()
        {
            strTitle = "药品拆零记录表";

            // The range defaults to one month ago through now. Show drops the time of day from
            // both ends.
            paramGPBControl = GetParametDate(DateTime.Now.AddMonths(-1), DateTime.Now);
 
            // Subscribes to the base class's own Completed event so that its progress reaches this
            // class's subscribers through _EHandler.
            base.Completed += new CompleteHandler(Completing);
        }
        #region 处理事件

        /// <summary>
        /// 调用父类的方法实现
        /// 报表处理完成处理事件
        /// </summary>
        /// <param name="present">进度</param>
        private void Completing(int present)
        {
             _EHandler(present);
        }
        #endregion
        #region 报表输出

        /// <summary>
        /// 输出报表
        /// </summary>
        public override void Show()
        {
            // Progress is sent in fixed rising steps: 10, 20, 30, 40, 50, 55, 70, then 100.
            _EHandler(10);

            //报表视
            CurReportViewer = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            //报表
            CrystalDecisions.CrystalReports.Engine.ReportDocument crtRDoc = new CrystalDecisions.CrystalReports.Engine.ReportDocument();

            _EHandler(20);
               
            // The file name is concatenated onto the A4 report folder path.
            crtRDoc.Load(GetReportPath(Report_PaperSize.A4)+ "ScrapsMdcReport.rpt");//载入报表
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = crtRDoc;

            _EHandler(30);

            //连接报表
            ConnectReports(crtRDoc);

            // The parameter names ReportTitle, @StartDate and @EndDate must match those defined in
            // the report file.
            CrystalDecisions.Shared.ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
            //打印机
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                crtRDoc.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                // Set only when a specific printer is configured. The A4 raw kind setting is cast
                // directly to the engine's PaperSize enum.
                crtRDoc.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
            }

            _EHandler(40);


            CrystalDecisions.Shared.ParameterDiscreteValue titleValue = new CrystalDecisions.Shared.ParameterDiscreteValue();
            titleValue.Value = this.Title;

            CrystalDecisions.Shared.ParameterDiscreteValue startDateValue = new CrystalDecisions.Shared.ParameterDiscreteValue();

            _EHandler(50);

            DateTimePicker dtpStart = (DateTimePicker)paramGPBControl.Controls["dtpStart"];
            // The date parameters are display text with Chinese year, month and day characters.
            // The query gets the DateTime values separately.
            startDateValue.Value = dtpStart.Value.Date.ToString("yyyy年MM月dd日");
            CrystalDecisions.Shared.ParameterDiscreteValue endDateValue = new CrystalDecisions.Shared.ParameterDiscreteValue();
            DateTimePicker dtpEnd = (DateTimePicker)paramGPBControl.Controls["dtpEnd"];
            endDateValue.Value = dtpEnd.Value.Date.ToString("yyyy年MM月dd日");
            paramFields["ReportTitle"].CurrentValues.Add(titleValue);
            paramFields["@StartDate"].CurrentValues.Add(startDateValue);
            paramFields["@EndDate"].CurrentValues.Add(endDateValue);

            // The query below selects both InStorageDate and InDate and looks up names in BaseInfo
            // under type letter X. It returns EffectiveDate as empty text when it matches the
            // fixed literal compared against, and the DateTime bounds are formatted in the current
            // culture before cdate parses them.
            _EHandler(55); 

            // This is the inverse of the purchase filter: only BarCodes ending in '*' are
            // included. The range applies to InDate rather than InStorageDate, from the start day's
            // midnight to the midnight after the end day.
            crtRDoc.SetDataSource(SQLHelper.ExecuteDataTable(string.Format("SELECT"
                + "(select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=TypeCode)) as Type,"
                + "\r\n              (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=UnitCode)) as Unit,"
                + "\r\n              (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=ProductionFactoryCode)) as ProductionFactory,  "
                + "\r\n              (select Name from BaseInfo Where (MdsType='X' and NodeType='GY' and Code=SupplyFactoryCode)) as SupplyFactory ,                                                                                                                                 "
                + "\r\n              (select Name from BaseInfo Where (MdsType='X' and NodeType='JX' and Code=DrugFormCode)) as DrugForm  ,  "
                + "\r\n              iif( format(EffectiveDate,'YYYY-MM-DD')='1753-01-01','' ,cstr(EffectiveDate)) as EffectiveDate ,              "
                + "\r\n               BarCode,Name,UnitCode,LicenseTitle,Standards,ProductionFactoryCode  ,[Count] ,BatchNumber,Worker ,InStorageDate ,InDate   "
                                                   +"\r\n                FROM InStorageHistory  where BarCode like '%*' and InDate >=cdate('{0}') and InDate<cdate('{1}')",
                                                   dtpStart.Value.Date,dtpEnd.Value.Date.AddDays(1))));
            _EHandler(70);

            // ShowReport runs only once parameters and the data table are attached to crtRDoc.
            ShowReport();

            _EHandler(100);
        }
        #endregion          
    }
}
