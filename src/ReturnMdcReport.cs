/*
 * Builds a Crystal report listing returned medicines in a date range, with each return's item,
 * stock and sale details. The constructor creates a date box that defaults to the last month. Show
 * reads the pickers, fills the title, date and company parameters, applies printer settings, and
 * sets one joined query as the data source before displaying the report. Unlike the sales and
 * pay-way reports, there is no out-storage filter here. Completed carries progress percentages
 * from 0 to 100, including those relayed from the base class.
 */
using System;
using System.Windows.Forms;

using CalmeVik.BRIMETEC.Facade;
using CalmeVik.BRIMETEC.DBUtility;
namespace CalmeVik.BRIMETEC.StatisticalReport
{
    public class ReturnMdcReport : Common.ReportBase
    {
        /// <summary>
        /// Raised with a percentage by Show and, through Completing, by the base class.
        /// </summary>
        public override event Common.CompleteHandler Completed;
        string strTitle;
        GroupBox paramGPBControl;
        public ReturnMdcReport()
        { strTitle = "出售药品退回报表";
        // Show reads dtpStart and dtpEnd from this box by name and casts them, so a box set
        // through ParametControl must contain both.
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
            get { return Common.ReportType.InOutMdcReport; }
        }

        /// <summary>
        /// Forwards base-class progress values to this class's own Completed event.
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
            CrystalDecisions.CrystalReports.Engine.ReportDocument returnMdcReport = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            Completed(10);


            //装入报表文件
            returnMdcReport.Load(GetReportPath(Common.Report_PaperSize.A4) + "ReturnMdcReport.rpt");
            this.CurReportViewer.ShowGroupTreeButton = false;
            this.CurReportViewer.DisplayGroupTree = false;
            Completed(20);
            //找到crystalReportViewer中的ReportSource联结
            this.CurReportViewer.ReportSource = returnMdcReport;
            //显示
            CrystalDecisions.Shared.ParameterFields paramFields = this.CurReportViewer.ParameterFieldInfo;

            Completed(30);
            this.ConnectReports(returnMdcReport);
            // Any printer setting other than the default-printer label overrides the printer and
            // sets the paper size from the stored A4 raw kind.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                returnMdcReport.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                returnMdcReport.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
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
            // Only the date part is printed; the query bounds below also drop the time of day.
            paramEndDate.Value = end.Date.ToString("yyyy年MM月dd日");
            Completed(50);
  
            paramFields["ReportTitle"].CurrentValues.Add(paramReportTitle);
            paramFields["@StartDate"].CurrentValues.Add(paramStartDate);
            paramFields["@EndDate"].CurrentValues.Add(paramEndDate);
            Completed(60);
            CrystalDecisions.Shared.ParameterDiscreteValue paramCompany = new CrystalDecisions.Shared.ParameterDiscreteValue();
            paramCompany.Value = CompanyName;
            // The company value is the last parameter added before the data source is set.
            paramFields["Company"].CurrentValues.Add(paramCompany);
            // Company

            //设置数据源
  returnMdcReport.SetDataSource(SQLHelper.ExecuteDataTable(string.Format( @" SELECT distinct (select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=InStorageHistory.TypeCode)) as Type,
                                       (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=ReturnedMedicine.UnitCode)) as Unit,
                                       (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=InStorageHistory.ProductionFactoryCode)) as ProductionFactory,
                                       (select Name from BaseInfo Where (MdsType='X' and NodeType='GY' and Code=InStorageHistory.SupplyFactoryCode)) as SupplyFactory,     
                                        ReturnedMedicine.OutPrice, ReturnedMedicine.[Count],  ReturnedMedicine.BarCode,ReturnedMedicine.Discount*ReturnedMedicine.OutPrice*ReturnedMedicine.[Count]/100 as ReturnPay,
                                        ReturnedMedicine.Discount, ReturnedMedicine.PayWay,   ReturnedMedicine.RetailDate, ReturnedMedicine.RetailWorker,  ReturnedMedicine.ReturnDate, ReturnedMedicine.ReturnWorker,  ReturnedMedicine.UnitCode, ReturnedMedicine.Reason,   ReturnedMedicine.ConsumptionID, 
                                        InStorageHistory.TypeCode,InStorageHistory.Name,   InStorageHistory.LicenseTitle, 
                                        ( select top 1 Standards from InStorageHistory  where  Retail.InStorageDate = InStorageHistory.InStorageDate AND    Retail.BarCode = InStorageHistory.BarCode) as Standards,
                                        InStorageHistory.Worker,
                                        InStorageHistory.BatchNumber,  iif( format(ProductionDate,'YYYY-MM-DD')='1753-01-01','' ,cstr(ProductionDate)) as ProductionDate , iif(format(EffectiveDate,'YYYY-MM-DD')='1753-01-01','' ,cstr(EffectiveDate)) as EffectiveDate ,   InStorageHistory.InStorageDate 
                                        FROM ((ReturnedMedicine LEFT OUTER JOIN   Retail ON   ReturnedMedicine.ConsumptionID = Retail.ConsumptionID AND 
                                        ReturnedMedicine.BarCode = Retail.BarCode) LEFT OUTER JOIN  InStorageHistory ON  Retail.InStorageDate = InStorageHistory.InStorageDate AND    Retail.BarCode = InStorageHistory.BarCode)
                                      where  (ReturnDate>=cdate('{0}') and ReturnDate<cdate('{1}') )", start.Date, end.Date.AddDays(1)))); 

            // The rows come from ReturnedMedicine, left-joined to Retail on ConsumptionID and
            // BarCode, then to InStorageHistory on InStorageDate and BarCode, so a return with no
            // matching sale or stock row still appears, with empty columns from those tables.
            // ReturnPay treats Discount as a percentage: Discount 80, OutPrice 5, Count 2 gives 8.
            // Standards takes the first matching history row, and distinct merges identical result
            // rows. Production and effective dates equal to the fixed date tested in the query
            // show as empty text. The range runs up to, but not including, midnight after the end
            // day.
            Completed(75);
            //显示报表
            ShowReport();
            Completed(100);
        }
    }
}
