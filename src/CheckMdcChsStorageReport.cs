/*
 * Lists stock figures for MdcChsRoom items over a date range chosen in a parameter group box. For
 * each item, the report totals the RetailChs rows whose ConsumptionID starts with P. Show runs a
 * fixed sequence: load the .rpt file into a new viewer, connect it, pick a printer, and fill the
 * title and date parameters. It then binds one query result and calls ShowReport, raising progress
 * from 0 to 100 through Completed. Progress raised by the base class reaches the same subscribers.
 */
using System;
using System.Windows.Forms;
using System.Data.OleDb;

using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;


using CalmeVik.BRIMETEC.DBUtility;
using CalmeVik.BRIMETEC.Facade;
using CalmeVik.BRIMETEC.StatisticalReport.Common;


namespace CalmeVik.BRIMETEC.StatisticalReport
{
    public class CheckMdcChsStorageReport : ReportBase
    {
        /// <summary>
        /// Backing delegate for Completed. Show invokes it directly, so a handler must be attached
        /// before Show runs, or the null delegate invocation throws.
        /// </summary>
        private CompleteHandler Complete;
        private string strTitle;
        private GroupBox paramGPBControl;

        public override event CompleteHandler Completed
        {
            add { Complete += value; }
            remove { Complete -= value; }
        }
        public CheckMdcChsStorageReport()
        {
            strTitle = "中药盘点盈亏报表";
            paramGPBControl = GetParametDate(System.DateTime.Now.AddMonths(-1), System.DateTime.Now);
            // Passes progress raised on the base class's own Completed event to this class's
            // subscribers through Completing.
            base.Completed += new CompleteHandler(Completing);
            IsGroupTree = true;
        }
        public override string Title
        {
            get { return strTitle; }
        }
        public override GroupBox ParametControl
        {
            get { return paramGPBControl; }
            set { paramGPBControl = value; }
        }
        public override ReportType Type
        {
            get { return ReportType.中药库存; }
        }
        private void Completing(int present)
        {
            this.Complete(present);
        }

        
        public override void Show()
        {
            Complete(0);
            CurReportViewer = new CrystalReportViewer();
            ReportDocument report = new ReportDocument();
            Complete(10);
            report.Load(GetReportPath() + @"CheckMdcChsStorageSumReport.rpt");

            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            Complete(20);
            CurReportViewer.ReportSource = report;
            // This is read after ReportSource is set, so it holds the loaded report's parameters.
            // ReportTitle, @StartDate and @EndDate must exist in the .rpt file for the indexing
            // below.
            ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
            Complete(30);
            ConnectReports(report);
            // Unless the configured printer name equals the literal compared here, printing goes
            // to that printer, with the paper size cast from the configured raw kind number.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                report.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                report.PrintOptions.PaperSize = (PaperSize)SysDispositionFCD.A4_RawKind;
            }
            Complete(40);
            ParameterDiscreteValue titleValue = new ParameterDiscreteValue();
            titleValue.Value = Title;
            ParameterDiscreteValue startValue = new ParameterDiscreteValue();
            // The pickers are looked up by name, so the group box must contain DateTimePicker
            // controls named dtpStart and dtpEnd. Only the date part is shown in the parameters.
            DateTime start = ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
            startValue.Value = start.Date.ToString("yyyy年MM月dd日");
            ParameterDiscreteValue endValue = new ParameterDiscreteValue();
            DateTime end = ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
            endValue.Value = end.Date.ToString("yyyy年MM月dd日");
            Complete(50);
			
            paramFields["ReportTitle"].CurrentValues.Add(titleValue);
            paramFields["@StartDate"].CurrentValues.Add(startValue);
            paramFields["@EndDate"].CurrentValues.Add(endValue);
  
            Complete(60);


            // Negating the sums turns negative Counts into positive totals. For example, Counts -3
            // and +1 at OutPrice 5 give SumCount 2 and SumOutCash 10. The range ends before the
            // midnight after the end day, so picking one day for both covers that whole day. Only
            // items with IsUnSell=0 and at least one matching nonzero row appear.
            report.SetDataSource(SQLHelper.ExecuteDataTable(String.Format(
                @" SELECT (select Name from BaseInfo Where (MdsType='Z' and NodeType='FL' and Code=MdcChsRoom.TypeCode)) as Type,
                                    (select Name from BaseInfo Where (MdsType='Z' and NodeType='DW' and Code=MdcChsRoom.UnitCode)) as Unit,
                                    (select Name from BaseInfo Where (MdsType='Z' and NodeType='CD' and Code=MdcChsRoom.ProductionAreaCode)) as ProductionArea                                                     
                                    ,MdcChsRoom.ID,Name,TypeCode,ChsCode,MdcChsRoom.UnitCode,Standards,ProductionAreaCode   ,SumCheck.SumOutCash,SumCheck.SumCount                                    
                                    FROM MdcChsRoom ,(SELECT ChsMdcID, -sum(OutPrice* [Count]) as SumOutCash ,  -sum([Count]) as SumCount FROM RetailChs where   ConsumptionID like 'P%' and [Count]<>0  and RetailDate>=cdate('{0}') and RetailDate<cdate('{1}')   group by ChsMdcID) as SumCheck where MdcChsRoom.ID= SumCheck.ChsMdcID and IsUnSell=0 order by TypeCode,MdcChsRoom.ID"
                , start.Date.ToString(), end.Date.AddDays(1).ToString())));

            Complete(75);
            ShowReport();
            Complete(100);
        }

    }
}
