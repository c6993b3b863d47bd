/*
 * Drives the report window itself. One test opens the window, counts the reports in its tree and
 * shows one through its button. The other edits a report file on disk to check that showing a
 * report fails when the file lacks a parameter the report sets.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CalmeVik.BRIMETEC.StatisticalReport.Tests
{
    public class ReportFormTests : ReportTest
    {
        [Fact]
        public void ReportForm_ListsEveryReportAndShowsTheChosenOne()
        {
            using (ReportForm form = new ReportForm())
            {
                form.Show();
                TreeView tvwReport = form.Controls.OfType<TreeView>().Single();
                TreeNode[] reports = tvwReport.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).ToArray();
                // Reports sit one level below the top nodes, so only second-level nodes are
                // counted.
                Assert.Equal(33, reports.Length);
                tvwReport.SelectedNode = reports.Single(n => n.Text == "销售统计日报表");
                form.Controls.OfType<Button>().Single().PerformClick();
                Assert.Equal(100, form.Controls.OfType<ProgressBar>().Single().Value);
                // The shown report opens as its own form titled with the report's name. It is
                // found through Application.OpenForms and closed here.
                Form frmReport = Application.OpenForms.Cast<Form>().Single(f => f.Text == "销售统计日报表");
                frmReport.Close();
            }
        }

        [Fact]
        public void Show_FailsOnAParameterThatTheReportFileDoesNotDeclare()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "A4", "DaySellInComeReport.rpt");
            string declared = File.ReadAllText(file);
            // Removing every occurrence of the name takes the Company parameter out of the file
            // that the test expects DaySellReport to load.
            File.WriteAllText(file, declared.Replace("Company", ""));
            try
            {
                DaySellReport report = new DaySellReport();
                report.Completed += present => { };
                Assert.Throws<ArgumentException>(() => report.Show());
            }
            finally
            {
                // Restores the file even when the assertion fails, because later tests read the
                // same file from the output folder.
                File.WriteAllText(file, declared);
            }
        }
    }
}
