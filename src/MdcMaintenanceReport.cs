/*
 * Produces a Crystal Reports maintenance log from MdcMaintenance records whose MaintenanceDate
 * lies in a range the user picks, joined to MdcRoom by BarCode. Construction creates the
 * date-range group box and forwards base-class progress through Completed. Show then loads the A4
 * layout, sets print options and the title and date parameters, binds a DataTable from one SQL
 * query, and calls ShowReport. The same pickers supply both the displayed dates and the query
 * bounds, so the two always agree.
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
    public class MdcMaintenanceReport:ReportBase 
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
        public MdcMaintenanceReport()
        {
            strTitle = "药品养护记录表";
            this.paramGPBControl=this.GetParametDate(DateTime.Now.AddMonths(-1), DateTime.Now);
             // Without this subscription, progress raised by ReportBase itself would never reach
             // subscribers of this class's Completed event.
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
                // A replacement box must also contain DateTimePickers named dtpStart and dtpEnd;
                // otherwise the as-casts in Show yield null and reading Value throws.
                paramGPBControl = value;
            }
        }

        public override ReportType Type
        {
            get 
            {
                return ReportType.药品报表;
            }
        }
        #endregion

        private void Completing(int present)
        {
            // Passes the base class's percentage on unchanged.
            Completed(present);
        }

        public override void Show()
        {
            Completed(0);
            CurReportViewer = new CrystalReportViewer();
            ReportDocument crpt = new ReportDocument();
            Completed(10);
            //设置报表路径，在调用的客户端作相关配置
            crpt.Load(GetReportPath(Report_PaperSize.A4) + "MdcMaintenanceReport.rpt");
            if (SysDispositionFCD.ReportPrinter != "默认打印机")
            {
                crpt.PrintOptions.PrinterName = SysDispositionFCD.ReportPrinter;
                crpt.PrintOptions.PaperSize = (PaperSize)SysDispositionFCD.A4_RawKind;
            }

            CurReportViewer.ShowGroupTreeButton = false;
            CurReportViewer.DisplayGroupTree = false;
            CurReportViewer.ReportSource = crpt;
            Completed(20);
            // This is read from the viewer after ReportSource is assigned, so the collection holds
            // the parameter fields defined in the loaded .rpt.
            CrystalDecisions.Shared.ParameterFields paramFields = CurReportViewer.ParameterFieldInfo;
                     
            this.ConnectReports(crpt);
            Completed(30);

        
            //参数1（报表标题）
            ParameterDiscreteValue titleValue = new ParameterDiscreteValue();
            titleValue.Value = this.Title;

            //参数2（开始时间）
            ParameterDiscreteValue startValue = new ParameterDiscreteValue();
            DateTime StartDate = (this.paramGPBControl.Controls["dtpStart"] as DateTimePicker).Value;
            // The date part is written as a four-digit year, a two-digit month and a two-digit
            // day, each followed by its Chinese unit character.
            startValue.Value =StartDate.Date.ToString("yyyy年MM月dd日");

            //参数3（结束时间）
            ParameterDiscreteValue endValue = new ParameterDiscreteValue();
            Completed(40);
            DateTime EndDate = (this.paramGPBControl.Controls["dtpEnd"] as DateTimePicker).Value;
            endValue.Value = EndDate.Date.ToString("yyyy年MM月dd日"); 

            // Each name must match a parameter field defined in MdcMaintenanceReport.rpt.
            paramFields["ReportTitle"].CurrentValues.Add(titleValue);
            paramFields["@StartDate"].CurrentValues.Add(startValue);
            paramFields["@EndDate"].CurrentValues.Add(endValue);

            Completed(50);  
          
            // Yields one row per maintenance record in the range, sorted by TypeCode. The supplier
            // code, InStorageDate, EffectiveDate and BatchNumber come from the MdcBatch row with
            // the latest InStorageDate for that BarCode. An EffectiveDate formatted as 1753-01-01
            // becomes an empty string, and any other date is turned into text by cstr. Count
            // totals all batches of the BarCode, with iif turning a null sum into 0. Names are
            // looked up in BaseInfo with MdsType X and NodeType FL, DW, SC, GY or JX. The end
            // bound is EndDate.Date plus one day, compared with <.
            crpt.SetDataSource(SQLHelper.ExecuteDataTable(string.Format(@"SELECT(select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=MdcRoom.TypeCode)) as Type,
                                                       (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=MdcRoom.UnitCode)) as Unit,
                                                       (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=MdcRoom.ProductionFactoryCode)) as ProductionFactory                                                    
                                                      ,(select top 1 SupplyFactoryCode from MdcBatch where MdcBatch.BarCode=MdcRoom.BarCode order by InStorageDate desc)  as SupplyFactoryCode
                                                        ,(select top 1 InStorageDate from MdcBatch where MdcBatch.BarCode=MdcRoom.BarCode order by InStorageDate desc)  as InStorageDate
                                                       ,(select top 1 iif(format(EffectiveDate,'YYYY-MM-DD')='1753-01-01','' ,cstr(EffectiveDate)) as EffectiveDate   from MdcBatch where MdcBatch.BarCode=MdcRoom.BarCode order by InStorageDate desc)  as EffectiveDate
                                                       ,(select Name from BaseInfo Where (MdsType='X' and NodeType='GY' and Code=(select top 1 SupplyFactoryCode from MdcBatch where MdcBatch.BarCode=MdcRoom.BarCode order by InStorageDate desc))) as SupplyFactory
                                                      ,(select iif( IsNull(sum(Count)), 0, sum(Count) )  from MdcBatch where MdcBatch.BarCode=MdcRoom.BarCode)  as [Count] ,MdcRoom.BarCode,Name,TypeCode,ChsCode,MdcRoom.UnitCode,LicenseTitle,Standards,ProductionFactoryCode                                                  
                                                        ,(SELECT Name  FROM BaseInfo  WHERE (MdsType = 'X' AND NodeType = 'JX' AND   Code = MdcRoom.DrugFormCode)) AS DrugForm                                                      
                                                        ,(select top 1 BatchNumber from MdcBatch where MdcBatch.BarCode=MdcRoom.BarCode order by InStorageDate desc) as BatchNumber                                                       
                                                        ,InStorageDate,MaintenancePerson,MaintenanceCount,MaintenanceDate,MaintenanceInfo,[Memo],BatchNumber
                                                    FROM MdcMaintenance LEFT OUTER JOIN
                                               MdcRoom ON  MdcMaintenance.BarCode =  MdcRoom.BarCode where IsUnSell=0 and MdcMaintenance.BarCode not like '%*'  and   MaintenanceDate>=cdate('{0}') and MaintenanceDate<cdate('{1}')  order by TypeCode",StartDate.Date,EndDate.Date.AddDays(1))));
          
            
        
            Completed(70);
            this.ShowReport();
            Completed(100);
        }
    }
}
