/*
 * Produces a Crystal Reports sales listing from RetailChs rows whose RetailDate lies in a range
 * the user picks. Construction prepares the date-range group box and forwards base-class progress
 * through Completed. Show loads the A4 layout, connects it and applies the printer override. It
 * then passes the title and formatted dates as parameters, binds the query result as the data
 * source and calls ShowReport.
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
    public class MdcRetailChsReport:ReportBase 
    {
        #region 完成进度事件
        public override event CompleteHandler Completed;

        #endregion.

        #region 报表标题.
        private String strTitle;
        #endregion

        #region 报表参数控件.
        private GroupBox paramGPBControl;
        #endregion
        #region 构造.
        public MdcRetailChsReport()
        {
            strTitle = "中药销售记录";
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
                return ReportType.中药报表;
            }
        }
        #endregion

        private void Completing(int present)
        {
            Completed(present);
        }

        public override void Show()
        {
            // Progress starts at 10 here rather than 0 and includes a 55 step. The values are
            // fixed milestones, not measured work, and each goes straight to Completed, which must
            // have a handler.
            Completed(10);
            CurReportViewer = new CrystalReportViewer();
            ReportDocument crpt = new ReportDocument();
            Completed(20);
            //设置报表路径，在调用的客户端作相关配置
            crpt.Load(GetReportPath(Report_PaperSize.A4) + "MdcRetailChsReport.rpt");
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = crpt;
            Completed(30);
            this.ConnectReports(crpt);
            CrystalDecisions.Shared.ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
            // Here the printer override comes after ConnectReports and after reading the
            // parameters, unlike the maintenance reports, but it sets the same two print options.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                crpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                crpt.PrintOptions.PaperSize = (PaperSize)SysDispositionFCD.A4_RawKind;
            }

        
            Completed(40);

            //参数1（报表标题）
            ParameterDiscreteValue titleValue = new ParameterDiscreteValue();
            titleValue.Value = this.Title;

            //参数2（开始时间）
            ParameterDiscreteValue startValue = new ParameterDiscreteValue();
            Completed(50);
            // Throws NullReferenceException if the group box no longer holds a DateTimePicker
            // named dtpStart, since the as-cast then yields null.
            DateTime StartDate = (this.paramGPBControl.Controls["dtpStart"] as DateTimePicker).Value;
            startValue.Value =StartDate.Date.ToString("yyyy年MM月dd日");

            //参数3（结束时间）
            ParameterDiscreteValue endValue = new ParameterDiscreteValue();
            DateTime EndDate = (this.paramGPBControl.Controls["dtpEnd"] as DateTimePicker).Value;
            endValue.Value = EndDate.Date.ToString("yyyy年MM月dd日"); 

            paramFields["ReportTitle"].CurrentValues.Add(titleValue);       
            paramFields["@StartDate"].CurrentValues.Add(startValue);
            paramFields["@EndDate"].CurrentValues.Add(endValue);

            Completed(55);
            // Pairs each RetailChs row with InChsStorageHistory rows that have the same ChsMdcID
            // and InStorageDate, so a sale with no matching history row is left out, and distinct
            // collapses identical rows. Only ConsumptionID values matching 'Z%' count. Worker
            // comes from Consumption by ID, and codes are named through BaseInfo rows of MdsType
            // Z. RetailDate must lie at or after StartDate's midnight and before the midnight
            // after EndDate, so a one-day range covers that whole day. No ORDER BY is given, so
            // the query does not fix the row order.
            crpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(@"select distinct RetailChs.*,
                                                  (select Name from BaseInfo Where (MdsType='Z' and NodeType='FL' and Code=TypeCode)) as Type,
                                                  (select Name from BaseInfo Where (MdsType='Z' and NodeType='DW' and Code=RetailChs.UnitCode)) as Unit,
                                                  (select Name from BaseInfo Where (MdsType='Z' and NodeType='CD' and Code=ProductionAreaCode)) as ProductionArea,  
                                                  (select Name from BaseInfo Where (MdsType='Z' and NodeType='GY' and Code=SupplyFactoryCode)) as SupplyFactory , 
                                                   (select Worker from Consumption  where (ID=RetailChs.ConsumptionID)) as Worker,  
                                                    Name,Standards 
                                     from RetailChs ,InChsStorageHistory where ConsumptionID like 'Z%' and RetailChs.ChsMdcID=InChsStorageHistory.ChsMdcID and  RetailChs.InStorageDate=InChsStorageHistory.InStorageDate   and RetailDate >=cdate('{0}') and RetailDate<cdate('{1}')",StartDate.Date,EndDate.Date.AddDays(1))));
            Completed(70);
            this.ShowReport();
            Completed(100);
        }
    }
}
