/*
 * Lists stock figures for MdcRoom items over a date range chosen in a parameter group box. For
 * each barcode, the report totals the Retail rows whose ConsumptionID starts with P. Show loads
 * CheckMdcStorageSumReport.rpt into a new viewer, connects it, sets the printer, and fills the
 * title and formatted date parameters. It then binds the query result and calls ShowReport. Each
 * step raises a rising progress value through Completed, which the base class's own progress
 * events also feed.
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
    public class CheckMdcStorageReport : ReportBase
    {
        /// <summary>
        /// Completed adds to and removes from this field. Show calls it without a null check, so a
        /// subscriber is needed before Show.
        /// </summary>
        private CompleteHandler Complete;
        private string strTitle;
        private GroupBox paramGPBControl;

        public override event CompleteHandler Completed
        {
            add { Complete += value; }
            remove { Complete -= value; }
        }
        public CheckMdcStorageReport()
        {
            strTitle = "药品盘点盈亏报表";
            paramGPBControl = GetParametDate(System.DateTime.Now.AddMonths(-1), System.DateTime.Now);
            // Base-class progress is forwarded through Completing to the handlers stored in
            // Complete.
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
            get { return ReportType.西药库存; }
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
            report.Load(GetReportPath() + @"CheckMdcStorageSumReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            Complete(20);
            CurReportViewer.ReportSource = report;
            // Taken after ReportSource is assigned, so the parameter names used below must match
            // those defined in the loaded .rpt file.
            ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
            Complete(30);
            ConnectReports(report);
            // A printer name other than the compared literal sends output to that printer with the
            // configured paper raw kind.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                report.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                report.PrintOptions.PaperSize = (PaperSize)SysDispositionFCD.A4_RawKind;
            }
            Complete(40);
            ParameterDiscreteValue titleValue = new ParameterDiscreteValue();
            titleValue.Value = Title;
            ParameterDiscreteValue startValue = new ParameterDiscreteValue();
            // The casts need DateTimePicker controls named dtpStart and dtpEnd in the group box,
            // including one supplied through ParametControl.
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


            // Retail rows are grouped by BarCode and joined to MdcRoom on BarCode, and rows with
            // zero Count are dropped first. For example, Counts -2 and -2 at OutPrice 3 give
            // SumCount 4 and SumOutCash 12. The end bound is the day after the end date,
            // exclusive. Items with IsUnSell other than 0 are left out, and output is ordered by
            // TypeCode then BarCode.
            report.SetDataSource(SQLHelper.ExecuteDataTable(String.Format(@"SELECT (select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=MdcRoom.TypeCode)) as Type,
              (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=MdcRoom.UnitCode)) as Unit,
              (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=MdcRoom.ProductionFactoryCode)) as ProductionFactory                                                                                                   
               ,MdcRoom.BarCode,Name,TypeCode,ChsCode,MdcRoom.UnitCode,LicenseTitle,Standards,ProductionFactoryCode  ,SumCheck.SumCount,SumCheck.SumOutCash                                              
                FROM MdcRoom ,(SELECT BarCode, -sum(OutPrice* [Count]) as SumOutCash ,  -sum([Count]) as SumCount FROM Retail where   ConsumptionID like 'P%' and [Count]<>0   and RetailDate>=cdate('{0}') and RetailDate<cdate('{1}')  group by BarCode) as SumCheck where SumCheck.BarCode = MdcRoom.BarCode and IsUnSell=0   order by TypeCode,MdcRoom.BarCode"
                , start.Date.ToString(), end.Date.AddDays(1).ToString())));



            Complete(75);
            ShowReport();
            Complete(100);
        }

    }
}
