// Stand-in for the Crystal Reports runtime: the viewer shows the document's parameter values above
// a grid of its rows, and a button for each subreport that raises DrillDownSubreport before the
// grid shows that subreport's rows.
using System;
using System.Linq;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Windows.Forms
{
    public delegate void DrillSubreportEventHandler(object source, DrillSubreportEventArgs e);

    public class DrillSubreportEventArgs : EventArgs
    {
    }

    public class CrystalReportViewer : Control
    {
        public object ReportSource { get; set; }
        public bool ShowGroupTreeButton { get; set; }
        public bool DisplayGroupTree { get; set; }
        public event DrillSubreportEventHandler DrillDownSubreport;

        public ParameterFields ParameterFieldInfo
        {
            get { return ((ReportDocument)ReportSource).ParameterFields; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Controls.Add(new PageView(this, (ReportDocument)ReportSource) { Dock = DockStyle.Fill });
        }

        internal void OnDrillDownSubreport(PageView page)
        {
            DrillDownSubreport?.Invoke(page, new DrillSubreportEventArgs());
        }
    }

    public class PageView : Control
    {
        private readonly ReportDocument report;

        internal PageView(CrystalReportViewer viewer, ReportDocument report)
        {
            this.report = report;
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = report.DataSource };
            Controls.Add(grid);
            foreach (ReportDocument subreport in report.Subreports)
            {
                Button open = new Button { Text = subreport.Name, Dock = DockStyle.Bottom };
                open.Click += delegate
                {
                    viewer.OnDrillDownSubreport(this);
                    grid.DataSource = subreport.DataSource;
                };
                Controls.Add(open);
            }
            Controls.Add(new Label
            {
                Dock = DockStyle.Top,
                Height = 20 * report.ParameterFields.Count,
                Text = string.Join(Environment.NewLine, report.ParameterFields.Select(f => f.Name + ": "
                    + string.Join(", ", f.CurrentValues.OfType<ParameterDiscreteValue>().Select(v => v.Value))))
            });
        }

        public ParameterFields ParameterFieldInfo
        {
            get { return report.ParameterFields; }
        }
    }
}
