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
    /// <summary>
    /// Builds the drug outbound-type report. The constructor creates an out-type parameter group
    /// box defaulting to the last month. Show reads the pickers and type combo box, sets the title,
    /// date, type-name and company parameters, and queries Retail detail rows whose consumption ID
    /// matches the chosen out type. It then binds the rows to a new viewer. Progress steps from 0
    /// to 100 go to Completed subscribers, and base-class progress is relayed through Completing.
    /// The group box must keep controls named dtpStart, dtpEnd and cboType, since Show looks them
    /// up by name.
    /// </summary>
    public class OutMdcStorageTypeReport : ReportBase
    {
        private string strTitle = "药品出库类型报表";
        private GroupBox paramGPBControl;

        /// <summary>
        /// Handler list for Completed. It is invoked directly in Show, so someone must subscribe
        /// before Show is called.
        /// </summary>
        private CompleteHandler completing;
        /// <summary>
        /// 事件
        /// </summary>
        public override event CompleteHandler Completed
        {
            add
            {
                // The instance lock serialises add and remove so that handlers are not lost when
                // added concurrently.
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
        public OutMdcStorageTypeReport()
        {
            // The default range runs from one month ago to now and is only a starting value for
            // the pickers.
            this.paramGPBControl = GetParametOutTypeDate(DateTime.Now.AddMonths(-1), DateTime.Now);
            // Goes through the base class's accessor rather than this override, so the base's
            // progress is forwarded via Completing.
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
            get { return ReportType.药品; }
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
            rpt.Load(GetReportPath(Report_PaperSize.A4_297x210) + "OutMdcStorageTypeReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = rpt;
            completing.Invoke(20);
            CrystalDecisions.Shared.ParameterFields parameterFieldInfo = CurReportViewer.ParameterFieldInfo;
            ConnectReports(rpt);
            // Print options are changed only when a printer other than the 默认打印机 marker text is
            // configured.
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
            // Display text for the header only; the SQL receives the raw dates.
            parameterStartDt.Value = dtStartDate.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterEndDt = new ParameterDiscreteValue();
            completing.Invoke(40);
            DateTime dtEndDate = (this.paramGPBControl.Controls["dtpEnd"] as DateTimePicker).Value;
            parameterEndDt.Value = dtEndDate.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterType = new ParameterDiscreteValue();
            Bind bind = (this.paramGPBControl.Controls["cboType"] as ComboBox).SelectedItem as Bind;
            // Takes the last two characters of the selected code, e.g. 0207 becomes 07 and the
            // pattern CX07%. Codes shorter than two characters throw here.
            parameterType.Value = bind.Code.Substring(bind.Code.Length - 2, 2);
            ParameterDiscreteValue parameterTypeName = new ParameterDiscreteValue();
            parameterTypeName.Value = bind.Name;
            parameterFieldInfo["ReportTitle"].CurrentValues.Add(parameterTitle);
            parameterFieldInfo["@StartDate"].CurrentValues.Add(parameterStartDt);
            parameterFieldInfo["@EndDate"].CurrentValues.Add(parameterEndDt);
            parameterFieldInfo["OutTypeName"].CurrentValues.Add(parameterTypeName);
            completing.Invoke(50);

            ParameterDiscreteValue para = new ParameterDiscreteValue();
            // The company name fills the report's Company field.
            para.Value = base.CompanyName;
            parameterFieldInfo["Company"].CurrentValues.Add(para);

            // Returns Retail rows whose consumption ID starts with CX plus the type suffix, within
            // the date range. The outer joins keep retail rows lacking a contact shop or
            // stock-history match, with those columns null. OutStorageName maps characters 3 and 4
            // of the ID to code 0000 plus those two, e.g. an ID starting CX07 gives 000007. The
            // Standards column uses a TOP 1 subquery on the same BarCode and InStorageDate keys,
            // so it yields at most one value per row. RealPay and Cost are Count times out or in
            // price, and DISTINCT removes fully duplicate rows.
            string cmdText = @" SELECT distinct (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=Retail.UnitCode)) as Unit,
                                           (select Name from BaseInfo Where (MdsType='C' and NodeType='CK' and Code='0000'+mid(Consumption.ID,3,2))) as OutStorageName,
                                           (select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=InStorageHistory.TypeCode)) as Type,
                                           (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=InStorageHistory.ProductionFactoryCode)) as ProductionFactory,
                                           (select Name from BaseInfo Where (MdsType='X' and NodeType='GY' and Code=InStorageHistory.SupplyFactoryCode)) as SupplyFactory, 
                                           (select Name from BaseInfo Where (MdsType='X' and NodeType='WL' and Code=OutContactShop.ContactShopCode)) as ContactShopName,     
                                            (select top 1 Standards from  InStorageHistory where Retail.BarCode = InStorageHistory.BarCode AND Retail.InStorageDate = InStorageHistory.InStorageDate),
                                          Consumption.ID, Retail.BarCode, Retail.InStorageDate, 
                                          Retail.RetailDate, Retail.OutPrice, Retail.[Count], 
                                          InStorageHistory.TypeCode, InStorageHistory.Name, 
                                          InStorageHistory.LicenseTitle, 
                                           InStorageHistory.BatchNumber, 
                                          InStorageHistory.ProductionFactoryCode, 
                                          InStorageHistory.SupplyFactoryCode, Consumption.Worker, Retail.OutPrice* Retail.[Count] as RealPay,Retail.InPrice* Retail.[Count] as Cost,
                                          Retail.ConsumptionID, OutContactShop.ContactShopCode,Retail.InPrice
                                    FROM (((OutContactShop RIGHT OUTER JOIN      Retail ON 
                                          OutContactShop.ConsumptionID = Retail.ConsumptionID) LEFT OUTER JOIN
                                          Consumption ON   Retail.ConsumptionID = Consumption.ID) LEFT OUTER JOIN
                                          InStorageHistory ON Retail.BarCode = InStorageHistory.BarCode AND Retail.InStorageDate = InStorageHistory.InStorageDate )
                                           WHERE (Consumption.ID LIKE ? and RetailDate>=? and RetailDate<? ) order by Retail.RetailDate desc,Consumption.ID";
            // OleDb ignores these names and binds by position, so the order must follow the ID,
            // start and end ? marks. The end value is the next midnight after the end date, so the
            // last day is fully included.
            OleDbParameter[] cmdParams = new OleDbParameter[]
            {
                new OleDbParameter("@ID", "CX" + parameterType.Value.ToString() + "%"),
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
