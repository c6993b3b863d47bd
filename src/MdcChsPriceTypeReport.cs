/*
 * Builds a Chinese-medicine sales summary, one row per herb, for a date range and a chosen price
 * type, shown as a Crystal report. The constructor creates a parameter box with start and end
 * pickers and a price-type combo, and relays base-class progress through Completed. Show loads the
 * .rpt, binds it to a new viewer and calls ConnectReports. It then copies the title, the formatted
 * dates and the price-type name into report parameters, runs an aggregating query filtered by the
 * price-type code and gives the table to the report before base.ShowReport.
 */
using System;
using System.Data.OleDb;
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
    /// 中药价格类型报表
    /// </summary>
    public class MdcChsPriceTypeReport : ReportBase
    {
        /// <summary>
        /// Backing delegate for Completed; Show invokes it directly without a null check, so a
        /// handler must be subscribed before Show runs.
        /// </summary>
        private CompleteHandler _completed;
        private string strTitle;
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

        /// <summary>
        /// 新建一个中药品类型报表对象
        /// </summary>
        public MdcChsPriceTypeReport()
        {
            strTitle = "中药价格类型报表";
            // Defaults the range to the last month; Show reads the dtpStart, dtpEnd and cboType
            // controls from this box by name.
            paramGPBControl = GetParametPriceTypeDate(System.DateTime.Now.AddMonths(-1), System.DateTime.Now);
            // Forwards progress raised by the base class to the handlers stored in _completed.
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
            // A replacement box must keep DateTimePickers named dtpStart and dtpEnd and a ComboBox
            // named cboType holding Bind items.
            set { paramGPBControl = value; }
        }

        /// <summary>
        /// 报表类型
        /// </summary>
        public override ReportType Type
        {
            get { return ReportType.MdcChsPriceType; }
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
            _completed(0);

            //创建查看器和报表实例
            CurReportViewer = new CrystalReportViewer();
            ReportDocument rptDoc = new ReportDocument();
            _completed(10);

            rptDoc.Load(GetReportPath(Report_PaperSize.A4Landscape) + "MdcChsPriceTypeSumReport.rpt");

            //设置查看器的参数
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;

            //绑定报表于查看器
            CurReportViewer.ReportSource = rptDoc;
            _completed(20);

            ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;

            // ConnectReports receives the document after it is bound to the viewer and before the
            // print options, parameters and data are set.
            ConnectReports(rptDoc);
            //设置打印默认参数为当前配置中的打印机和纸型
            if (CalmeVik.BRIMETEC.Facade.SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                rptDoc.PrintOptions.PrinterName = CalmeVik.BRIMETEC.Facade.SysDispositionFCD.ReportPrinter;
                rptDoc.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)Facade.SysDispositionFCD.A4_RawKind;
            }
            _completed(30);

            //对应报表参数设置的时间控件中的值
            ParameterDiscreteValue paramDVtitle = new ParameterDiscreteValue();
            // Uses the Title property, so the report heading matches the title the class exposes.
            paramDVtitle.Value = Title;

            ParameterDiscreteValue paramDVStart = new ParameterDiscreteValue();
            DateTime dtStart = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
            // Report parameters get display text in yyyy年MM月dd日 form, while the SQL below uses the
            // DateTime values, so this format does not affect the query.
            paramDVStart.Value = dtStart.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue paramDVEnd = new ParameterDiscreteValue();
            _completed(40);
            DateTime dtEnd = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
            paramDVEnd.Value = dtEnd.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue paramDVPriceTypeCode = new ParameterDiscreteValue();
            // The selected item's Code filters the SQL and its Name is shown on the report; if
            // nothing is selected or the item is not a Bind, priceTypebind is null and the next
            // line throws.
            Bind priceTypebind = ((ComboBox)paramGPBControl.Controls["cboType"]).SelectedItem as Bind;
            paramDVPriceTypeCode.Value = priceTypebind.Code;
            ParameterDiscreteValue paramDVPriceTypeName = new ParameterDiscreteValue();
            paramDVPriceTypeName.Value = priceTypebind.Name;

            paramFields["ReportTitle"].CurrentValues.Add(paramDVtitle);
            // These date parameter names carry an @ prefix and must match the names defined in
            // MdcChsPriceTypeSumReport.rpt.
            paramFields["@StartDate"].CurrentValues.Add(paramDVStart);
            paramFields["@EndDate"].CurrentValues.Add(paramDVEnd);
            paramFields["PriceType"].CurrentValues.Add(paramDVPriceTypeName);
            _completed(50);
            //设置相应的统计语句并应用于报表
            string strSql = @" SELECT (select Name from BaseInfo Where (MdsType='Z' and NodeType='FL' and Code=MdcChsRoom.TypeCode)) as Type,
                              (select Name from BaseInfo Where (MdsType='Z' and NodeType='DW' and Code=MdcChsRoom.UnitCode)) as Unit,
                              (select Name from BaseInfo Where (MdsType='Z' and NodeType='CD' and Code=MdcChsRoom.ProductionAreaCode)) as ProductionArea                                                     
                               ,MdcChsRoom.ID,Name,TypeCode,ChsCode,MdcChsRoom.UnitCode,Standards,ProductionAreaCode   ,SumSell.ChsMdcID,SumSell.SumCount ,SumSell.Cost ,SumSell.RealPay ,SumSell.RealPay - SumSell.Cost as InCome    ,iif(SumSell.RealPay=0,0,(SumSell.RealPay-SumSell.Cost)*100/ SumSell.RealPay)  as   InComePer                                      
                               FROM MdcChsRoom ,(select ChsMdcID, sum( Count) as SumCount,  sum(InPrice*[Count])  as Cost, sum(OutPrice*[Count]*Discount/100) as RealPay from RetailChs where ConsumptionID not like 'P%' and RetailDate>=cdate(?) and RetailDate<cdate(?) and PriceCode=?  group by ChsMdcID) as SumSell
                            where MdcChsRoom.ID=SumSell.ChsMdcID  order by TypeCode,ID";
            // Bound by position to the three ? marks: start, the day after the end (an exclusive
            // bound, so the whole end day counts), then the price code.
            OleDbParameter[] sqlParams = new OleDbParameter[]
            {
                new OleDbParameter("@StartDate", dtStart.Date.ToString()),
                new OleDbParameter("@EndDate", dtEnd.Date.AddDays(1).ToString()),
                new OleDbParameter("@PriceCode", Convert.ToString(paramDVPriceTypeCode.Value))
            };
            // The aggregated table becomes the main report's data source; this report has no
            // drill-down handler.
            rptDoc.SetDataSource(SQLHelper.ExecuteDataTable(strSql, sqlParams));
            _completed(75);

            base.ShowReport();
            _completed(100);
        }
    }
}
