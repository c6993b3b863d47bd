/*
 * Builds the staff settlement report. The constructor creates a date-range group box defaulting to
 * today. Show reads the two pickers, sets the title, date and company parameters, and sums
 * payments by payment-method name and worker over the range. It then binds the totals to a new
 * viewer. An optional clause can leave out consumption IDs beginning with C. Progress from 0 to
 * 100 goes to Completed subscribers, and base progress is relayed through Completing.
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
    public class UserPayWayReport : ReportBase
    {
        private string strTitle = "人员结算统计报表";
        private GroupBox paramGPBControl;
        /// <summary>
        /// Handler list for Completed. It is invoked without a null check, so a subscriber is
        /// required before Show.
        /// </summary>
        private CompleteHandler completing;
        /// <summary>
        /// 事件
        /// </summary>
        public override event CompleteHandler Completed
        {
            add { lock (this) { completing += value; } }
            remove { lock (this) { completing -= value; } }
        }
        //添加构造函数
        public UserPayWayReport()
        {
            // Both ends default to today, so an untouched form reports just the current day.
            this.paramGPBControl = GetParametDate(DateTime.Now, DateTime.Now);
            // Uses the base class's event accessor, forwarding base progress through Completing.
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
            get { return ReportType.综合; }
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
            rpt.Load(GetReportPath(Report_PaperSize.A4_297x210) + "UserPayWayReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            completing.Invoke(20);
            CurReportViewer.ReportSource = rpt;
            CrystalDecisions.Shared.ParameterFields parameterFieldInfo = CurReportViewer.ParameterFieldInfo;
            completing.Invoke(30);
         
            ConnectReports(rpt);
            // Printer and paper size are overridden only when the configured printer is not the
            // 默认打印机 marker text.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                rpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                rpt.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)SysDispositionFCD.A4_RawKind;
            }
            completing.Invoke(40);
            //报表标题
            ParameterDiscreteValue parameterTitle = new ParameterDiscreteValue();
            parameterTitle.Value = this.Title;
            ParameterDiscreteValue parameterStartDt = new ParameterDiscreteValue();
            DateTime dtStartDate = (this.paramGPBControl.Controls["dtpStart"] as DateTimePicker).Value;
            parameterStartDt.Value = dtStartDate.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue parameterEndDt = new ParameterDiscreteValue();
            DateTime dtEndDate = (this.paramGPBControl.Controls["dtpEnd"] as DateTimePicker).Value;
            parameterEndDt.Value = dtEndDate.Date.ToString("yyyy年MM月dd日");
            completing.Invoke(50);
            parameterFieldInfo["ReportTitle"].CurrentValues.Add(parameterTitle);
            parameterFieldInfo["@StartDate"].CurrentValues.Add(parameterStartDt);
            completing.Invoke(60);
            parameterFieldInfo["@EndDate"].CurrentValues.Add(parameterEndDt);
            ParameterDiscreteValue para = new ParameterDiscreteValue();
            para.Value = base.CompanyName;
            parameterFieldInfo["Company"].CurrentValues.Add(para);
            // Empty by default, so the query covers every consumption. When OutStorageSellReport
            // is set, the clause excludes IDs with the C prefix, such as the CX and CZ patterns
            // matched by the outbound reports.
            string outstorage = "";
            if (SysDispositionFCD.OutStorageSellReport)
            { outstorage = " and Consumption.ID not like 'C%'"; }
            // The right join keeps every ConsumptionPay row, and BaseInfo supplies the method name
            // for PayWay. The NodeType JS condition limits matches to those entries. Grouping by
            // Name and worker gives one Payed total per method per worker, e.g. two cash payments
            // of 30 and 20 by one worker give a single row of 50.
            string cmdText = @"  SELECT   BaseInfo.Name, sum(ConsumptionPay.Pay) as Payed,     Consumption.Worker
                                        FROM ((Consumption RIGHT OUTER JOIN   ConsumptionPay ON    Consumption.ID = ConsumptionPay.ConsumptionID) LEFT OUTER JOIN
                                              BaseInfo ON ConsumptionPay.PayWay = BaseInfo.Code)
                                          where(PayDate>=? and PayDate<? {0} and BaseInfo.NodeType = 'JS' ) group by Name,worker";
            // Positional order must match the two ? marks. The end bound is the day after the end
            // date, so with both pickers on day D the range is D 00:00 up to but not including D+1
            // 00:00.
            OleDbParameter[] cmdParams = new OleDbParameter[]
            {
                new OleDbParameter("@StartDate", OleDbType.Date) { Value = dtStartDate.Date },
                new OleDbParameter("@EndDate", OleDbType.Date) { Value = dtEndDate.Date.AddDays(1) }
            };
            // Format only inserts the fixed clause text into {0}; the dates still travel as
            // parameters.
            rpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(cmdText, outstorage), cmdParams));
            completing.Invoke(75);
            base.ShowReport();
            completing.Invoke(100);
        }
        
    }
}
