/*
 * Summarizes sales from RetailChs by category. Show loads the TypeChsInComeReport layout, applies
 * the configured printer, and fills the title, date-range and company parameters. It then binds
 * rows grouped by category name and TypeCode, each with summed cost, sales, margin and margin
 * percentage. The date range comes from the constructor's group box and defaults to one month back
 * up to now. Progress reaches subscribers through Completing_, both from Show and forwarded from
 * the base class's Completed event.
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
  /// 中药分类销售统计表
  /// </summary>
    public class MdcChsTypeReport : ReportBase
    {
        /// <summary>
        /// Holds the handlers attached through Completed. Show invokes it directly, so a handler
        /// must be attached before Show runs.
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

        public MdcChsTypeReport()
        {
            strTitle = "中药分类统计报表";
            paramGPBControl = GetParametDate(DateTime.Now.AddMonths(-1), DateTime.Now);
            // Routes progress raised by the base class to the handlers in Completing_.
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
                // Show looks up dtpStart and dtpEnd by name in this box and casts them to
                // DateTimePicker, so a replacement box must provide both.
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
                return ReportType.中药;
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
            cryRpt.Load(GetReportPath(Report_PaperSize.A4) + "TypeChsInComeReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            Completing_.Invoke(20);
            CurReportViewer.ReportSource = cryRpt;
            // Read after ReportSource is assigned, so it lists the loaded layout's parameters.
            // ReportTitle, @StartDate, @EndDate and Company must exist there.
            ParameterFields fields = CurReportViewer.ParameterFieldInfo;

            //设置打印机
            Completing_.Invoke(30);
            ConnectReports(cryRpt);
            // A configured name other than the sentinel string overrides the printer and sets the
            // paper size from the stored A4 raw kind.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                cryRpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                cryRpt.PrintOptions.PaperSize = (PaperSize)(SysDispositionFCD.A4_RawKind);
            }
            Completing_.Invoke(40);
            ParameterDiscreteValue parameterDiscreteValueTitle = new ParameterDiscreteValue();
            parameterDiscreteValueTitle.Value = Title;
            ParameterDiscreteValue parameterDiscreteValueStart = new ParameterDiscreteValue();
            DateTime dts = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
            parameterDiscreteValueStart.Value = dts.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterDiscreteValueEnd = new ParameterDiscreteValue();
            DateTime dte = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
         
            parameterDiscreteValueEnd.Value = dte.Date.ToString("yyyy年MM月dd日");
            Completing_.Invoke(50);
            fields["ReportTitle"].CurrentValues.Add(parameterDiscreteValueTitle);
            fields["@StartDate"].CurrentValues.Add(parameterDiscreteValueStart);
            fields["@EndDate"].CurrentValues.Add(parameterDiscreteValueEnd);
            Completing_.Invoke(60);
            ParameterDiscreteValue parameterDiscreteValueCompany = new ParameterDiscreteValue();
            parameterDiscreteValueCompany.Value = CompanyName;
            fields["Company"].CurrentValues.Add(parameterDiscreteValueCompany);
            // This string fills placeholder {2} of the query below. {0} is dts.Date and {1} is the
            // day after dte.Date, so RetailDate is tested on a half-open range that covers the
            // whole end day.
            string outstorage = "";
            if (SysDispositionFCD.OutStorageSellReport)
            {
                // With the option on, rows whose ConsumptionID starts with C are dropped. This
                // filter adds to the fixed exclusion of P-prefixed ones in the query.
                outstorage = " and ConsumptionID not like 'C%'";
            }

            // Same as the medicine category report, but it joins RetailChs to MdcChsRoom by ID and
            // uses categories of type Z. Pay is price times count times discount over 100,
            // InComePer is 0 when pay is 0, and DISTINCT collapses identical retail rows of one batch
            // before summing.
            cryRpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(@"select Name as TypeName,sum(Cost) as Cost,sum(OutPay) as OutPay ,Sum(OutPay-Cost)  as InCome ,TypeCode,iif(sum(OutPay)=0,0, Sum(OutPay-Cost)*100/sum(OutPay)) as InComePer 
                                          from  (SELECT DISTINCT  RetailChs.ChsMdcID, RetailChs.InStorageDate, RetailChs.RetailDate, MdcChsRoom.TypeCode, RetailChs.ConsumptionID,   BaseInfo.Name,RetailChs.InPrice * RetailChs.COUNT  AS Cost, 
                                          RetailChs.OutPrice * RetailChs.COUNT * RetailChs.Discount / 100  AS OutPay
                                          FROM((MdcChsRoom LEFT OUTER JOIN   BaseInfo ON (MdcChsRoom.TypeCode = BaseInfo.Code AND  BaseInfo.MdsType = 'Z' AND BaseInfo.NodeType = 'FL')) RIGHT OUTER JOIN
                                      RetailChs ON MdcChsRoom.ID = RetailChs.ChsMdcID)) as MdcRetailChsView where  ConsumptionID not like 'P%'  and RetailDate>=cdate('{0}') and RetailDate<cdate('{1}') {2} group by Name ,TypeCode", dts.Date, dte.Date.AddDays(1), outstorage)));
            // In the data bound above, the right outer join keeps every RetailChs row. Sales whose
            // ChsMdcID has no MdcChsRoom entry group under a null Name and TypeCode. Items whose
            // TypeCode has no Z category entry keep their TypeCode but get a null Name. Example of
            // InComePer: OutPay 200 and Cost 150 give 50 * 100 / 200 = 25.
            Completing_.Invoke(75);

            ShowReport();
            Completing_.Invoke(100);
        }
    }
}
