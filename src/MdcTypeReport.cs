/*
 * Summarizes sales by product category. Show loads the TypeInComeReport layout, applies the
 * configured printer, and sets the title, date-range and company parameters. It then binds rows
 * grouped by category name and TypeCode, built from Retail joined to MdcRoom by BarCode and to X
 * categories in BaseInfo. Each group carries cost, sales, margin and margin percentage. The range
 * defaults to one month back up to now, and progress reaches subscribers through Completing_, from
 * Show and from the base class's Completed event.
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
  /// 按药品类型显示的销售报表。
  /// </summary>
    public class MdcTypeReport : ReportBase
    {
        /// <summary>
        /// Handlers attached through Completed live here. Show invokes it directly, so one must be
        /// attached first.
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

        public MdcTypeReport()
        {
            strTitle = "药品分类统计报表";
            paramGPBControl = GetParametDate(DateTime.Now.AddMonths(-1), DateTime.Now);
            // Sends progress raised by the base class on to the handlers in Completing_.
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
                // Show looks up dtpStart and dtpEnd by name here and casts them, so a new box must
                // contain both pickers.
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
            cryRpt.Load(GetReportPath(Report_PaperSize.A4) + "TypeInComeReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = cryRpt;
            Completing_.Invoke(20);
            // Read from the viewer once ReportSource is set, so it belongs to the loaded layout.
            // ReportTitle, @StartDate, @EndDate and Company must be defined there.
            ParameterFields fields = CurReportViewer.ParameterFieldInfo;
            ConnectReports(cryRpt);

            // Any configured printer other than the sentinel string replaces the document's
            // printer and paper size.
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
            fields["ReportTitle"].CurrentValues.Add(parameterDiscreteValueTitle);
            fields["@StartDate"].CurrentValues.Add(parameterDiscreteValueStart);
            fields["@EndDate"].CurrentValues.Add(parameterDiscreteValueEnd);
            Completing_.Invoke(50);
            ParameterDiscreteValue parameterDiscreteValueCompany = new ParameterDiscreteValue();
            parameterDiscreteValueCompany.Value = CompanyName;
            fields["Company"].CurrentValues.Add(parameterDiscreteValueCompany);
          
            // Fills placeholder {2}. When the option is on, rows whose ConsumptionID starts with C
            // are excluded, on top of the fixed P exclusion in the query.
            string outstorage = "";
            if (SysDispositionFCD.OutStorageSellReport)
            {
                outstorage = " and ConsumptionID not like 'C%'";
            }

            // The DISTINCT subquery counts retail rows that agree in every selected column only
            // once. The right outer join keeps each Retail row, so sales whose BarCode is missing
            // from MdcRoom group under a null Name and TypeCode. OutPay for 3 units at 20 with
            // Discount 50 is 30, and with Cost 18 InComePer is 12 * 100 / 30 = 40. A zero OutPay
            // gives 0 instead of dividing.
            cryRpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format("select Name as TypeName,sum(Cost) as Cost,sum(OutPay) as OutPay ,Sum(OutPay-Cost)  as InCome ,TypeCode,iif(sum(OutPay)=0,0, Sum(OutPay-Cost)*100/sum(OutPay)) as InComePer     from \r\n"
                + "                                         (SELECT DISTINCT  Retail.BarCode, Retail.InStorageDate, TypeCode,Retail.RetailDate,  Retail.ConsumptionID, BaseInfo.Name, Retail.InPrice * Retail.Count  as Cost ,Retail.OutPrice*Retail.Count*Retail.Discount/100  as OutPay\r\n"
                + "                                               FROM ((MdcRoom LEFT OUTER JOIN      BaseInfo ON ( MdcRoom.TypeCode = BaseInfo.Code and BaseInfo.MdsType='X' and BaseInfo.NodeType='FL')) RIGHT OUTER JOIN\r\n"
                + "                                           Retail ON MdcRoom.BarCode = Retail.BarCode))  as MdcRetailView \r\n"
                + "                                         where  ConsumptionID not like 'P%' and RetailDate>=cdate('{0}') and RetailDate<cdate('{1}') {2} group by Name ,TypeCode", dts.Date, dte.Date.AddDays(1), outstorage)));
            Completing_.Invoke(70);

            ShowReport();
            Completing_.Invoke(100);
        }
    }
}
