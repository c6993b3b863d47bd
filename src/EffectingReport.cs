/*
 * Builds the near-expiry drug report. The constructor prepares a parameter box holding a day
 * count. Show creates a new viewer and loads the A4 report file into it, then sets the title and
 * day parameters. It queries batches with stock that expire between today and today plus that many
 * days, and passes the table to the base class for display. Progress reaches Completed subscribers
 * as rising percentages, and progress raised by the base class is forwarded to the same
 * subscribers.
 */
using System;
using System.Windows.Forms;

using CalmeVik.BRIMETEC.StatisticalReport.Common;
using CalmeVik.BRIMETEC.Facade;
using CalmeVik.BRIMETEC.DBUtility;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    /// <summary>
    /// 近效期药品表
    /// </summary>
    public class EffectingReport : ReportBase
    {
        #region 变量
        private string strTitle="近效期药品表";
        /// <summary>
        /// 报表完成处理事件
        /// </summary>
        private CompleteHandler _EHandler;
       
        #endregion
        #region 属性
        /// <summary>
        /// 提示条文字
        /// </summary>
        public override string Title
        {
            get {  return strTitle;}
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
                return  paramGPBControl;
            }
            // Show reads the day count from whatever box is set here, so a replacement must hold a
            // NumericUpDown named numDay.
            set { paramGPBControl = value; }
        }

        /// <summary>
        /// 报表类型
        /// </summary>
        public override ReportType Type
        {
            get { return ReportType.药品表; }
        }
        #endregion
        public EffectingReport()
        {
            // The starting day count is the EffectiveDay system setting, and Show later searches
            // the returned box for the numDay control.
            paramGPBControl =  GetParametDay(SysDispositionFCD.EffectiveDay);

            // Hooks the base class's own Completed event, which is separate from the override that
            // stores handlers in _EHandler. This lets progress raised by the base reach this
            // class's subscribers too.
            base.Completed += new CompleteHandler(Completing);
        }

        #region 处理事件
        private GroupBox paramGPBControl;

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
            // Progress is reported as fixed rising percentages: 10, 20, 30, 40, 50, 55, 70, then
            // 100 once ShowReport returns.
            _EHandler(10);

            //报表视
            CurReportViewer = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            //报表
            CrystalDecisions.CrystalReports.Engine.ReportDocument crtRDoc = new CrystalDecisions.CrystalReports.Engine.ReportDocument();

            _EHandler(20);

            crtRDoc.Load(GetReportPath(Report_PaperSize.A4) + "MdcEffectingReport.rpt");//载入报表
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = crtRDoc;

            _EHandler(30);

            //连接报表
            ConnectReports(crtRDoc);

            //打印机
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                // Only a named printer gets explicit print options. The configured A4 raw kind
                // number is cast straight to the engine's PaperSize enum.
                crtRDoc.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                crtRDoc.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
            }

            // Values are added to the viewer's parameter collection, and the names ReportTitle and
            // @Day must match parameters defined in the report file.
            CrystalDecisions.Shared.ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;

            _EHandler(40);


            CrystalDecisions.Shared.ParameterDiscreteValue titleValue = new CrystalDecisions.Shared.ParameterDiscreteValue();
            titleValue.Value = this.Title;

            CrystalDecisions.Shared.ParameterDiscreteValue dayValue = new CrystalDecisions.Shared.ParameterDiscreteValue();

            _EHandler(50);

            // Controls finds the child by name. If none is called numDay the cast yields null and
            // the next line throws; a control of another type fails the cast itself.
            NumericUpDown numDay=(NumericUpDown)paramGPBControl.Controls["numDay"];
            dayValue.Value = numDay.Value;

            paramFields["ReportTitle"].CurrentValues.Add(titleValue);
            paramFields["@Day"].CurrentValues.Add(dayValue);

            _EHandler(55);

            // The window runs from today's midnight to midnight of today plus the day count, with
            // both bounds inclusive. With 30 days, a batch whose EffectiveDate has no time part
            // and falls on day thirty is still listed.
            string endDate = DateTime.Now.Date.AddDays(Convert.ToInt32(numDay.Value)).ToString("yyyy-MM-dd");
            
            // Each name column is a BaseInfo lookup keyed by type letter X and a node kind code.
            // MdcRoom and MdcBatch join on BarCode, and only batches with Count above zero are
            // kept. A date equal to the query's fixed literal comes back as an empty string; any
            // other comes back as cstr text.
            crtRDoc.SetDataSource(SQLHelper.ExecuteDataTable(
                string.Format(" select (select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=MdcRoom.TypeCode)) as Type,"
                                                   + "\r\n                                                 (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=MdcRoom.UnitCode)) as Unit,"
                                                   + "\r\n                                                 (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=MdcRoom.ProductionFactoryCode)) as ProductionFactory,"
                                                   + "\r\n                                                 (select Name from BaseInfo Where (MdsType='X' and NodeType='GY' and Code=MdcBatch.SupplyFactoryCode) ) as SupplyFactory,"
                                                   + "\r\n                                                 (select Name from BaseInfo Where (MdsType='X' and NodeType='JX' and Code=MdcRoom.DrugFormCode)) as DrugForm, "
                                                   + "\r\n                                                 iif( format(ProductionDate,'YYYY-MM-DD')='1753-01-01','' ,cstr(ProductionDate))  as ProductionDate,"
                                                   + "\r\n                                                 iif( format(EffectiveDate,'YYYY-MM-DD')='1753-01-01','' ,cstr(EffectiveDate))  as EffectiveDate,"
                                                   + "\r\n                                                 iif( format(InStorageDate,'YYYY-MM-DD')='1753-01-01','' ,cstr(InStorageDate))  as InStorageDate,"
                                                   + "\r\n                                                  LicenseTitle,MdcRoom.BarCode,MdcRoom.Name,Standards ,BatchNumber,[Count]"
                                                   + "\r\n                                           from MdcRoom,MdcBatch where MdcRoom.BarCode=MdcBatch.BarCode and   EffectiveDate <=cdate('{1}') and EffectiveDate>=cdate('{0}')  and Count>0",
                                                   DateTime.Now.ToString("yyyy-MM-dd"),
                                                   endDate)));


            _EHandler(70);

            // ShowReport runs only after the parameters and the data table are attached to
            // crtRDoc.
            ShowReport();

            _EHandler(100);
        }
        #endregion
    }
}
