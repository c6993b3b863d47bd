using System;
using System.Configuration;

namespace CalmeVik.BRIMETEC.Facade
{
    /// <summary>
    /// 系统配置: the settings of App.config that the reports read.
    /// </summary>
    public static class SysDispositionFCD
    {
        /// <summary>
        /// 报表打印机; "默认打印机" keeps each report's own printer.
        /// </summary>
        public static string ReportPrinter { get; set; } = ConfigurationManager.AppSettings["ReportPrinter"] ?? "默认打印机";

        /// <summary>
        /// The raw paper kind of A4 for that printer.
        /// </summary>
        public static int A4_RawKind { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["A4_RawKind"]);

        /// <summary>
        /// Whether the sales reports leave out issues from storage (IDs that start with C).
        /// </summary>
        public static bool OutStorageSellReport { get; set; } = Convert.ToBoolean(ConfigurationManager.AppSettings["OutStorageSellReport"]);

        /// <summary>
        /// 近效期天数
        /// </summary>
        public static int EffectiveDay { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["EffectiveDay"]);

        /// <summary>
        /// 滞销天数
        /// </summary>
        public static int UnSelledDay { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["UnSelledDay"]);
    }
}
