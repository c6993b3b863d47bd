/*
 * Builds the drug price-type report. The constructor creates a parameter group box holding a date
 * range and a price-type combo box. Show reads those controls and fills the Crystal report's
 * display parameters. It then runs a per-bar-code sales summary over Retail and binds the result
 * to a new viewer. Progress goes to Completed subscribers as percentages from 0 to 100, and
 * progress raised by the base class is forwarded through the same delegate. Show needs the group
 * box to keep controls named dtpStart, dtpEnd and cboType, so a replacement set through
 * ParametControl must supply them.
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
    /// <summary>
    /// 药品价格类型报表
    /// </summary>
    public class MdcPriceTypeReport : ReportBase
    {
        private string strTitle = "药品价格类型报表";
        private GroupBox paramGPBControl;
        /// <summary>
        /// Holds the handlers added through Completed. Show and Completing invoke it without a null
        /// check, so a handler must be attached before either runs.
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
                // handler while the delegate is being combined.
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
        public MdcPriceTypeReport()
        {
            // Sets the default range from one month back to now. Show reads the picker values
            // again when it runs, so user edits win.
            this.paramGPBControl = GetParametPriceTypeDate(DateTime.Now.AddMonths(-1), DateTime.Now);
            // This calls the base class's event accessor, not this override, so progress raised
            // inside the base is relayed to this class's subscribers through Completing.
            base.Completed += new CompleteHandler(Completing);
        }


        public override string Title
        {
            get { return strTitle; }
        }
        public override GroupBox ParametControl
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
            // A new viewer is created on every Show, replacing any earlier one held in
            // CurReportViewer.
            CurReportViewer = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            CrystalDecisions.CrystalReports.Engine.ReportDocument rpt = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            completing.Invoke(10);
            rpt.Load(GetReportPath(Report_PaperSize.A4_297x210) + "MdcPriceTypeSumReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = rpt;
            completing.Invoke(20);
            CrystalDecisions.Shared.ParameterFields parameterFieldInfo = CurReportViewer.ParameterFieldInfo;
            ConnectReports(rpt);
            // Printer and paper size are changed only when the configured printer is not the 默认打印机
            // marker text; otherwise the report keeps its own print options.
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
            // The formatted text is only for display in the report header; the query filters on
            // the DateTime values themselves.
            parameterStartDt.Value = dtStartDate.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterEndDt = new ParameterDiscreteValue();
            completing.Invoke(40);
            DateTime dtEndDate = (this.paramGPBControl.Controls["dtpEnd"] as DateTimePicker).Value;
            parameterEndDt.Value = dtEndDate.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterType = new ParameterDiscreteValue();
            Bind bind = (this.paramGPBControl.Controls["cboType"] as ComboBox).SelectedItem as Bind;
            // The price code filters the SQL, while the name is what the report prints in the
            // PriceType field.
            parameterType.Value = bind.Code;
            ParameterDiscreteValue parameterTypeName = new ParameterDiscreteValue();
            parameterTypeName.Value = bind.Name;
            parameterFieldInfo["ReportTitle"].CurrentValues.Add(parameterTitle);
            parameterFieldInfo["@StartDate"].CurrentValues.Add(parameterStartDt);
            parameterFieldInfo["@EndDate"].CurrentValues.Add(parameterEndDt);
            parameterFieldInfo["PriceType"].CurrentValues.Add(parameterTypeName);
            completing.Invoke(50);
            // Sums each bar code's retail rows in the range for the chosen price, skipping
            // ConsumptionID values that begin with P. RealPay treats Discount as a percentage:
            // OutPrice 10, Count 3 and Discount 90 give 27. InComePer is the margin share: RealPay
            // 200 and Cost 150 give InCome 50 and InComePer 25. It is set to 0 when RealPay is 0
            // to avoid dividing by zero. The join on BarCode drops MdcRoom items with no sales in
            // the range.
            string sql = @"SELECT(select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=MdcRoom.TypeCode)) as Type,
              (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=MdcRoom.UnitCode)) as Unit,
              (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=MdcRoom.ProductionFactoryCode)) as ProductionFactory                                                                                                   
               ,MdcRoom.BarCode,Name,TypeCode,ChsCode,MdcRoom.UnitCode,LicenseTitle,Standards,ProductionFactoryCode  ,SumSell.SumCount,SumSell.Cost,SumSell.RealPay , SumSell.RealPay-SumSell.Cost as InCome  ,iif(SumSell.RealPay=0,0,(SumSell.RealPay-SumSell.Cost)*100/ SumSell.RealPay )  as   InComePer                                          
                FROM MdcRoom , (select BarCode, sum( Count) as SumCount,sum(InPrice*[Count])  as Cost,sum(OutPrice*[Count]*Discount/100) as RealPay from Retail where ConsumptionID not like 'P%'   and RetailDate>=? and RetailDate<?  and PriceCode=?  group by BarCode)
                as SumSell   where MdcRoom.BarCode=SumSell.BarCode  order by TypeCode, MdcRoom.BarCode";
            // OleDb binds parameters by position, so this order must match the three ? marks. The
            // end bound is the day after the end date: with start and end both on day D, the query
            // covers D 00:00 up to but not including D+1 00:00.
            OleDbParameter[] sqlParams = new OleDbParameter[]
            {
                new OleDbParameter("@StartDate", OleDbType.Date) { Value = dtStartDate.Date },
                new OleDbParameter("@EndDate", OleDbType.Date) { Value = dtEndDate.Date.AddDays(1) },
                new OleDbParameter("@PriceCode", parameterType.Value)
            };
            rpt.SetDataSource(SQLHelper.ExecuteDataTable(sql, sqlParams));
            completing.Invoke(75);
            base.ShowReport();
            completing.Invoke(100);
        }
    }
}
