namespace TradeTable.Models
{
    /// <summary>
    /// Name of the LineSettingsBF flag that asks for the line's path report.
    /// </summary>
    public static class fLinePathBF
    {
        public const string Steps = nameof(LineSettingsBF.Steps);
    }
}
