using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Configuration;

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;

using CalmeVik.BRIMETEC.DBUtility;
using CalmeVik.BRIMETEC.Facade;

namespace CalmeVik.BRIMETEC.StatisticalReport.Common
{
    /// <summary>
    /// 报表进度事件
    /// </summary>
    /// <param name="present">进度 0 到 100</param>
    public delegate void CompleteHandler(int present);

    /// <summary>
    /// 统计报表基类: the parameter boxes, the report files' folders, the connection and the report
    /// window that every report shares.
    /// </summary>
    public abstract class ReportBase
    {
        public abstract string Title { get; }
        public abstract GroupBox ParametControl { get; set; }
        public abstract ReportType Type { get; }
        public abstract void Show();

        /// <summary>
        /// 进度事件: the reports add their relay here and ShowReport raises progress on it.
        /// </summary>
        public virtual event CompleteHandler Completed;

        /// <summary>
        /// The viewer that Show creates and ShowReport opens.
        /// </summary>
        public CrystalReportViewer CurReportViewer { get; set; }

        /// <summary>
        /// Whether ShowReport shows the viewer's group tree.
        /// </summary>
        protected bool IsGroupTree { get; set; }

        protected string CompanyName
        {
            get { return ConfigurationManager.AppSettings["CompanyName"]; }
        }

        /// <summary>
        /// The folder of that paper size's report files, ending in a separator.
        /// </summary>
        protected string GetReportPath(Report_PaperSize paperSize = Report_PaperSize.A4)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", paperSize.ToString()) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Hands the configured database's logon to the report.
        /// </summary>
        protected void ConnectReports(ReportDocument report)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = SQLHelper.ConnectionString };
            object user, password;
            builder.TryGetValue("User ID", out user);
            builder.TryGetValue("Jet OLEDB:Database Password", out password);
            report.SetDatabaseLogon(Convert.ToString(user), Convert.ToString(password), Convert.ToString(builder["Data Source"]), "");
        }

        /// <summary>
        /// Opens CurReportViewer in a report window titled with Title.
        /// </summary>
        protected void ShowReport()
        {
            CurReportViewer.DisplayGroupTree = IsGroupTree;
            CurReportViewer.Dock = DockStyle.Fill;
            Form frmReport = new Form { Text = Title, Size = new Size(900, 600) };
            frmReport.Controls.Add(CurReportViewer);
            frmReport.Show();
            Completed?.Invoke(90);
        }

        #region 参数控件
        protected GroupBox GetParametDate(DateTime start, DateTime end)
        {
            GroupBox paramet = new GroupBox { Text = "参数", Width = 300 };
            AddParamet(paramet, "开始日期", new DateTimePicker { Name = "dtpStart", Value = start });
            AddParamet(paramet, "结束日期", new DateTimePicker { Name = "dtpEnd", Value = end });
            return paramet;
        }

        /// <summary>
        /// 近效期天数
        /// </summary>
        protected GroupBox GetParametDay(int days)
        {
            return GetParametNumDay("近效期天数", days);
        }

        /// <summary>
        /// 滞销天数
        /// </summary>
        protected GroupBox GetParametUnSellDay(int days)
        {
            return GetParametNumDay("滞销天数", days);
        }

        private static GroupBox GetParametNumDay(string label, int days)
        {
            GroupBox paramet = new GroupBox { Text = "参数", Width = 300 };
            AddParamet(paramet, label, new NumericUpDown { Name = "numDay", Maximum = 3650, Value = days });
            return paramet;
        }

        /// <summary>
        /// The dates and the categories of Western (isX) or Chinese medicine, after * for all.
        /// </summary>
        protected GroupBox GetParametTypeDate(DateTime start, DateTime end, bool isX)
        {
            return AddTypes(GetParametDate(start, end), "药品分类", new Bind("*", "全部"), isX ? "X" : "Z", "FL");
        }

        protected GroupBox GetParametPriceTypeDate(DateTime start, DateTime end)
        {
            return AddTypes(GetParametDate(start, end), "价格类型", null, "C", "JG");
        }

        /// <summary>
        /// The dates and the stores, whose codes end in the two characters of the issue IDs.
        /// </summary>
        protected GroupBox GetParametOutTypeDate(DateTime start, DateTime end)
        {
            return AddTypes(GetParametDate(start, end), "出库类型", null, "C", "CK");
        }

        private static GroupBox AddTypes(GroupBox paramet, string label, Bind first, string mdsType, string nodeType)
        {
            ComboBox cboType = new ComboBox { Name = "cboType", DropDownStyle = ComboBoxStyle.DropDownList };
            if (first != null)
            {
                cboType.Items.Add(first);
            }
            DataTable types = SQLHelper.ExecuteDataTable("select Code, Name from BaseInfo where MdsType=? and NodeType=? order by Code",
                new OleDbParameter("@MdsType", mdsType), new OleDbParameter("@NodeType", nodeType));
            foreach (DataRow row in types.Rows)
            {
                cboType.Items.Add(new Bind(Convert.ToString(row["Code"]), Convert.ToString(row["Name"])));
            }
            if (cboType.Items.Count > 0)
            {
                cboType.SelectedIndex = 0;
            }
            AddParamet(paramet, label, cboType);
            return paramet;
        }

        /// <summary>
        /// Adds a labelled control below those already in the box.
        /// </summary>
        private static void AddParamet(GroupBox paramet, string label, Control control)
        {
            int top = 25 + paramet.Controls.Count / 2 * 30;
            paramet.Controls.Add(new Label { Text = label, Location = new Point(10, top + 4), AutoSize = true });
            control.Location = new Point(100, top);
            control.Width = 180;
            paramet.Controls.Add(control);
            paramet.Height = top + 40;
        }
        #endregion
    }
}
