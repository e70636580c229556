/*
 * Maps one entry of the position risk reply onto typed properties by its JSON keys. A list of
 * these entries is what the shown position list is rebuilt from.
 */
using Newtonsoft.Json;

namespace TradeTable.Binance;
/// <summary>
/// One entry of the position risk reply. The exchange sends numbers and flags as strings; they
/// convert on reading.
/// </summary>
public class PositionInfoBFV2
{
    [JsonProperty("symbol")]
    public string Symbol { get; set; }
    [JsonProperty("positionAmt")]
    public decimal PositionAmt { get; set; }
    [JsonProperty("entryPrice")]
    public decimal EntryPrice { get; set; }
    [JsonProperty("markPrice")]
    public decimal MarkPrice { get; set; }
    [JsonProperty("unRealizedProfit")]
    public decimal UnRealizedProfit { get; set; }
    [JsonProperty("liquidationPrice")]
    public decimal LiquidationPrice { get; set; }
    /// <summary>
    /// Read as a whole number, so a leverage text that is not an integer fails the read of the
    /// whole reply.
    /// </summary>
    [JsonProperty("leverage")]
    public int Leverage { get; set; }
    [JsonProperty("maxNotionalValue")]
    public decimal MaxNotionalValue { get; set; }
    /// <summary>
    /// Kept as text, like PositionSide, so whatever value the exchange sends passes through
    /// unchecked.
    /// </summary>
    [JsonProperty("marginType")]
    public string MarginType { get; set; }
    [JsonProperty("isolatedMargin")]
    public decimal IsolatedMargin { get; set; }
    [JsonProperty("isAutoAddMargin")]
    public bool IsAutoAddMargin { get; set; }
    [JsonProperty("positionSide")]
    public string PositionSide { get; set; }
    /// <summary>
    /// Kept as the raw integer timestamp and not turned into a date here.
    /// </summary>
    [JsonProperty("updateTime")]
    public long UpdateTime { get; set; }
}
