/*
 * Describes an account snapshot read from JSON by Newtonsoft.Json: account-wide totals and flags,
 * then an assets array of Asset and a positions array of Position. Binding goes by the
 * JsonProperty key strings rather than the C# names. A property can be renamed freely, but under
 * default settings a misspelt key leaves it at its default (0, false or null) with no error. Money
 * fields are decimal, which holds values such as 0.1 exactly.
 */
using Newtonsoft.Json;

namespace TradeTable.Binance;
public class AccountInfoBFV2
{
    [JsonProperty("feeTier")]
    public int FeeTier { get; set; }
    [JsonProperty("canTrade")]
    public bool CanTrade { get; set; }
    [JsonProperty("canDeposit")]
    public bool CanDeposit { get; set; }
    [JsonProperty("canWithdraw")]
    public bool CanWithdraw { get; set; }
    [JsonProperty("updateTime")]
    public long UpdateTime { get; set; }
    [JsonProperty("multiAssetsMargin")]
    public bool MultiAssetsMargin { get; set; }
    /// <summary>
    /// Newtonsoft reads a decimal from a JSON number or from a numeric string such as "12.5", so
    /// either wire form fills these fields.
    /// </summary>
    [JsonProperty("totalInitialMargin")]
    public decimal TotalInitialMargin { get; set; }
    [JsonProperty("totalMaintMargin")]
    public decimal TotalMaintMargin { get; set; }
    [JsonProperty("totalWalletBalance")]
    public decimal TotalWalletBalance { get; set; }
    [JsonProperty("totalUnrealizedProfit")]
    public decimal TotalUnrealizedProfit { get; set; }
    [JsonProperty("totalMarginBalance")]
    public decimal TotalMarginBalance { get; set; }
    [JsonProperty("totalPositionInitialMargin")]
    public decimal TotalPositionInitialMargin { get; set; }
    [JsonProperty("totalOpenOrderInitialMargin")]
    public decimal TotalOpenOrderInitialMargin { get; set; }
    [JsonProperty("totalCrossWalletBalance")]
    public decimal TotalCrossWalletBalance { get; set; }
    [JsonProperty("totalCrossUnPnl")]
    public decimal TotalCrossUnPnl { get; set; }
    [JsonProperty("availableBalance")]
    public decimal AvailableBalance { get; set; }
    [JsonProperty("maxWithdrawAmount")]
    public decimal MaxWithdrawAmount { get; set; }
    /// <summary>
    /// Null when the key is absent and an empty array when the JSON holds [], so loops over it need
    /// a null check.
    /// </summary>
    [JsonProperty("assets")]
    public Asset[] Assets { get; set; }
    [JsonProperty("positions")]
    public Position[] Positions { get; set; }
}

/// <summary>
/// One element of the assets array, giving per-asset balance and margin figures alongside the
/// account-wide totals above.
/// </summary>
public class Asset
{
    [JsonProperty("asset")]
    public string AssetName { get; set; }
    [JsonProperty("walletBalance")]
    public decimal WalletBalance { get; set; }
    [JsonProperty("unrealizedProfit")]
    public decimal UnrealizedProfit { get; set; }
    [JsonProperty("marginBalance")]
    public decimal MarginBalance { get; set; }
    [JsonProperty("maintMargin")]
    public decimal MaintMargin { get; set; }
    [JsonProperty("initialMargin")]
    public decimal InitialMargin { get; set; }
    [JsonProperty("positionInitialMargin")]
    public decimal PositionInitialMargin { get; set; }
    [JsonProperty("openOrderInitialMargin")]
    public decimal OpenOrderInitialMargin { get; set; }
    [JsonProperty("crossWalletBalance")]
    public decimal CrossWalletBalance { get; set; }
    [JsonProperty("crossUnPnl")]
    public decimal CrossUnPnl { get; set; }
    [JsonProperty("availableBalance")]
    public decimal AvailableBalance { get; set; }
    [JsonProperty("maxWithdrawAmount")]
    public decimal MaxWithdrawAmount { get; set; }
    [JsonProperty("marginAvailable")]
    public bool MarginAvailable { get; set; }
    [JsonProperty("updateTime")]
    public long UpdateTime { get; set; }
}

/// <summary>
/// One element of the positions array, identified by its Symbol; nothing here prevents two entries
/// with the same symbol.
/// </summary>
public class Position
{
    [JsonProperty("symbol")]
    public string Symbol { get; set; }
    [JsonProperty("initialMargin")]
    public decimal InitialMargin { get; set; }
    [JsonProperty("maintMargin")]
    public decimal MaintMargin { get; set; }
    [JsonProperty("unrealizedProfit")]
    public decimal UnrealizedProfit { get; set; }
    [JsonProperty("leverage")]
    public int Leverage { get; set; }
    [JsonProperty("isolated")]
    public bool Isolated { get; set; }
    [JsonProperty("positionAmt")]
    public decimal PositionAmt { get; set; }
}
