using System;
using System.Data;
using System.Linq;
using Xunit;

namespace CalmeVik.BRIMETEC.StatisticalReport.Tests
{
    /// <summary>
    /// The Chinese medicine reports, on the herbs Z001 (根茎类) and Z002 (花叶类), bought, sold,
    /// counted and cared for during 2024-03-31, the last day of the range.
    /// </summary>
    public class ChineseMedicineReportTests : ReportTest
    {
        private const string Purchases = @"insert into InChsStorageHistory values
            ('Z001','黄芪','01','01','统货','01','01',500,'2024-03-31 09:00:00','2024-03-31 09:00:00','王五'),
            ('Z001*','黄芪','01','01','统货','01','01',50,'2024-03-31 09:00:00','2024-03-31 09:20:00','王五'),
            ('Z002','金银花','02','01','统货','01','01',300,'2024-04-02 00:00:00','2024-04-02 00:00:00','王五');";

        private const string Sales = @"insert into Consumption values ('Z240305002','2024-03-31 10:30:00',210,510,'李四');
            insert into RetailChs values ('Z240305002','Z001','2024-03-31 09:00:00','01','01',100,2,5,100,'2024-03-31 10:30:00'),
            ('Z240305002','Z002','2024-04-02 00:00:00','01','02',10,1,2,50,'2024-03-31 10:30:00'),
            ('P240306001','Z001','2024-03-31 09:00:00','01','01',-2,2,5,100,'2024-03-31 18:00:00');";

        [Fact]
        public void CheckMdcChsStorageReport_NegatesStocktakingRows()
        {
            Execute(Sales);
            CheckMdcChsStorageReport report = new CheckMdcChsStorageReport();
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "根茎类", "克", "甘肃", "Z001", 2.0, 10.0 }, Values(row, "Type", "Unit", "ProductionArea", "ID", "SumCount", "SumOutCash"));
            Assert.Equal("中药盘点盈亏报表", Param(report, "ReportTitle"));
        }

        [Fact]
        public void InMdcChsReport_ListsPurchasesButNotSplitPackages()
        {
            Execute(Purchases);
            DataRow row = Show(new InMdcChsReport()).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "根茎类", "克", "甘肃", "药材公司", "Z001", 500.0 }, Values(row, "Type", "Unit", "ProductionArea", "SupplyFactory", "ChsMdcID", "Count"));
        }

        [Fact]
        public void ScrapsMdcChsReport_ListsSplitPackagesByInDate()
        {
            Execute(Purchases);
            DataRow row = Show(new ScrapsMdcChsReport()).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "Z001*", 50.0, new DateTime(2024, 3, 31, 9, 20, 0) }, Values(row, "ChsMdcID", "Count", "InDate"));
        }

        [Fact]
        public void MdcChsMaintenanceReport_TakesTheLatestBatch()
        {
            Execute(@"insert into MdcChsBatch values ('Z001','01','01',200,3,5,'2023-12-01 00:00:00'), ('Z001','01','02',300,4,6,'2024-03-31 09:00:00');
                insert into MdcChsMaintenance values ('Z001','2024-03-31 09:00:00','2024-03-31 14:00:00','王五',500,'正常',''),
                ('Z001*','2024-03-31 09:00:00','2024-03-31 14:00:00','王五',50,'正常','');");
            DataRow row = Show(new MdcChsMaintenanceReport()).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "根茎类", 4.0, 6.0, "02", "药材公司", 500.0, "Z001" },
                Values(row, "Type", "InPrice", "OutPrice", "PriceCode", "SupplyFactory", "Count", "ID"));
        }

        [Fact]
        public void MdcRetailChsReport_ListsChineseSalesWithTheirPurchase()
        {
            Execute(Purchases + Sales);
            DataTable rows = Show(new MdcRetailChsReport());
            Assert.Equal(new[] { "Z001 根茎类 克 甘肃 药材公司 李四 黄芪", "Z002 花叶类 克 甘肃 药材公司 李四 金银花" },
                rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", Values(r, "ChsMdcID", "Type", "Unit", "ProductionArea", "SupplyFactory", "Worker", "Name"))).OrderBy(r => r).ToArray());
        }

        [Fact]
        public void MdcChsSellTypeReport_SumsEachHerb()
        {
            Execute(Sales);
            DataTable rows = Show(new MdcChsSellTypeReport());
            Assert.Equal(new[] { "Z001 根茎类 100 200 500 300 60", "Z002 花叶类 10 10 10 0 0" },
                rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", Values(r, "ID", "Type", "SumCount", "Cost", "RealPay", "InCome", "InComePer"))).ToArray());
        }

        [Fact]
        public void MdcChsTypeReport_SumsEachCategory()
        {
            Execute(Sales + "insert into RetailChs values ('Z240305002','Z001','2023-12-01 00:00:00','01','01',100,2,5,100,'2024-03-31 10:30:00');");
            DataTable rows = Show(new MdcChsTypeReport());
            Assert.Equal(new[] { "根茎类 400 1000 600 01 60", "花叶类 10 10 0 02 0" },
                rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).OrderBy(r => r).ToArray());
        }

        [Fact]
        public void MdcChsPriceTypeReport_KeepsTheChosenPriceType()
        {
            Execute(Sales);
            MdcChsPriceTypeReport report = new MdcChsPriceTypeReport();
            Select(report, "会员价");
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "Z002", 10.0, 10.0, 10.0, 0.0 }, Values(row, "ID", "SumCount", "Cost", "RealPay", "InComePer"));
            Assert.Equal("会员价", Param(report, "PriceType"));
        }

        [Fact]
        public void OutMdcChsStorageTypeReport_ListsIssuesFromTheChosenStore()
        {
            Execute(Purchases + @"insert into Consumption values ('CZ0524030501','2024-03-31 10:30:00',20,50,'李四'),
                ('CZ0324030601','2024-03-31 18:00:00',2,5,'李四');
                insert into OutContactShop values ('CZ0524030501','01');
                insert into RetailChs values ('CZ0524030501','Z001','2024-03-31 09:00:00','01','01',10,2,5,100,'2024-03-31 10:30:00'),
                ('CZ0324030601','Z001','2024-03-31 09:00:00','01','01',1,2,5,100,'2024-03-31 18:00:00');");
            OutMdcChsStorageTypeReport report = new OutMdcChsStorageTypeReport();
            Select(report, "五号库");
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "五号库", "饮片厂", "根茎类", "CZ0524030501", "黄芪", 50.0, 20.0 },
                Values(row, "OutStorageName", "ContactShopName", "Type", "ID", "Name", "RealPay", "Cost"));
            Assert.Equal("五号库", Param(report, "OutTypeName"));
        }
    }
}
