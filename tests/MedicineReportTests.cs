/*
 * Checks the Western medicine reports against a fresh database for each test. Each test inserts
 * purchases, sales, batches or care records, shows one report through the base class's Show over
 * its default range, and compares chosen columns or report parameters with values worked out by
 * hand from those rows. Purchases and Sales are shared insert scripts. Tests join them with extra
 * rows, so one Execute call loads everything before the report is built.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CalmeVik.BRIMETEC.StatisticalReport.Tests
{
    /// <summary>
    /// The Western medicine reports: stock, purchases, care, sales by category and price type, and
    /// issues from storage, on a batch bought, sold, counted and cared for during 2024-03-31, the
    /// last day of the range.
    /// </summary>
    public class MedicineReportTests : ReportTest
    {
        /// <summary>
        /// Three purchases: a whole-package batch of 6901, a split package 6901* of the same batch,
        /// and 6902. The in-storage time of 6902 falls the day after the default range ends, so the
        /// range decides which of these rows the purchase reports see.
        /// </summary>
        private const string Purchases = @"insert into InStorageHistory values
            ('6901','阿莫西林','01','01','H001','0.25g*24','01','01','01','B2401',100,'2023-12-01 00:00:00','1753-01-01 00:00:00','2024-03-31 09:00:00','2024-03-31 09:00:00','王五'),
            ('6901*','阿莫西林','01','01','H001','0.25g*24','01','01','01','B2401',24,'2023-12-01 00:00:00','2025-12-01 00:00:00','2024-03-31 09:00:00','2024-03-31 09:10:00','王五'),
            ('6902','维生素C','02','01','H002','0.1g*100','01','01','01','B2402',50,'2024-01-01 00:00:00','2026-01-01 00:00:00','2024-04-01 00:00:00','2024-04-01 00:00:00','王五');";

        /// <summary>
        /// One sale whose id starts with X has two lines, and a stocktaking line whose id starts
        /// with P takes one unit of 6901 away. The ninth Retail value is 100 for 6901 and 0 for
        /// 6902, and the sums below show it turning the real pay of 6902 to 0.
        /// </summary>
        private const string Sales = @"insert into Consumption values ('X240305001','2024-03-31 10:30:00',65,120,'张三');
            insert into Retail values ('X240305001','6901','2024-03-31 09:00:00','01','01',2,30,60,100,'2024-03-31 10:30:00'),
            ('X240305001','6902','2024-04-01 00:00:00','01','02',1,5,8,0,'2024-03-31 10:30:00'),
            ('P240306001','6901','2024-03-31 09:00:00','01','01',-1,30,60,100,'2024-03-31 18:00:00');";

        [Fact]
        public void CheckMdcStorageReport_NegatesStocktakingRows()
        {
            // The extra P line lies after the range end, so only the in-range P line remains. Its
            // count of -1 is expected as a positive 1 with out cash 60, that is 1 × the price 60.
            // The X sale does not appear at all.
            Execute(Sales + "insert into Retail values ('P240402001','6902','2024-04-01 00:00:00','01','01',-3,5,8,100,'2024-04-02 00:00:00');");
            CheckMdcStorageReport report = new CheckMdcStorageReport();
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "抗生素", "盒", "华北制药", "6901", 1.0, 60.0 }, Values(row, "Type", "Unit", "ProductionFactory", "BarCode", "SumCount", "SumOutCash"));
            Assert.Equal("药品盘点盈亏报表", Param(report, "ReportTitle"));
        }

        [Fact]
        public void EffectingReport_ListsBatchesInStockExpiringWithinTheDays()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // The rows are dated relative to today, because the expected result depends on the
            // number of days from today. The format arguments below are 10, 60 and -100 days.
            Func<int, string> day = d => DateTime.Today.AddDays(d).ToString("yyyy-MM-dd 00:00:00");
            // B1 has stock and expires in 10 days. B2 expires in 60 days, beyond the 30 chosen. B3
            // expires in 10 days but holds a count of 0. So only B1 should be listed.
            Execute(string.Format(@"insert into MdcBatch values ('6901','B1','01',5,'1753-01-01 00:00:00','{0}','{2}'),
                ('6902','B2','01',5,'{2}','{1}','{2}'), ('6901','B3','01',0,'{2}','{0}','{2}');", day(10), day(60), day(-100)));
            EffectingReport report = new EffectingReport();
            ((NumericUpDown)report.ParametControl.Controls["numDay"]).Value = 30;
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            // B1's production date is stored as the earliest date value in the script and is
            // expected back as an empty string. The effective date is expected as a short date
            // string.
            Assert.Equal(new object[] { "6901", "B1", "", DateTime.Today.AddDays(10).ToShortDateString(), "医药公司", "片剂", 5.0 },
                Values(row, "BarCode", "BatchNumber", "ProductionDate", "EffectiveDate", "SupplyFactory", "DrugForm", "Count"));
            // NumericUpDown.Value is a decimal, so the parameter comes back as 30m rather than an
            // int.
            Assert.Equal(30m, Param(report, "@Day"));
        }

        [Fact]
        public void InMdcReport_ListsPurchasesButNotSplitPackages()
        {
            Execute(Purchases);
            // Only 6901 should appear: 6901* is the split package of the same batch, and 6902 was
            // put in storage after the range ends.
            DataRow row = Show(new InMdcReport()).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "抗生素", "盒", "华北制药", "医药公司", "片剂", "", "6901", 100.0 },
                Values(row, "Type", "Unit", "ProductionFactory", "SupplyFactory", "DrugForm", "EffectiveDate", "BarCode", "Count"));
        }

        [Fact]
        public void ScrapsMdcReport_ListsSplitPackagesByInDate()
        {
            Execute(Purchases);
            DataRow row = Show(new ScrapsMdcReport()).Rows.Cast<DataRow>().Single();
            // Only the split package is listed. Its InDate is expected to be its later time,
            // 09:10, not the 09:00 time it shares with the whole package.
            Assert.Equal(new object[] { "6901*", 24.0, new DateTime(2025, 12, 1).ToShortDateString(), new DateTime(2024, 3, 31, 9, 10, 0) },
                Values(row, "BarCode", "Count", "EffectiveDate", "InDate"));
        }

        [Fact]
        public void MdcMaintenanceReport_TakesTheLatestBatch()
        {
            // 6901 has two batches from different suppliers, holding 3 and 5 units. 6902 has no
            // batch at all, and 6902* is a split package.
            Execute(@"insert into MdcBatch values ('6901','B2312','01',3,'2023-06-01 00:00:00','2025-06-01 00:00:00','2023-12-01 00:00:00'),
                ('6901','B2401','02',5,'2023-12-01 00:00:00','1753-01-01 00:00:00','2024-03-31 09:00:00');
                insert into BaseInfo values ('02','医药二公司','X','GY');
                insert into MdcMaintenance values ('6901','B2401','2024-03-31 09:00:00','2024-03-31 14:00:00','王五',10,'正常',''),
                ('6902','','2024-03-31 09:00:00','2024-03-31 14:00:00','王五',10,'正常',''),
                ('6902*','','2024-03-31 09:00:00','2024-03-31 14:00:00','王五',10,'正常','');");
            DataTable rows = Show(new MdcMaintenanceReport());
            // 6901 is expected with the supplier and in-storage time of the batch put in storage
            // last, but with count 8, the sum 3 + 5 over both batches. Its empty effective date
            // leaves two spaces. 6902 has no batch, so its supplier fields are empty and its count
            // is 0, and 6902* is not listed. DateTime values are formatted explicitly so the
            // joined text does not depend on culture.
            Assert.Equal(new[] { "6901 02 医药二公司 2024-03-31 09:00:00  8 B2401", "6902     0 " },
                rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", Values(r, "BarCode", "SupplyFactoryCode", "SupplyFactory", "InStorageDate", "EffectiveDate", "Count", "BatchNumber")
                    .Select(v => v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss") : v))).ToArray());
        }

        [Fact]
        public void MdcRetailReport_ListsWesternSalesWithTheirPurchase()
        {
            Execute(Purchases + Sales);
            DataTable rows = Show(new MdcRetailReport());
            // The stocktaking line is not listed. 6901's effective date comes from the purchase
            // whose stored value is expected as empty, and 6902's from its own purchase. Rows are
            // sorted first because only their contents are asserted.
            Assert.Equal(new[] { "6901 抗生素 盒 张三  阿莫西林 B2401 0.25g*24", "6902 维生素 盒 张三 " + new DateTime(2026, 1, 1).ToShortDateString() + " 维生素C B2402 0.1g*100" },
                rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", Values(r, "BarCode", "Type", "Unit", "Worker", "EffectiveDate", "Name", "BatchNumber", "Standards"))).OrderBy(r => r).ToArray());
        }

        [Fact]
        public void MdcSellTypeReport_SumsEachMedicine()
        {
            Execute(Sales);
            MdcSellTypeReport report = new MdcSellTypeReport();
            DataTable rows = Show(report);
            // Traced for 6901: 2 units at cost 30 give Cost 60, and at price 60 give RealPay 120,
            // so InCome is 60 and InComePer is 50 (60 of 120 as a percent). The P line of -1 is
            // not counted. 6902 has the ninth value 0, so its RealPay is 0, InCome is -5 and
            // InComePer is 0.
            Assert.Equal(new[] { "6901 抗生素 2 60 120 60 50", "6902 维生素 1 5 0 -5 0" },
                rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", Values(r, "BarCode", "Type", "SumCount", "Cost", "RealPay", "InCome", "InComePer"))).ToArray());
            Assert.Equal("药品分类销售报表", Param(report, "ReportTitle"));
        }

        [Fact]
        public void MdcSellTypeReport_KeepsTheChosenCategory()
        {
            Execute(Sales);
            MdcSellTypeReport report = new MdcSellTypeReport();
            // Choosing the second category in cboType leaves only the line for 6902.
            Select(report, "维生素");
            Assert.Equal("6902", Show(report).Rows.Cast<DataRow>().Single()["BarCode"]);
        }

        [Fact]
        public void MdcTypeReport_SumsEachCategory()
        {
            // Adds a second 6901 line to the same sale with another in-storage time, bringing 2
            // more units.
            Execute(Sales + "insert into Retail values ('X240305001','6901','2023-12-01 00:00:00','01','01',2,30,60,100,'2024-03-31 10:30:00');");
            MdcTypeReport report = new MdcTypeReport();
            DataTable rows = Show(report);
            // The category of 6901 sums both lines: Cost 2 × 30 + 2 × 30 = 120, RealPay 240,
            // InCome 120, then its code 01 and InComePer 50. ItemArray gives the columns in table
            // order.
            Assert.Equal(new[] { "抗生素 120 240 120 01 50", "维生素 5 0 -5 02 0" },
                rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).OrderBy(r => r).ToArray());
            Assert.Equal("药房", Param(report, "Company"));
        }

        [Fact]
        public void MdcPriceTypeReport_KeepsTheChosenPriceType()
        {
            Execute(Sales);
            MdcPriceTypeReport report = new MdcPriceTypeReport();
            // The 6902 line carries price type 02, so with the default choice, type 01, only 6901
            // remains.
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "6901", 2.0, 60.0, 120.0, 50.0 }, Values(row, "BarCode", "SumCount", "Cost", "RealPay", "InComePer"));
            Assert.Equal("零售价", Param(report, "PriceType"));
        }

        [Fact]
        public void OutMdcStorageTypeReport_ListsIssuesFromTheChosenStore()
        {
            // Two issues from storage; only the first is linked to contact shop 01 in
            // OutContactShop.
            Execute(Purchases + @"insert into Consumption values ('CX0324030501','2024-03-31 10:30:00',120,240,'张三'),
                ('CX0524030601','2024-03-31 18:00:00',30,60,'张三');
                insert into OutContactShop values ('CX0324030501','01');
                insert into Retail values ('CX0324030501','6901','2024-03-31 09:00:00','01','01',4,30,60,100,'2024-03-31 10:30:00'),
                ('CX0524030601','6901','2024-03-31 09:00:00','01','01',1,30,60,100,'2024-03-31 18:00:00');");
            OutMdcStorageTypeReport report = new OutMdcStorageTypeReport();
            // Only the first issue is expected, shown with the store of code 000003 and the name
            // of shop 01. Its RealPay 240 and Cost 120 match both its Consumption row and its 4
            // units at price 60 and cost 30.
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "三号库", "门诊部", "CX0324030501", "阿莫西林", 240.0, 120.0 },
                Values(row, "OutStorageName", "ContactShopName", "ID", "Name", "RealPay", "Cost"));
            Assert.Equal("三号库", Param(report, "OutTypeName"));
        }

        [Fact]
        public void UnSelledDetailReport_ListsStockUnsoldSinceTheCutOffDay()
        {
            // day(d) is d days before today, the opposite sign of the helper in the expiry test.
            Func<int, string> day = d => DateTime.Today.AddDays(-d).ToString("yyyy-MM-dd 00:00:00");
            // Both batches have held stock since 100 days ago. 6901 last sold 30 days ago and 6902
            // 31 days ago.
            Execute(string.Format(@"insert into MdcBatch values ('6901','B1','01',5,'{0}','{0}','{0}'), ('6902','B2','01',3,'{0}','{0}','{0}');
                insert into Retail values ('X1','6901','{0}','01','01',1,30,60,100,'{1}'), ('X2','6902','{0}','01','01',1,5,8,100,'{2}');",
                day(100), day(30), day(31)));
            UnSelledDetailReport report = new UnSelledDetailReport();
            ((NumericUpDown)report.ParametControl.Controls["numDay"]).Value = 30;
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            // With 30 days chosen, the sale of 6901 on the cut-off day counts. Only 6902, unsold
            // since before that day, is listed, with its stock of 3.
            Assert.Equal(new object[] { "维生素", "盒", "6902", 3.0 }, Values(row, "Type", "Unit", "BarCode", "Count"));
            Assert.Equal(30m, Param(report, "Day"));
        }
    }
}
