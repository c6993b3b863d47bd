/*
 * Lists per-product sales for a date range, either across all categories or for the single
 * category chosen in cboType. Show loads the MdcSellTypeSumReport layout, applies the printer and
 * sets the title and date parameters. It then chooses one of two query texts based on the selected
 * Bind's Code, fills the placeholders and binds the result. Retail lines are first totalled per
 * BarCode and then joined to MdcRoom. Category, unit and production names are looked up in
 * BaseInfo, and rows are sorted by TypeCode then BarCode. Progress goes out through Completing_,
 * directly and forwarded from the base class.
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
    /// 药品分类销售汇总报表
    /// </summary>
    public class MdcSellTypeReport : ReportBase
    {
        /// <summary>
        /// Stores handlers attached via Completed. Show calls it directly, so one must be attached
        /// before Show.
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

        public MdcSellTypeReport()
        {
            strTitle = "药品分类销售报表";
            // The group box from GetParametTypeDate carries a cboType selector besides the two
            // date pickers. Show reads all three by name.
            paramGPBControl = GetParametTypeDate(DateTime.Now.AddMonths(-1), DateTime.Now, true);
            // Passes progress raised by the base class on to the handlers in Completing_.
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
                // A replacement group box must still hold dtpStart, dtpEnd and cboType under those
                // names, because Show casts each one.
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
                return ReportType.药品;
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
            ReportDocument cryRpt = new ReportDocument();

            Completing_.Invoke(10);
            cryRpt.Load(GetReportPath(Report_PaperSize.A4) + "MdcSellTypeSumReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = cryRpt;
            Completing_.Invoke(20);
            // Taken from the viewer after ReportSource is set, so it holds the loaded layout's
            // parameters. These must include ReportTitle, @StartDate and @EndDate.
            ParameterFields fields = CurReportViewer.ParameterFieldInfo;
            ConnectReports(cryRpt);
            // A printer name other than the sentinel string overrides the document's printer and
            // paper size. Otherwise the layout's settings stay.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                cryRpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                cryRpt.PrintOptions.PaperSize = (PaperSize)(SysDispositionFCD.A4_RawKind);
            }
            Completing_.Invoke(30);
            ParameterDiscreteValue parameterDiscreteValueTitle = new ParameterDiscreteValue();
            parameterDiscreteValueTitle.Value = Title;
            ParameterDiscreteValue parameterDiscreteValueStart = new ParameterDiscreteValue();
            DateTime dts = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
            parameterDiscreteValueStart.Value = dts.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterDiscreteValueEnd = new ParameterDiscreteValue();
            Completing_.Invoke(40);
            DateTime dte = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
            parameterDiscreteValueEnd.Value = dte.Date.ToString("yyyy年MM月dd日");
            // Expects cboType to hold Bind items; a missing selection leaves bind null and
            // reading its Code below throws.
            Bind bind = ((ComboBox)paramGPBControl.Controls["cboType"]).SelectedItem as Bind;

            Completing_.Invoke(50);

            fields["ReportTitle"].CurrentValues.Add(parameterDiscreteValueTitle);
            fields["@StartDate"].CurrentValues.Add(parameterDiscreteValueStart);
            fields["@EndDate"].CurrentValues.Add(parameterDiscreteValueEnd);

            // This default text covers every category. Retail lines are summed per BarCode: Cost
            // is InPrice times Count, and RealPay is OutPrice times Count times Discount over 100,
            // so 2 units at 30 with Discount 90 give 54. The comma join keeps only barcodes
            // present in MdcRoom. InComePer is 0 when RealPay is 0; otherwise it is the margin as
            // a percent of RealPay, so RealPay 54 and Cost 40 give 14 * 100 / 54.
            String strselectSql=@" SELECT(select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=MdcRoom.TypeCode)) as Type,
              (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=MdcRoom.UnitCode)) as Unit,
              (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=MdcRoom.ProductionFactoryCode)) as ProductionFactory                                                                                                   
               ,MdcRoom.BarCode,Name,TypeCode,ChsCode,MdcRoom.UnitCode,LicenseTitle,Standards,ProductionFactoryCode  ,SumSell.SumCount,SumSell.Cost,SumSell.RealPay , SumSell.RealPay-SumSell.Cost as InCome  ,iif (SumSell.RealPay=0 ,0,(SumSell.RealPay-SumSell.Cost)*100/ SumSell.RealPay)   as   InComePer                     
                FROM MdcRoom , (select BarCode, sum( Count) as SumCount,  sum(InPrice*[Count])  as Cost,sum(OutPrice*[Count]*Discount/100) as RealPay from Retail where ConsumptionID not like 'P%' and RetailDate>=Cdate('{0}') and RetailDate<Cdate('{1}')  {2}  group by BarCode)     as SumSell   where MdcRoom.BarCode=SumSell.BarCode order by TypeCode,MdcRoom.BarCode";

            // A Code of "*" keeps the all-category text. Any other code switches to the same query
            // with an added TypeCode test. Single quotes in the code are doubled so they stay
            // inside the SQL literal, turning a'b into a''b.
            if (bind.Code != "*")
            {
                strselectSql =
        @"SELECT(select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=MdcRoom.TypeCode)) as Type,
              (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=MdcRoom.UnitCode)) as Unit,
              (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=MdcRoom.ProductionFactoryCode)) as ProductionFactory                                                                                                   
               ,MdcRoom.BarCode,Name,TypeCode,ChsCode,MdcRoom.UnitCode,LicenseTitle,Standards,ProductionFactoryCode  ,SumSell.SumCount,SumSell.Cost,SumSell.RealPay ,     SumSell.RealPay-SumSell.Cost as InCome  ,iif (SumSell.RealPay=0 ,0,(SumSell.RealPay-SumSell.Cost)*100/ SumSell.RealPay)   as   InComePer                                          
                FROM MdcRoom , (select BarCode, sum( Count) as SumCount,sum(InPrice*[Count])  as Cost,sum(OutPrice*[Count]*Discount/100) as RealPay from Retail where ConsumptionID not like 'P%'   and RetailDate>=Cdate('{0}') and RetailDate<Cdate('{1}') {2}  group by BarCode)
                as SumSell   where MdcRoom.BarCode=SumSell.BarCode and TypeCode='" + (bind.Code ?? "").Replace("'", "''") + "' order by TypeCode, MdcRoom.BarCode";
            }
            // Computed after the query text is chosen, but it reaches either text through the {2}
            // placeholder at Format time. With the option on, rows whose ConsumptionID starts with
            // C are dropped.
            string outstorage = "";
            if (SysDispositionFCD.OutStorageSellReport)
            {
                outstorage = " and ConsumptionID not like 'C%'";
            }

            // {1} is the day after the chosen end date, so the half-open range includes the whole
            // end day. Both dates reach cdate in DateTime's default string form.
            cryRpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(strselectSql, dts.Date, dte.Date.AddDays(1), outstorage))); 
            Completing_.Invoke(75);

            ShowReport();
            Completing_.Invoke(100);
        }
    }
}
