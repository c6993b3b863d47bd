/*
 * Builds a Crystal sales report that sums retail sales per item over a date range, optionally
 * limited to one item type picked from a combo box. The constructor prepares a parameter box with
 * date pickers and a type list, defaulting to the last month. Show reads the pickers and the
 * selected type from that box, sets the title and date parameters, and picks one of two queries:
 * all types, or a single TypeCode. It then fills the report with the query result and displays it,
 * raising Completed with progress percentages throughout.
 */
using System;
using System.Windows.Forms;

using CalmeVik.BRIMETEC.Facade;
using CalmeVik.BRIMETEC.DBUtility;
namespace CalmeVik.BRIMETEC.StatisticalReport
{
    public class MdcChsSellTypeReport : Common.ReportBase
    {
        /// <summary>
        /// Fired by Show at fixed stages and, through Completing, for progress the base class
        /// reports.
        /// </summary>
        public override event Common.CompleteHandler Completed;
        string strTitle;
        GroupBox paramGPBControl;

        public MdcChsSellTypeReport()
        { 
            strTitle = "中药分类销售报表";
            // Show looks up dtpStart, dtpEnd and cboType in this box by name and casts them, so a
            // box assigned through ParametControl needs those same controls.
            paramGPBControl = GetParametTypeDate(DateTime.Now.AddMonths(-1),DateTime.Now,false); 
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
        /// Relays base-class progress to this class's Completed event so one handler sees both.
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
            CrystalDecisions.CrystalReports.Engine.ReportDocument rptMdcChsSellTypeSumReport = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            Completed(10);

            //装入报表文件
            rptMdcChsSellTypeSumReport.Load(GetReportPath(Common.Report_PaperSize.A4) + "MdcChsSellTypeSumReport.rpt");
            this.CurReportViewer.ShowGroupTreeButton = false;
            this.CurReportViewer.DisplayGroupTree = false;
            Completed(20);
            //找到crystalReportViewer中的ReportSource联结
            this.CurReportViewer.ReportSource = rptMdcChsSellTypeSumReport;
            //显示
            CrystalDecisions.Shared.ParameterFields paramFields = this.CurReportViewer.ParameterFieldInfo;

            Completed(30);
            this.ConnectReports(rptMdcChsSellTypeSumReport);
            // A printer setting other than the default-printer label overrides the printer name
            // and sets the paper size from the stored A4 raw kind.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                rptMdcChsSellTypeSumReport.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                rptMdcChsSellTypeSumReport.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
            }
            Completed(40);

            CrystalDecisions.Shared.ParameterDiscreteValue paramReportTitle = new CrystalDecisions.Shared.ParameterDiscreteValue();
            paramReportTitle.Value = this.Title;

            CrystalDecisions.Shared.ParameterDiscreteValue paramStartDate = new CrystalDecisions.Shared.ParameterDiscreteValue();
            //获取起始时间
            DateTime start = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
            // The date string is only the printed range label; the query filters on the dates
            // separately.
            paramStartDate.Value = start.Date.ToString("yyyy年MM月dd日");

            CrystalDecisions.Shared.ParameterDiscreteValue paramEndDate = new CrystalDecisions.Shared.ParameterDiscreteValue();
            DateTime end = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
            paramEndDate.Value = end.Date.ToString("yyyy年MM月dd日");

            // The selected item is read as a Bind; its Code picks the query below, with "*"
            // meaning all types.
            Bind bind = ((ComboBox)paramGPBControl.Controls["cboType"]).SelectedItem as Bind;
            Completed(50);

            paramFields["ReportTitle"].CurrentValues.Add(paramReportTitle);
            paramFields["@StartDate"].CurrentValues.Add(paramStartDate);
            paramFields["@EndDate"].CurrentValues.Add(paramEndDate);
            Completed(60);

            //设置数据源
         
            Completed(65);
            
