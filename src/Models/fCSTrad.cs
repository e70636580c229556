namespace TradeTable.Models
{
    /// <summary>
    /// Names of the UnpairedMistake request flags that the mistake list handler reacts to, as its
    /// change events report them.
    /// </summary>
    public static class fCSTrad
    {
        public const string fError = nameof(UnpairedMistake.ShowErrMsg);
        public const string fCheckOrder = nameof(UnpairedMistake.CheckOrder);
        public const string fFix = nameof(UnpairedMistake.FixLine);
        public const string fByMarket = nameof(UnpairedMistake.CloseByMarket);
    }
}
