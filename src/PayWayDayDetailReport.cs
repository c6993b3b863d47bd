/*
 * Three report classes share one .rpt layout and one Show sequence to total payments by payment
 * way and PayDate over a chosen date range. Each Show loads PayWayDayDetailReport.rpt into a new
 * viewer, connects it, sets the printer, and fills the title, date and Company parameters. It then
 * binds a query over Consumption, ConsumptionPay and BaseInfo and calls ShowReport. The classes
 * differ in title, ReportType and an extra filter on the consumption ID: none, IDs containing X,
 * or IDs containing Z. Each one drops IDs starting with C when
 * SysDispositionFCD.OutStorageSellReport is set.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;

using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;

using CalmeVik.BRIMETEC.DBUtility;
using CalmeVik.BRIMETEC.Facade;
using CalmeVik.BRIMETEC.StatisticalReport.Common;


namespace CalmeVik.BRIMETEC.StatisticalReport
{
	/// <summary>
	/// Totals payments over all consumptions, with no ID filter beyond the optional C exclusion.
	/// </summary>
	public class PayWayDayDetailReport:ReportBase
	{
		/// <summary>
		/// Completed stores handlers here, and Show invokes it directly, so a handler must be
		/// attached before Show is called.
		/// </summary>
		private CompleteHandler Complete;
		private string strTitle;
	    private GroupBox paramGPBControl;

        public override event CompleteHandler Completed
		{
			add{ Complete+=value;}
			remove{Complete-=value;}
		}
		public PayWayDayDetailReport()
		{ 
			strTitle="结算方式统计日报表";
			paramGPBControl=GetParametDate(System.DateTime.Now.AddMonths(-1), System.DateTime.Now);
			// Progress raised on the base class's own Completed event is passed on to the handlers
			// in Complete.
			base.Completed += new CompleteHandler( Completing );
		}
		public override string  Title
		{
			get{ return strTitle;}
		}
        public override GroupBox ParametControl
        {
            get { return paramGPBControl; }
            set { paramGPBControl = value; }
        }
		public override ReportType Type
		{
			get{ return ReportType.处方库存;}
		}

 		
		private void Completing(int present)
		{	
			this.Complete(present);
		}

		public override void Show()
		{
			Complete(0);
			CurReportViewer=new CrystalReportViewer();	
			ReportDocument report=new ReportDocument();
			Complete(10);
			report.Load(GetReportPath()+@"PayWayDayDetailReport.rpt");
			CurReportViewer.ShowGroupTreeButton=false;	
			CurReportViewer.DisplayGroupTree=false;
			Complete(20);
			CurReportViewer.ReportSource=report;
			// The parameter collection is taken after ReportSource is set. ReportTitle,
			// @StartDate, @EndDate and Company must be parameters of the loaded .rpt file.
			ParameterFields paramFields=CurReportViewer.ParameterFieldInfo;
			Complete(30);
			ConnectReports(report);
            // When the configured name is anything but the compared literal, output goes to that
            // printer, and the paper size is the configured raw kind cast to PaperSize.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")//设置打印机         
			{	           
                report.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                report.PrintOptions.PaperSize = (PaperSize)SysDispositionFCD.A4_RawKind;
			}

			Complete(40);
			ParameterDiscreteValue titleValue=new ParameterDiscreteValue();
			titleValue.Value=Title;
			ParameterDiscreteValue startValue=new ParameterDiscreteValue();
			// The group box must contain DateTimePicker controls named dtpStart and dtpEnd. The
			// parameters show only their date part.
			DateTime start= ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
			startValue.Value=start.Date.ToString("yyyy年MM月dd日");
			ParameterDiscreteValue endValue=new ParameterDiscreteValue();
			DateTime end= ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
			endValue.Value=end.Date.ToString("yyyy年MM月dd日");

			Complete(50);
			paramFields["ReportTitle"].CurrentValues.Add(titleValue);
			paramFields["@StartDate"].CurrentValues.Add(startValue);
			paramFields["@EndDate"].CurrentValues.Add(endValue);
			Complete(60);
			ParameterDiscreteValue companyValue=new ParameterDiscreteValue();
			// CompanyName comes from ReportBase and fills the Company parameter that the shared
			// layout expects.
			companyValue.Value=CompanyName;
			paramFields["Company"].CurrentValues.Add(companyValue);
		
			// This text is spliced into the WHERE clause at {2}. It stays empty unless
			// OutStorageSellReport is set, and in that case consumptions whose ID starts with C
			// are left out.
			string outstorage="";
			if(SysDispositionFCD.OutStorageSellReport)
			{
				outstorage=" and ID not like 'C%'";
			}
			// Times are cut with .Date, and the range ends before the midnight after the end day,
			// so the end day is whole.
			report.SetDataSource(SQLHelper.ExecuteDataTable(String.Format(
				@"SELECT   BaseInfo.Name, sum(ConsumptionPay.Pay)  as  PaySum, Consumption.PayDate
                                              FROM ((Consumption RIGHT OUTER JOIN    ConsumptionPay ON    Consumption.ID = ConsumptionPay.ConsumptionID) LEFT OUTER JOIN
                                              BaseInfo ON ConsumptionPay.PayWay = BaseInfo.Code)
                                        where( PayDate>=cdate('{0}') and PayDate<cdate('{1}') {2} and BaseInfo.NodeType = 'JS'  )  group by Name, PayDate",start.Date,end.Date.AddDays(1),outstorage)));
			
		
		
			Complete(75);
			ShowReport();
			Complete(100);
		}
	}


    /// <summary>
    /// Same sequence and layout as PayWayDayDetailReport, restricted to consumptions whose ID
    /// contains X.
    /// </summary>
    public class PayWayDayMdcDetailReport : ReportBase
	{
		private CompleteHandler Complete;
		private string strTitle;
        private GroupBox paramGPBControl;


        public override event CompleteHandler Completed
		{
			add{ Complete+=value;}
			remove{Complete-=value;}
		}
		public PayWayDayMdcDetailReport()
		{ 
			strTitle="药品结算方式统计日报表";
			paramGPBControl=GetParametDate(System.DateTime.Now.AddMonths(-1), System.DateTime.Now);
			base.Completed += new CompleteHandler( Completing );
		}
		public override string  Title
		{
			get{ return strTitle;}
		}
        public override GroupBox ParametControl
        {
            get { return paramGPBControl; }
            set { paramGPBControl = value; }
        }
		public override ReportType Type
		{
			get{ return ReportType.西药库存;}
		}

 		
		private void Completing(int present)
		{	
			this.Complete(present);
		}

		public override void Show()
		{
			Complete(0);
			CurReportViewer=new CrystalReportViewer();	
			ReportDocument report=new ReportDocument();
			Complete(10);
			// Loads the same layout file as the other two classes, so any parameter added to that
			// file must be filled in all three Show methods.
			report.Load(GetReportPath()+@"PayWayDayDetailReport.rpt");
			CurReportViewer.ShowGroupTreeButton=false;	
			CurReportViewer.DisplayGroupTree=false;
			Complete(20);
			CurReportViewer.ReportSource=report;
			ParameterFields paramFields=CurReportViewer.ParameterFieldInfo;
			Complete(30);
			ConnectReports(report);
			//设置打印机
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
			{	           
                report.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                report.PrintOptions.PaperSize = (PaperSize)SysDispositionFCD.A4_RawKind;
			}

			Complete(40);
			ParameterDiscreteValue titleValue=new ParameterDiscreteValue();
			titleValue.Value=Title;
			ParameterDiscreteValue startValue=new ParameterDiscreteValue();
			DateTime start= ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
			startValue.Value=start.Date.ToString("yyyy年MM月dd日");
			ParameterDiscreteValue endValue=new ParameterDiscreteValue();
			DateTime end= ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
			endValue.Value=end.Date.ToString("yyyy年MM月dd日");

			Complete(50);
			paramFields["ReportTitle"].CurrentValues.Add(titleValue);
			paramFields["@StartDate"].CurrentValues.Add(startValue);
			paramFields["@EndDate"].CurrentValues.Add(endValue);
			Complete(60);
			ParameterDiscreteValue companyValue=new ParameterDiscreteValue();
			companyValue.Value=CompanyName;
			// Company is filled after the title and date parameters, but still before the data
			// source is bound.
			paramFields["Company"].CurrentValues.Add(companyValue);
			string outstorage="";
			if(SysDispositionFCD.OutStorageSellReport)
			{
				// The ID is qualified with the Consumption table here. PayWayDayDetailReport
				// splices the same test without qualification.
				outstorage=" and Consumption.ID not like 'C%'";
			}

			// The WHERE tests PayDate and BaseInfo.NodeType, so pay rows with no matching
			// consumption or BaseInfo row drop out despite the outer joins. Each distinct PayDate
			// value per payment way name gives one summed row. The LIKE '%X%' keeps IDs with X
			// anywhere in them.
			report.SetDataSource(SQLHelper.ExecuteDataTable(String.Format(
				@"SELECT   BaseInfo.Name, sum(ConsumptionPay.Pay) as PaySum,   Consumption.PayDate
                                              FROM ((Consumption RIGHT OUTER JOIN    ConsumptionPay ON    Consumption.ID = ConsumptionPay.ConsumptionID) LEFT OUTER JOIN
                                              BaseInfo ON ConsumptionPay.PayWay = BaseInfo.Code)
                                         where (PayDate>=cdate('{0}') and PayDate<cdate('{1}') {2} and BaseInfo.NodeType = 'JS' and Consumption.ID like '%X%')   group by Name, PayDate",start.Date,end.Date.AddDays(1),outstorage)));
				
			Complete(75);
			ShowReport();
			Complete(100);
		}
	}

    /// <summary>
    /// Same sequence and layout as the other two classes, restricted to consumptions whose ID
    /// contains Z.
    /// </summary>
    public class PayWayDayMdcChsDetailReport : ReportBase
	{
		private CompleteHandler Complete;
		private string strTitle;
        private GroupBox paramGPBControl;


        public override event CompleteHandler Completed
		{
			add{ Complete+=value;}
			remove{Complete-=value;}
		}
		public PayWayDayMdcChsDetailReport()
		{ 
			strTitle="中药结算方式统计日报表";
			paramGPBControl=GetParametDate(System.DateTime.Now.AddMonths(-1), System.DateTime.Now);
			base.Completed += new CompleteHandler( Completing );
		}
		public override string  Title
		{
			get{ return strTitle;}
		}
        public override GroupBox ParametControl
        {
            get { return paramGPBControl; }
            set { paramGPBControl = value; }
        }
		public override ReportType Type
		{
			get{ return ReportType.中药库存;}
		}

 		
		private void Completing(int present)
		{	
			this.Complete(present);
		}
		public override void Show()
		{
			Complete(0);
			CurReportViewer=new CrystalReportViewer();	
			ReportDocument report=new ReportDocument();
			Complete(10);
			// Shares PayWayDayDetailReport.rpt, so the title passed in ReportTitle is what sets
			// this output apart from the other two.
			report.Load(GetReportPath()+@"PayWayDayDetailReport.rpt");
			CurReportViewer.ShowGroupTreeButton=false;	
			CurReportViewer.DisplayGroupTree=false;
			Complete(20);
			CurReportViewer.ReportSource=report;
			ParameterFields paramFields=CurReportViewer.ParameterFieldInfo;
			Complete(30);
			ConnectReports(report);
			//设置打印机
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
			{	
                report.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                report.PrintOptions.PaperSize = (PaperSize)SysDispositionFCD.A4_RawKind;
			}

			Complete(40);
			ParameterDiscreteValue titleValue=new ParameterDiscreteValue();
			titleValue.Value=Title;
			ParameterDiscreteValue startValue=new ParameterDiscreteValue();
			DateTime start= ((DateTimePicker)paramGPBControl.Controls["dtpStart"]).Value;
			startValue.Value=start.Date.ToString("yyyy年MM月dd日");
			ParameterDiscreteValue endValue=new ParameterDiscreteValue();
			DateTime end= ((DateTimePicker)paramGPBControl.Controls["dtpEnd"]).Value;
			endValue.Value=end.Date.ToString("yyyy年MM月dd日");
			Complete(50);
			paramFields["ReportTitle"].CurrentValues.Add(titleValue);
			paramFields["@StartDate"].CurrentValues.Add(startValue);
			paramFields["@EndDate"].CurrentValues.Add(endValue);
			Complete(60);
			ParameterDiscreteValue companyValue=new ParameterDiscreteValue();
			companyValue.Value=CompanyName;
			paramFields["Company"].CurrentValues.Add(companyValue);
			string outstorage="";
			// When OutStorageSellReport is set, IDs starting with C are removed on top of the Z
			// filter. For example, an ID that starts with C and contains Z is dropped.
			if(SysDispositionFCD.OutStorageSellReport)
			{
				outstorage=" and Consumption.ID not like 'C%'";
			}
			// Rows are summed per BaseInfo name and PayDate for ConsumptionPay rows whose
			// consumption ID contains Z. The end bound is the midnight after the end day,
			// exclusive, so the whole end day is counted.
			report.SetDataSource(SQLHelper.ExecuteDataTable(String.Format(
				@"SELECT   BaseInfo.Name,sum( ConsumptionPay.Pay) as  PaySum,  Consumption.PayDate
                                              FROM ((Consumption RIGHT OUTER JOIN    ConsumptionPay ON    Consumption.ID = ConsumptionPay.ConsumptionID) LEFT OUTER JOIN
                                              BaseInfo ON ConsumptionPay.PayWay = BaseInfo.Code)
                                          where (PayDate>=cdate('{0}') and PayDate<cdate('{1}') {2} and BaseInfo.NodeType = 'JS'  and ID like '%Z%')  group by Name, PayDate",start.Date,end.Date.AddDays(1),outstorage)));
				
			Complete(75);
			ShowReport();
			Complete(100);
		}
	}
}
