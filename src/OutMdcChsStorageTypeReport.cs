/*
 * Builds the herbal-medicine outbound-type report. The constructor creates an out-type parameter
 * group box with a one-month default range. Show reads its date pickers and type combo box, then
 * fills the report's display parameters, including the company name. It queries RetailChs detail
 * rows whose consumption ID matches the chosen out type and binds them to a fresh viewer. Progress
 * from 0 to 100 goes to Completed subscribers, and base-class progress is forwarded through
 * Completing. The group box must keep controls named dtpStart, dtpEnd and cboType for Show to
 * work.
 */
using System;
using System.Windows.Forms;
using CalmeVik.BRIMETEC.StatisticalReport.Common;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using CalmeVik.BRIMETEC.DBUtility;
using System.Data.OleDb;
using CalmeVik.BRIMETEC.Facade;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    public class OutMdcChsStorageTypeReport : ReportBase
    {
        private string strTitle = "中药出库类型报表";
        private GroupBox paramGPBControl;

        /// <summary>
        /// Holds the handlers added through Completed. Show invokes it directly, so a handler must
        /// be attached before Show runs.
        /// </summary>
        private CompleteHandler completing;
        /// <summary>
        /// 事件
        /// </summary>
        public override event CompleteHandler Completed
        {
            add
            {
                // Locking on the instance keeps concurrent add and remove calls from losing a
                // handler.
                lock (this)
                {
                    completing += value;
                }
            }
            remove
            {
                lock (this)
                {
                    completing -= value;
                }
            }
        }

        //添加构造函数
        public OutMdcChsStorageTypeReport()
        {
            // Sets the default range from one month back to now; Show reads the pickers afresh on
            // each call.
            this.paramGPBControl = GetParametOutTypeDate(DateTime.Now.AddMonths(-1), DateTime.Now);
            // Subscribes through the base class's own accessor, so progress raised in the base
            // reaches this report's subscribers.
            base.Completed += new CompleteHandler(Completing);
        }


        public override string Title
        {
            get { return strTitle; }
        }
        public override System.Windows.Forms.GroupBox ParametControl
        {
            get
            {
                return this.paramGPBControl;
            }
            set
            {
                this.paramGPBControl = value;
            }
        }
        public override ReportType Type
        {
            get { return ReportType.中药; }
        }
        private void Completing(int present)
        {
            completing.Invoke(present);
        }
        public override void Show()
        {
            completing.Invoke(0);
            CurReportViewer = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            CrystalDecisions.CrystalReports.Engine.ReportDocument rpt = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            completing.Invoke(10);
            rpt.Load(GetReportPath(Report_PaperSize.A4_297x210) + "OutMdcChsStorageTypeReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = rpt;
            completing.Invoke(20);
            CrystalDecisions.Shared.ParameterFields parameterFieldInfo = CurReportViewer.ParameterFieldInfo;
            ConnectReports(rpt);
            // Printer and paper size are overridden only when the configured printer is not the
            // 默认打印机 marker text.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                rpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                rpt.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
            }
            completing.Invoke(30);
            //报表标题
            ParameterDiscreteValue parameterTitle = new ParameterDiscreteValue();
            parameterTitle.Value = this.Title;
            ParameterDiscreteValue parameterStartDt = new ParameterDiscreteValue();
            DateTime dtStartDate = (this.paramGPBControl.Controls["dtpStart"] as DateTimePicker).Value;
            // The text form is only printed in the header; the query uses the DateTime values.
            parameterStartDt.Value = dtStartDate.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterEndDt = new ParameterDiscreteValue();
            completing.Invoke(40);
            DateTime dtEndDate = (this.paramGPBControl.Controls["dtpEnd"] as DateTimePicker).Value;
            parameterEndDt.Value = dtEndDate.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterType = new ParameterDiscreteValue();
            Bind bind = (this.paramGPBControl.Controls["cboType"] as ComboBox).SelectedItem as Bind;
            // Keeps the last two characters of the selected code. A code such as 0103 yields 03,
            // which becomes the CZ03% pattern below. A code shorter than two characters makes
            // Substring throw.
            parameterType.Value = bind.Code.Substring(bind.Code.Length - 2, 2);
            ParameterDiscreteValue parameterTypeName = new ParameterDiscreteValue();
            parameterTypeName.Value = bind.Name;
            parameterFieldInfo["ReportTitle"].CurrentValues.Add(parameterTitle);
            parameterFieldInfo["@StartDate"].CurrentValues.Add(parameterStartDt);
            parameterFieldInfo["@EndDate"].CurrentValues.Add(parameterEndDt);
            // The report prints the type name, while the two-character suffix only drives the
            // query.
            parameterFieldInfo["OutTypeName"].CurrentValues.Add(parameterTypeName);
            completing.Invoke(50);
            ParameterDiscreteValue para = new ParameterDiscreteValue();
            para.Value = base.CompanyName;
            parameterFieldInfo["Company"].CurrentValues.Add(para);
            // Lists every RetailChs row whose consumption ID starts with CZ plus the type suffix
            // and whose RetailDate is in range. The right join keeps retail rows without an
            // OutContactShop entry, and the left joins keep rows with no history match, leaving
            // those columns null. OutStorageName takes two characters of the ID starting at
            // position 3 and prefixes 0000, so an ID starting CZ03 gives code 000003. RealPay and
            // Cost are Count times out or in price, with no discount. DISTINCT collapses rows
            // identical in every selected column.
            string cmdText = @" SELECT distinct (select Name from BaseInfo Where (MdsType='Z' and NodeType='DW' and Code=RetailChs.UnitCode)) as Unit,
                                                   (select Name from BaseInfo Where (MdsType='Z' and NodeType='FL' and Code=InChsStorageHistory.TypeCode)) as Type,
                                                   (select Name from BaseInfo Where (MdsType='C' and NodeType='CK' and Code='0000'+mid(Consumption.ID,3,2))) as OutStorageName,
                                                   (select Name from BaseInfo Where (MdsType='Z' and NodeType='CD' and Code=InChsStorageHistory.ProductionAreaCode)) as ProductionArea, 
                                                   (select Name from BaseInfo Where (MdsType='Z' and NodeType='GY' and Code=InChsStorageHistory.SupplyFactoryCode)) as SupplyFactory, 
                                                   (select Name from BaseInfo Where (MdsType='Z' and NodeType='WL' and Code=OutContactShop.ContactShopCode)) as ContactShopName,     
                                                  Consumption.ID, RetailChs.InStorageDate, RetailChs.ConsumptionID, 
                                                  OutContactShop.ContactShopCode, Consumption.Worker, 
                                                  RetailChs.[Count], RetailChs.ChsMdcID, RetailChs.InPrice, 
                                                  RetailChs.OutPrice, RetailChs.RetailDate, InChsStorageHistory.Name, 
                                                  InChsStorageHistory.TypeCode, InChsStorageHistory.Standards,RetailChs.[Count]*RetailChs.OutPrice as RealPay,RetailChs.[Count]*RetailChs.InPrice as Cost
                                             FROM (((OutContactShop RIGHT OUTER JOIN
                                                  RetailChs ON 
                                                  OutContactShop.ConsumptionID = RetailChs.ConsumptionID) LEFT OUTER JOIN
                                                  InChsStorageHistory ON 
                                                  RetailChs.ChsMdcID = InChsStorageHistory.ChsMdcID AND 
                                                  RetailChs.InStorageDate = InChsStorageHistory.InStorageDate) LEFT OUTER JOIN
                                                  Consumption ON RetailChs.ConsumptionID = Consumption.ID)
                                                   WHERE (Consumption.ID LIKE ? and RetailDate>=? and RetailDate<? ) order by RetailChs.RetailDate desc,RetailChs.ConsumptionID";
            // Positional binding: the ID pattern, start and end must appear in the same order as
            // the ? marks. The end bound is the day after the end date, so the whole last day is
            // included.
            OleDbParameter[] cmdParams = new OleDbParameter[]
            {
                new OleDbParameter("@ID", "CZ" + parameterType.Value.ToString() + "%"),
                new OleDbParameter("@StartDate", OleDbType.Date) { Value = dtStartDate.Date },
                new OleDbParameter("@EndDate", OleDbType.Date) { Value = dtEndDate.Date.AddDays(1) }
            };
            rpt.SetDataSource(SQLHelper.ExecuteDataTable(cmdText, cmdParams));
            completing.Invoke(75);
            base.ShowReport();
            completing.Invoke(100);
           

        }
        
    }
}
