namespace TradeTable.Services
{
    /// <summary>
    /// Fixed texts: the order status the exchange reports for a filled order, the result of a
    /// group deletion and the notes of the line-path report.
    /// </summary>
    public static class fMessage
    {
        public const string fmTFilled = "FILLED";
        public const string fmDeletedGroup = "Group deleted";
        public const string fmTxtTakeProfitWarning = "the take profit closes the line before any later path";
        public const string fmTxtTPDistributionWarning = "paths are one step price apart from entry plus no-loss";
        public const string fmTxtStParStLossWarning = "each stop loss trails one step behind its path";
        public const string fmTxtTestNetWarning = "try the group in test mode first";
    }
}
