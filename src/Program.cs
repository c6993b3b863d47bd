using System;
using System.Windows.Forms;

namespace CalmeVik.BRIMETEC.StatisticalReport
{
    static class Program
    {
        /// <summary>
        /// 统计报表: opens the report window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ReportForm());
        }
    }
}
