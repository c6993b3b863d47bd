/*
 * Checks the sales, payment and salesperson reports on one shared set of rows. Each test inserts
 * Sales first, sometimes with extra rows or a changed flag, shows a report over the default range,
 * and compares its rows or parameters with totals traced by hand from that set. Rows whose order
 * is not asserted go through PayRows, which sorts them. The month and drill-down tests assert the
 * order the report gives.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CalmeVik.BRIMETEC.StatisticalReport.Tests
{
    /// <summary>
    /// The sales, payment and salesperson reports, on three sales at 10:30 on 2024-03-31, the last
    /// day of the range (Western, Chinese, an issue from storage), and one of April.
    /// </summary>
    public class SalesReportTests : ReportTest
    {
        /// <summary>
        /// Consumption rows hold the id, time, two amounts and worker. Ids start with X, Z and CX,
        /// and the April sale lies after the range, so every total below leaves it out.
        /// </summary>
        private const string Sales = @"insert into Consumption values
            ('X240305001','2024-03-31 10:30:00',90,120,'张三'), ('Z240305002','2024-03-31 10:30:00',20,50,'李四'),
            ('CX0324030501','2024-03-31 10:30:00',10,10,'张三'), ('X240401001','2024-04-01 00:00:00',5,9,'张三');
            insert into ConsumptionPay values ('X240305001','01',100), ('X240305001','02',20), ('Z240305002','01',50),
            ('CX0324030501','01',10), ('X240401001','01',9);
            insert into Retail values ('X240305001','6901','2024-03-01 00:00:00','01','01',2,30,60,100,'2024-03-31 10:30:00'),
            ('X240305001','6902','2024-03-01 00:00:00','01','01',1,5,8,100,'2024-03-31 10:30:00'),
            ('X240401001','6901','2024-03-01 00:00:00','01','01',1,30,60,100,'2024-04-01 00:00:00');
            insert into GuideRecord values ('X240305001','U1'), ('Z240305002','U1'), ('X240401001','U2');
            insert into InStorageHistory values ('6901','阿莫西林','01','01','H001','0.25g*24','01','01','01','B2401',100,
            '2023-12-01 00:00:00','2025-12-01 00:00:00','2024-03-01 00:00:00','2024-03-01 00:00:00','王五');";

        /// <summary>
        /// Turns each row into one string with dates cut to the day, then sorts the strings, so
        /// comparisons ignore row order and time of day.
        /// </summary>
        private static string[] PayRows(DataTable rows)
        {
            return rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray.Select(v => v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd") : v))).OrderBy(r => r).ToArray();
        }

        [Fact]
        public void DaySellReport_SumsEachPayDate()
        {
            Execute(Sales);
            DaySellReport report = new DaySellReport();
            DataTable rows = Show(report);
            // Over the three in-range sales the first amount sums 90 + 20 + 10 = 120 and the
            // second 120 + 50 + 10 = 180, leaving 60. The April sale is outside the range.
            Assert.Equal(new object[] { new DateTime(2024, 3, 31, 10, 30, 0), 120.0, 180.0, 60.0 }, rows.Rows.Cast<DataRow>().Single().ItemArray);
            Assert.Equal("销售统计日报表", Param(report, "ReportTitle"));
            // Date parameters of this report are expected with year, month and day characters.
            Assert.Equal("2024年03月01日", Param(report, "@StartDate"));
            Assert.Equal("2024年03月31日", Param(report, "@EndDate"));
            Assert.Equal("药房", Param(report, "Company"));
        }

        [Fact]
        public void MonthSellReport_KeepsTheSameMonthOfTwoYearsApart()
        {
            // Adds two earlier sales: one in the same month a year before the shared sales, and
            // one in a different month.
            Execute(Sales + "insert into Consumption values ('X230310001','2023-03-10 00:00:00',1,2,'张三'), ('X231201001','2023-12-01 00:00:00',3,7,'张三');");
            MonthSellReport report = new MonthSellReport();
            DataTable rows = Show(report, "2023-03-01", "2024-03-31");
            // Months of different years stay as separate rows in time order, even though both show
            // month 3. The last value is the second amount minus the first, for example 7 - 3 = 4.
            Assert.Equal(new[] { "3 1 2 1", "12 3 7 4", "3 120 180 60" }, rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray());
            Assert.Equal("2023年03月01日", Param(report, "@StartDate"));
        }

        [Fact]
        public void PayWayReport_SumsEachPayWay()
        {
            Execute(Sales);
            PayWayReport report = new PayWayReport();
            // Way 01 takes 100 + 50 + 10 = 160 and way 02 takes 20. The 9 paid after the range is
            // left out.
            Assert.Equal(new[] { "医保卡 20", "现金 160" }, PayRows(Show(report)));
            Assert.Equal("结算方式统计图报表", Param(report, "ReportTitle"));
        }

        [Fact]
        public void MdcPayWayReport_KeepsWesternSales()
        {
            Execute(Sales);
            // Leaves out the Z sale's 50, so way 01 holds 100 + 10 = 110, which still includes the
            // CX issue's 10.
            Assert.Equal(new[] { "医保卡 20", "现金 110" }, PayRows(Show(new MdcPayWayReport())));
        }

        [Fact]
        public void MdcChsPayWayReport_KeepsChineseSales()
        {
            Execute(Sales);
            // Only the Z sale's 50 remains.
            Assert.Equal(new[] { "现金 50" }, PayRows(Show(new MdcChsPayWayReport())));
        }

        [Fact]
        public void PayWayDayDetailReport_SumsEachPayWayAndDay()
        {
            Execute(Sales);
            PayWayDayDetailReport report = new PayWayDayDetailReport();
            Assert.Equal(new[] { "医保卡 20 2024-03-31", "现金 160 2024-03-31" }, PayRows(Show(report)));
            Assert.Equal("药房", Param(report, "Company"));
        }

        [Fact]
        public void PayWayDayMdcDetailReport_KeepsWesternSales()
        {
            Execute(Sales);
            Assert.Equal(new[] { "医保卡 20 2024-03-31", "现金 110 2024-03-31" }, PayRows(Show(new PayWayDayMdcDetailReport())));
        }

        [Fact]
        public void PayWayDayMdcChsDetailReport_KeepsChineseSales()
        {
            Execute(Sales);
            Assert.Equal(new[] { "现金 50 2024-03-31" }, PayRows(Show(new PayWayDayMdcChsDetailReport())));
        }

        [Fact]
        public void UserPayWayReport_SumsEachPayWayAndWorker()
        {
            Execute(Sales);
            UserPayWayReport report = new UserPayWayReport();
            // Grouped by each sale's worker. The first worker has the X sale and the CX issue: 100
            // + 10 in cash and 20 by the second way. The second worker has the Z sale.
            Assert.Equal(new[] { "医保卡 20 张三", "现金 110 张三", "现金 50 李四" }, PayRows(Show(report)));
            Assert.Equal("人员结算统计报表", Param(report, "ReportTitle"));
        }

        [Fact]
        public void GuiderRetailReport_SumsEachGuider()
        {
            Execute(Sales);
            GuiderRetailReport report = new GuiderRetailReport();
            DataTable rows = Show(report);
            // U1 guided the in-range X and Z sales: real pay 120 + 50 = 170, cost 90 + 20 = 110,
            // profit 60. U2's sale falls after the range.
            Assert.Equal(new object[] { "张三", "U1", 170.0, 110.0, 60.0 }, rows.Rows.Cast<DataRow>().Single().ItemArray);
            // This report's date parameters use the dashed form, unlike the other reports here.
            Assert.Equal("2024-03-01", Param(report, "startDate"));
            Assert.Equal("2024-03-31", Param(report, "EndDate"));
        }

        [Fact]
        public void WorkMoneyReport_SumsEachGuidersCommission()
        {
            Execute(Sales);
            WorkMoneyReport report = new WorkMoneyReport();
            DataTable rows = Show(report);
            // Commission is 6901's value 0.5 in MdcRoom times its 2 units. 6902 has the value 0
            // there.
            Assert.Equal(new object[] { "张三", "U1", 1.0 }, rows.Rows.Cast<DataRow>().Single().ItemArray);
            Assert.Equal("销售人员药品提成报表", Param(report, "ReportTitle"));
        }

        [Fact]
        public void RegisterPrescribeReport_ListsRegisteredSales()
        {
            // Marks the X sale as registered, with the value 1.
            Execute(Sales + "insert into RegisterPrescribe values ('X240305001',1);");
            RegisterPrescribeReport report = new RegisterPrescribeReport();
            // Only the 6901 line is expected, although the sale also holds 6902, and the value 1
            // is expected to show as the sex.
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "阿莫西林", "B2401", "女", "盒", "华北制药", "6901", 2.0, "X240305001" },
                Values(row, "MdcName", "BatchNumber", "Sex", "Unit", "ProductionFactory", "BarCode", "Count", "ConsumptionID"));
            Assert.Equal("2024年03月01日", Param(report, "BegDate"));
        }

        [Fact]
        public void ReturnMdcReport_ListsReturnsWithTheirBatch()
        {
            // Two returns of one 6901 unit; the second falls after the range.
            Execute(Sales + @"insert into ReturnedMedicine values ('X240305001','6901','01',1,60,90,'01','2024-03-31 10:30:00','张三',
                '2024-03-31 16:00:00','李四','过敏'), ('X240305001','6901','01',1,60,90,'01','2024-03-31 10:30:00','张三','2024-04-10 00:00:00','李四','');");
            ReturnMdcReport report = new ReturnMdcReport();
            DataRow row = Show(report).Rows.Cast<DataRow>().Single();
            // ReturnPay 54 matches 1 × 60 × 90 / 100 from the return's count and amounts. The
            // batch and production date come from the 6901 purchase.
            Assert.Equal(new object[] { "抗生素", "盒", "华北制药", "医药公司", 54.0, "阿莫西林", "0.25g*24", "B2401", new DateTime(2023, 12, 1).ToShortDateString(), "过敏" },
                Values(row, "Type", "Unit", "ProductionFactory", "SupplyFactory", "ReturnPay", "Name", "Standards", "BatchNumber", "ProductionDate", "Reason"));
        }

        [Fact]
        public void OutStorageSellReport_LeavesOutIssuesFromStorage()
        {
            Execute(Sales);
            // Static flag read by the report; the base constructor sets it back to false for the
            // next test.
            CalmeVik.BRIMETEC.Facade.SysDispositionFCD.OutStorageSellReport = true;
            DataTable rows = Show(new DaySellReport());
            // With issues from storage left out, the CX issue's 10 and 10 drop out: 110, 170 and
            // still 60.
            Assert.Equal(new object[] { new DateTime(2024, 3, 31, 10, 30, 0), 110.0, 170.0, 60.0 }, rows.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void GuiderRetailReport_DrillDownShowsEachGuidedSale()
        {
            Execute(Sales);
            GuiderRetailReport report = new GuiderRetailReport();
            Show(report);
            // The viewer's first child has a single button, which drills down from the summary;
            // afterwards the grid holds the detail rows.
            report.CurReportViewer.Controls[0].Controls.OfType<Button>().Single().PerformClick();
            // One row per sale line guided by U1: SumPay 2 × 60 = 120 for 6901 and 8 for 6902. The
            // Z sale has no Retail lines, so it adds none.
            DataTable rows = (DataTable)Grid(report).DataSource;
            Assert.Equal(new[] { "6901 120 U1 张三 阿莫西林", "6902 8 U1 张三 维生素C" },
                rows.Rows.Cast<DataRow>().Select(r => string.Join(" ", Values(r, "BarCode", "SumPay", "Guider", "Work", "Name"))).ToArray());
        }

        [Fact]
        public void WorkMoneyReport_DrillDownShowsEachCommissionedSale()
        {
            Execute(Sales);
            WorkMoneyReport report = new WorkMoneyReport();
            Show(report);
            report.CurReportViewer.Controls[0].Controls.OfType<Button>().Single().PerformClick();
            DataRow row = ((DataTable)Grid(report).DataSource).Rows.Cast<DataRow>().Single();
            // Only 6901 earns commission: 2 units at 0.5 give WorkedMoney 1.0.
            Assert.Equal(new object[] { "盒", "6901", 2.0, 0.5, 1.0, "U1", "X240305001" },
                Values(row, "Unit", "BarCode", "Count", "WorkMoney", "WorkedMoney", "Guider", "ConsumptionID"));
        }
    }
}
