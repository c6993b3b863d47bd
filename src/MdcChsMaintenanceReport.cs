/*
 * Produces a Crystal Reports maintenance log from MdcChsMaintenance records whose MaintenanceDate
 * falls in a range the user picks. The constructor builds the date-range group box and links the
 * base class's progress event to this class's Completed event. Show loads the A4 layout and may
 * redirect printing. It then passes the title and formatted dates as report parameters, fills the
 * report from one SQL query bounded by the same pickers, and hands it to ShowReport. Progress
 * percentages from 0 to 100 are raised along the way.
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
    public class MdcChsMaintenanceReport:ReportBase 
    {
        #region 完成进度事件
        /// <summary>
        /// Show invokes this without a null check, so a handler must be attached before Show is
        /// called; otherwise the first call throws NullReferenceException.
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
        public MdcChsMaintenanceReport()
        {
            strTitle = "中药养护记录表";
            // The default range runs from one month before construction time to construction time.
            // Show later finds the pickers inside this box by the names dtpStart and dtpEnd.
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
                // Shares this category with MdcRetailChsReport.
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
            Completed(0);
            CurReportViewer = new CrystalReportViewer();
            ReportDocument crpt = new ReportDocument();
            Completed(10);
            //设置报表路径，在调用的客户端作相关配置
            crpt.Load(GetReportPath(Report_PaperSize.A4) + "MdcChsMaintenanceReport.rpt");
            // Any configured printer name other than this literal replaces the printer saved in
            // the .rpt, and the paper size is then set by casting a raw kind number to the Crystal
            // PaperSize enum. When the setting equals the literal, the layout's own print options
            // stay.
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                crpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                crpt.PrintOptions.PaperSize = (PaperSize)SysDispositionFCD.A4_RawKind;
            }
            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = crpt;
            Completed(20);
            CrystalDecisions.Shared.ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
                     
            this.ConnectReports(crpt);
            Completed(30);

        
            //参数1（报表标题）
            ParameterDiscreteValue titleValue = new ParameterDiscreteValue();
            titleValue.Value = this.Title;

            //参数2（开始时间）
            ParameterDiscreteValue startValue = new ParameterDiscreteValue();
            DateTime StartDate = (this.paramGPBControl.Controls["dtpStart"] as DateTimePicker).Value;
            // This text is only displayed by the report; the query below uses the DateTime values
            // themselves, not this formatted string.
            startValue.Value =StartDate.Date.ToString("yyyy年MM月dd日");

            //参数3（结束时间）
            ParameterDiscreteValue endValue = new ParameterDiscreteValue();
            Completed(40);
            DateTime EndDate = (this.paramGPBControl.Controls["dtpEnd"] as DateTimePicker).Value;
            endValue.Value = EndDate.Date.ToString("yyyy年MM月dd日"); 

            paramFields["ReportTitle"].CurrentValues.Add(titleValue);
            paramFields["@StartDate"].CurrentValues.Add(startValue);
            paramFields["@EndDate"].CurrentValues.Add(endValue);

            Completed(50);  
          
            // Yields one row per maintenance record in the range, sorted by TypeCode. InPrice,
            // OutPrice, SupplyFactoryCode and PriceCode each come from the MdcChsBatch row with
            // the latest InStorageDate for the same ID. Count sums every batch of that ID, and iif
            // turns a null sum into 0 when there are none. The upper bound is the day after
            // EndDate, exclusive: with both pickers on the same day, every record from that
            // midnight up to the next one is kept. Dates reach cdate as DateTime's current-culture
            // text, so the database must parse that form.
            crpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(@"SELECT(select Name from BaseInfo Where (MdsType='Z' and NodeType='FL' and Code=MdcChsRoom.TypeCode)) as Type,
                                                       (select Name from BaseInfo Where (MdsType='Z' and NodeType='DW' and Code=MdcChsRoom.UnitCode)) as Unit,
                                                       (select Name from BaseInfo Where (MdsType='Z' and NodeType='CD' and Code=MdcChsRoom.ProductionAreaCode)) as ProductionArea
                                                      ,(select top 1 InPrice from MdcChsBatch where MdcChsBatch.ID=MdcChsRoom.ID order by InStorageDate desc)  as InPrice
                                                      ,(select top 1 OutPrice from MdcChsBatch where MdcChsBatch.ID=MdcChsRoom.ID order by InStorageDate desc)  as OutPrice
                                                      ,(select top 1 SupplyFactoryCode from MdcChsBatch where MdcChsBatch.ID=MdcChsRoom.ID order by InStorageDate desc)  as SupplyFactoryCode        
                                                      ,(select top 1 PriceCode from MdcChsBatch where MdcChsBatch.ID=MdcChsRoom.ID order by InStorageDate desc)  as PriceCode                                                                                                          
                                                      ,(select Name from BaseInfo Where (MdsType='Z' and NodeType='GY' and Code=(select top 1 SupplyFactoryCode from MdcChsBatch where MdcChsBatch.ID=MdcChsRoom.ID order by InStorageDate desc))) as SupplyFactory
                                                      ,(select iif( IsNull(sum(Count)), 0, sum(Count) )  from MdcChsBatch where MdcChsBatch.ID=MdcChsRoom.ID)  as [Count]
                                                     ,MdcChsRoom.ID,Name,TypeCode,ChsCode,UnitCode,Standards,ProductionAreaCode,MinStorage,MaxStorage
                                                      ,InStorageDate,MaintenancePerson,MaintenanceCount,MaintenanceDate,MaintenanceInfo,[Memo]
                                                    FROM MdcChsMaintenance LEFT OUTER JOIN
                                               MdcChsRoom ON  MdcChsMaintenance.ChsMdcID =  MdcChsRoom.ID where IsUnSell=0 and MdcChsMaintenance.ChsMdcID not like '%*'  and   MaintenanceDate>=cdate('{0}') and MaintenanceDate<cdate('{1}')  order by TypeCode",StartDate.Date,EndDate.Date.AddDays(1))));
          
            
        
            Completed(70);
            // Runs last, once the parameters and data are in place.
            this.ShowReport();
            Completed(100);
        }
    }
}
