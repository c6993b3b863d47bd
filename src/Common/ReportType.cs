namespace CalmeVik.BRIMETEC.StatisticalReport.Common
{
    /// <summary>
    /// 报表类型: the group that the report window lists a report under.
    /// </summary>
    public enum ReportType
    {
        销售,
        药品,
        药品表,
        药品报表,
        中药,
        中药报表,
        中药库存,
        中药材库存表,
        西药库存,
        处方库存,
        综合,
        Guider,
        Prescribe,
        MdcReport,
        MdcChsReport,
        MdcChsPriceType,
        InOutMdcReport
    }

    /// <summary>
    /// 纸型: each has a folder of report files.
    /// </summary>
    public enum Report_PaperSize
    {
        A4,
        A4Landscape,
        A4_297x210
    }
}