            // SumSell totals RetailChs per ChsMdcID, skipping ConsumptionIDs that start with 'P'.
            // Cost is InPrice*Count, and RealPay treats Discount as a percentage: OutPrice 10,
            // Count 3, Discount 90 gives 27. InComePer is the margin in percent, so RealPay 200
            // and Cost 150 give InCome 50 and InComePer 25. The iif returns 0 when RealPay is 0,
            // so there is no division by zero. The Type, Unit and ProductionArea columns are names
            // taken from BaseInfo rows with MdsType 'Z'.
            string strSql = @"SELECT (select Name from BaseInfo Where (MdsType='Z' and NodeType='FL' and Code=MdcChsRoom.TypeCode)) as Type,
                                   (select Name from BaseInfo Where (MdsType='Z' and NodeType='DW' and Code=MdcChsRoom.UnitCode)) as Unit,
                                   (select Name from BaseInfo Where (MdsType='Z' and NodeType='CD' and Code=MdcChsRoom.ProductionAreaCode)) as ProductionArea                                                     
                                    ,MdcChsRoom.ID,Name,TypeCode,ChsCode,MdcChsRoom.UnitCode,Standards,ProductionAreaCode   ,SumSell.ChsMdcID,SumSell.SumCount ,SumSell.Cost ,SumSell.RealPay     ,SumSell.RealPay - SumSell.Cost as InCome  ,iif(SumSell.RealPay=0,0, (SumSell.RealPay-SumSell.Cost)*100/ SumSell.RealPay) as   InComePer                               
                                   FROM MdcChsRoom ,(select ChsMdcID, sum( Count) as SumCount,  sum(InPrice*[Count]) as Cost,sum(OutPrice*[Count]*Discount/100) as RealPay from RetailChs where ConsumptionID not like 'P%' and RetailDate>=cdate('{0}') and RetailDate<cdate('{1}')   {2}  group by ChsMdcID) as SumSell
                                where MdcChsRoom.ID=SumSell.ChsMdcID  order by TypeCode,ID";
            // Any Code other than "*" adds a TypeCode equality test. A null Code becomes an empty
            // string, and each single quote is doubled so the value stays one SQL literal; for
            // example, a'b becomes 'a''b'.
            if (bind.Code != "*")
            {
                // The type code is joined into the text before string.Format runs, so the {0}, {1}
                // and {2} slots are filled afterwards in both branches alike.
                strSql = @"SELECT (select Name from BaseInfo Where (MdsType='Z' and NodeType='FL' and Code=MdcChsRoom.TypeCode)) as Type,
                              (select Name from BaseInfo Where (MdsType='Z' and NodeType='DW' and Code=MdcChsRoom.UnitCode)) as Unit,
                              (select Name from BaseInfo Where (MdsType='Z' and NodeType='CD' and Code=MdcChsRoom.ProductionAreaCode)) as ProductionArea                                                     
                               ,MdcChsRoom.ID,Name,TypeCode,ChsCode,MdcChsRoom.UnitCode,Standards,ProductionAreaCode   ,SumSell.ChsMdcID,SumSell.SumCount ,SumSell.Cost ,SumSell.RealPay ,SumSell.RealPay - SumSell.Cost as InCome    ,iif(SumSell.RealPay=0,0,(SumSell.RealPay-SumSell.Cost)*100/ SumSell.RealPay)  as   InComePer                                      
                               FROM MdcChsRoom ,(select ChsMdcID, sum( Count) as SumCount,  sum(InPrice*[Count])  as Cost,sum(OutPrice*[Count]*Discount/100) as RealPay from RetailChs where ConsumptionID not like 'P%' and RetailDate>=cdate('{0}') and RetailDate<cdate('{1}') {2}  group by ChsMdcID) as SumSell
                            where MdcChsRoom.ID=SumSell.ChsMdcID  and TypeCode='" + (bind.Code ?? "").Replace("'", "''") + "' order by TypeCode,ID";
            }
            string outstorage="";
            // With this setting on, consumptions whose ID starts with 'C' are also excluded from
            // the sums through slot {2}.
            if (SysDispositionFCD.OutStorageSellReport)
            {
                outstorage = " and ConsumptionID not like 'C%'";
            }
            // The range ends before the midnight after the end day, so records timed later on the
            // end day are in it.
            rptMdcChsSellTypeSumReport.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(strSql, start.Date, end.Date.AddDays(1), outstorage))); 


            // The data source is set just before ShowReport is called, so the query results are
            // already in the report when it is displayed.
            Completed(75);
            //显示报表
            ShowReport();
            Completed(100);
        }
    }
}
