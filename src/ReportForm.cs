using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using CalmeVik.BRIMETEC.StatisticalReport.Common;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    /// <summary>
    /// 报表窗口: every report of this assembly by type and title, the chosen one's parameters, its
    /// progress, and the button that shows it.
    /// </summary>
    public class ReportForm : Form
    {
        private readonly TreeView tvwReport = new TreeView { Dock = DockStyle.Left, Width = 260, HideSelection = false };
        private readonly Panel pnlParamet = new Panel { Dock = DockStyle.Fill, Padding = new Padding(10) };
        private readonly Button btnShow = new Button { Text = "显示报表", Dock = DockStyle.Bottom, Height = 30, Enabled = false };
        private readonly ProgressBar pgbReport = new ProgressBar { Dock = DockStyle.Bottom };

        public ReportForm()
        {
            Text = "统计报表";
            Size = new Size(640, 480);
            var reports = typeof(ReportBase).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(ReportBase)) && !t.IsAbstract)
                .Select(t => (ReportBase)Activator.CreateInstance(t))
                .OrderBy(r => r.Type);
            foreach (ReportBase report in reports)
            {
                report.Completed += present => pgbReport.Value = present;
                string type = report.Type.ToString();
                TreeNode typeNode = tvwReport.Nodes[type] ?? tvwReport.Nodes.Add(type, type);
                typeNode.Nodes.Add(report.Title).Tag = report;
            }
            tvwReport.ExpandAll();
            tvwReport.AfterSelect += tvwReport_AfterSelect;
            btnShow.Click += delegate { ((ReportBase)tvwReport.SelectedNode.Tag).Show(); };
            Controls.Add(pnlParamet);
            Controls.Add(btnShow);
            Controls.Add(pgbReport);
            Controls.Add(tvwReport);
        }

        private void tvwReport_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ReportBase report = e.Node.Tag as ReportBase;
            pnlParamet.Controls.Clear();
            if (report != null)
            {
                pnlParamet.Controls.Add(report.ParametControl);
            }
            btnShow.Enabled = report != null;
            pgbReport.Value = 0;
        }
    }
}
