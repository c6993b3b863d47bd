using System.Data;
using System.Data.OleDb;

using CalmeVik.BRIMETEC.DBUtility;

namespace CalmeVik.BRIMETEC.Facade
{
    /// <summary>
    /// 库存管理
    /// </summary>
    public class StorageManageFCD
    {
        /// <summary>
        /// 西药滞销明细: the Western medicines in stock with no sale on or after startDate
        /// (yyyy-MM-dd); stocktaking rows (IDs that start with P) are no sale.
        /// </summary>
        public DataTable GetXUnSelledDetail(string startDate)
        {
            return SQLHelper.ExecuteDataTable(@"SELECT (select Name from BaseInfo Where (MdsType='X' and NodeType='FL' and Code=MdcRoom.TypeCode)) as Type,
                (select Name from BaseInfo Where (MdsType='X' and NodeType='DW' and Code=MdcRoom.UnitCode)) as Unit,
                (select Name from BaseInfo Where (MdsType='X' and NodeType='SC' and Code=MdcRoom.ProductionFactoryCode)) as ProductionFactory,
                MdcRoom.BarCode, MdcRoom.Name, MdcRoom.LicenseTitle, MdcRoom.Standards,
                (select sum([Count]) from MdcBatch where MdcBatch.BarCode=MdcRoom.BarCode) as [Count]
                FROM MdcRoom
                where MdcRoom.BarCode in (select BarCode from MdcBatch where [Count]>0)
                and MdcRoom.BarCode not in (select BarCode from Retail where ConsumptionID not like 'P%' and RetailDate>=cdate(?))
                order by MdcRoom.TypeCode, MdcRoom.BarCode", new OleDbParameter("@StartDate", startDate));
        }
    }
}
