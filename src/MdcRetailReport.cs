/*
 * Produces a Crystal Reports sales listing from Retail rows whose RetailDate lies in a range the
 * user picks, with each sale joined to its InStorageHistory entry. Construction prepares the
 * date-range group box and forwards base-class progress through Completed. Show loads the A4
 * layout, connects it and applies any printer override. It then sets the title and date
 * parameters, binds the query result and calls ShowReport.
 */
using System;

using System.Windows.Forms;

using CrystalDecisions.Shared;
using CrystalDecisions.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CalmeVik.BRIMETEC.StatisticalReport.Common;
using CalmeVik.BRIMETEC.DBUtility;
using CalmeVik.BRIMETEC.Facade;
namespace CalmeVik.BRIMETEC.StatisticalReport
{
    public class MdcRetailReport:ReportBase 
    {
        #region 完成进度事件
        /// <summary>
        /// Show calls this directly with values from 0 through 100, so a handler must be attached
        /// before Show runs.
        /// </summary>
        public override event CompleteHandler Completed;

        #endregion.

        #region 报表标题.
        private String strTitle;
        #endregion

        #region 报表参数控件.
        private GroupBox paramGPBControl;
        #endregion
        #region 构造.
        public MdcRetailReport()
        {
            strTitle = "药品销售记录";
            // Defaults the range to the month ending at construction time. Show reads the pickers
            // named dtpStart and dtpEnd afresh on every call, so dates changed in the UI between
            // calls take effect.
            this.paramGPBControl=this.GetParametDate(DateTime.Now.AddMonths(-1), DateTime.Now);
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
                return paramGPBControl;
            }
            set
            {
                paramGPBControl = value;
            }
        }

        public override ReportType Type
        {
            get 
            {
                // Same category as MdcMaintenanceReport.
                return ReportType.药品报表;
            }
        }
        #endregion

        private void Completing(int present)
        {
            Completed(present);
        }

        public override void Show()
        {
            Completed(0);
            CurReportViewer = new CrystalReportViewer();
            ReportDocument crpt = new ReportDocument();
            Completed(10);
            //设置报表路径，在调用的客户端作相关配置
            crpt.Load(GetReportPath(Report_PaperSize.A4) + "MdcRetailReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = crpt;
            Completed(20);
            CrystalDecisions.Shared.ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
                     
            this.ConnectReports(crpt);

            // Checked after ConnectReports. Any setting other than this literal replaces the
            // .rpt's printer and sets the paper size from a raw kind number cast to PaperSize.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                crpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                crpt.PrintOptions.PaperSize = (PaperSize)SysDispositionFCD.A4_RawKind;
            }

        
            Completed(30);

            //参数1（报表标题）
            ParameterDiscreteValue titleValue = new ParameterDiscreteValue();
            titleValue.Value = this.Title;

            //参数2（开始时间）
            ParameterDiscreteValue startValue = new ParameterDiscreteValue();
            DateTime StartDate = (this.paramGPBControl.Controls["dtpStart"] as DateTimePicker).Value;
            startValue.Value =StartDate.Date.ToString("yyyy年MM月dd日");

            //参数3（结束时间）
            ParameterDiscreteValue endValue = new ParameterDiscreteValue();
            Completed(40);
            DateTime EndDate = (this.paramGPBControl.Controls["dtpEnd"] as DateTimePicker).Value;
            // Only the date part is shown, formatted the same way as the start date.
            endValue.Value = EndDate.Date.ToString("yyyy年MM月dd日"); 

            paramFields["ReportTitle"].CurrentValues.Add(titleValue);
            paramFields["@StartDate"].CurrentValues.Add(startValue);
            paramFields["@EndDate"].CurrentValues.Add(endValue);

            // The query below inner-joins Retail to InStorageHistory on BarCode and InStorageDate,
            // so a sale with no matching history row is left out, and distinct collapses identical
            // rows the join repeats. Standards is taken from a top 1 subquery on the same two
            // keys, Worker from Consumption by ConsumptionID, and no ORDER BY is given. The end
            // bound is EndDate.Date plus one day, used with <, and both dates reach cdate as
            // DateTime's current-culture text.
            Completed(50);  
          
            // Only consumptions whose ID starts with X are included. Lookups use BaseInfo rows of
            // MdsType X, one NodeType for each code. An effective date stored as 1753-01-01 prints
            // blank. Both days are inclusive, whatever the time of day.
            crpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(@"select distinct Retail.*,
                                                  (select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=TypeCode)) as Type,
                                                  (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=Retail.UnitCode)) as Unit,
                                                  (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=ProductionFactoryCode)) as ProductionFactory,  
                                                  (select Name from BaseInfo Where (MdsType='X' and NodeType='GY' and Code=SupplyFactoryCode)) as SupplyFactory ,                                                                                                                                 
                                                  (select Name from BaseInfo Where (MdsType='X' and NodeType='JX' and Code=DrugFormCode)) as DrugForm  , 
                                                   (select Worker from Consumption  where (ID=Retail.ConsumptionID)) as Worker,             
                                                    iif( format(EffectiveDate,'YYYY-MM-DD')='1753-01-01','' ,cstr(EffectiveDate)) as EffectiveDate ,                                                                
                                                    Name,LicenseTitle,BatchNumber,
                                                    (select top 1 Standards  from InStorageHistory where Retail.BarCode=InStorageHistory.BarCode and  Retail.InStorageDate=InStorageHistory.InStorageDate )  as Standards
                                     from Retail ,InStorageHistory where ConsumptionID like 'X%' and Retail.BarCode=InStorageHistory.BarCode and  Retail.InStorageDate=InStorageHistory.InStorageDate and RetailDate>=cdate('{0}') and RetailDate<cdate('{1}') ",StartDate.Date,EndDate.Date.AddDays(1))));
          
            
        
            Completed(70);
            // SetDataSource has already run, so the data is bound before ShowReport is called.
            this.ShowReport();
            Completed(100);
        }
    }
}
