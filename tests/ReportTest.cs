/*
 * Base class for the report tests. Its constructor rebuilds one SQLite file from the schema script
 * plus the shared names, and Execute adds each test's rows to that file. Show sets the date range,
 * shows a report and reads back the rows its viewer's grid holds, while Param, Values and Select
 * reach into the viewer and parameter controls. Dispose closes every viewer form that Show opened.
 * Test parallelization is turned off because every test rebuilds the same file and sets a static
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalmeVik.BRIMETEC.Facade;
using CalmeVik.BRIMETEC.StatisticalReport.Common;
using CrystalDecisions.Shared;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalmeVik.BRIMETEC.StatisticalReport.Tests
{
    /// <summary>
    /// Each test gets a new database made from src/Pharmacy.sql with the names below, inserts its
    /// own rows, and shows reports as the report window does.
    /// </summary>
    public abstract class ReportTest : IDisposable
    {
        /// <summary>
        /// Codes such as 01 repeat across rows, so only the code together with the two letter
        /// columns tells a row apart.
        /// </summary>
        protected const string Names = @"insert into BaseInfo values
            ('01','抗生素','X','FL'), ('02','维生素','X','FL'), ('01','盒','X','DW'), ('01','华北制药','X','SC'),
            ('01','医药公司','X','GY'), ('01','片剂','X','JX'), ('01','门诊部','X','WL'),
            ('01','根茎类','Z','FL'), ('02','花叶类','Z','FL'), ('01','克','Z','DW'), ('01','甘肃','Z','CD'),
            ('01','药材公司','Z','GY'), ('01','饮片厂','Z','WL'),
            ('01','现金','C','JS'), ('02','医保卡','C','JS'), ('01','零售价','C','JG'), ('02','会员价','C','JG'),
            ('000003','三号库','C','CK'), ('000005','五号库','C','CK');
            insert into MdcRoom values ('6901','阿莫西林','01','AMXL','01','H001','0.25g*24','01','01',0.5,0),
            ('6902','维生素C','02','WSSC','01','H002','0.1g*100','01','01',0,0);
            insert into MdcChsRoom values ('Z001','黄芪','01','HQ','01','统货','01',10,100,0),
            ('Z002','金银花','02','JYH','01','统货','01',10,100,0);
            insert into UserInfo values ('U1','张三'), ('U2','李四');";

        /// <summary>
        /// Forms of the viewers shown by this test, closed in Dispose.
        /// </summary>
        private readonly List<Form> opened = new List<Form>();

        protected ReportTest()
        {
            string folder = Path.Combine(Path.GetTempPath(), "StatisticalReportTests");
            Directory.CreateDirectory(folder);
            // Execute reads the folder back from DataDirectory, so it must be set before the first
            // Execute call.
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            // Removes the previous test's file so each test starts from the schema alone.
            // File.Delete does nothing when the file is absent.
            File.Delete(Path.Combine(folder, "Pharmacy.mdb"));
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pharmacy.sql")) + Names);
            // Reset here because one test sets this static flag to true, and otherwise it would
            // carry into later tests.
            SysDispositionFCD.OutStorageSellReport = false;
        }

        protected static void Execute(string sql)
        {
            string path = Path.Combine((string)AppDomain.CurrentDomain.GetData("DataDirectory"), "Pharmacy.mdb");
            // SQLite creates the file on first open, which is how the constructor's first call
            // builds a fresh database.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                // The whole string, often several insert statements, is passed as one command.
                new SqliteCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets the date range (when the report has one), shows the report with a Completed handler
        /// attached, and returns the rows that its viewer shows.
        /// </summary>
        protected DataTable Show(ReportBase report, string start = "2024-03-01", string end = "2024-03-31")
        {
            // Reports without a date range have no dtpStart; for them the start and end arguments
            // are ignored.
            if (report.ParametControl.Controls["dtpStart"] != null)
            {
                ((DateTimePicker)report.ParametControl.Controls["dtpStart"]).Value = DateTime.Parse(start);
                ((DateTimePicker)report.ParametControl.Controls["dtpEnd"]).Value = DateTime.Parse(end);
            }
            List<int> progress = new List<int>();
            // Completed reports progress values, and the assertion after Show requires the last
            // one to be 100.
            report.Completed += progress.Add;
            report.Show();
            // Recorded so that Dispose closes the viewer window after the test.
            opened.Add(report.CurReportViewer.FindForm());
            Assert.Equal(100, progress.Last());
            return (DataTable)Grid(report).DataSource;
        }

        protected static DataGridView Grid(ReportBase report)
        {
            // The grid is the only DataGridView in the viewer's first child control; Single throws
            // when there is none or more than one.
            return report.CurReportViewer.Controls[0].Controls.OfType<DataGridView>().Single();
        }

        protected static object Param(ReportBase report, string name)
        {
            // Only the first current value of the parameter is read.
            return ((ParameterDiscreteValue)report.CurReportViewer.ParameterFieldInfo[name].CurrentValues[0]).Value;
        }

        protected static object[] Values(DataRow row, params string[] columns)
        {
            // Values come back in the order the column names are given, so assertions compare
            // fixed positions.
            return columns.Select(c => row[c]).ToArray();
        }

        protected static void Select(ReportBase report, string name)
        {
            ComboBox cboType = (ComboBox)report.ParametControl.Controls["cboType"];
            // Single throws unless exactly one item carries the name.
            cboType.SelectedItem = cboType.Items.Cast<Bind>().Single(b => b.Name == name);
        }

        public void Dispose()
        {
            opened.ForEach(f => f.Close());
        }
    }
}
