/*
 * Maps a compact JSON event onto typed objects with Newtonsoft.Json. Each property binds to a
 * short wire key through JsonProperty, and the nested "ac" and "ai" objects fill AccountConfig and
 * AccountInfo.
 */
using Newtonsoft.Json;

namespace TradeTable.Binance;
public class AccountConfigUpdateBF
{
    [JsonProperty("e")]
    public string EventType { get; set; }
    [JsonProperty("E")]
    public long EventTime { get; set; }
    [JsonProperty("T")]
    public long TransactionTime { get; set; }
    [JsonProperty("ac")]
    public AccountConfig AccountConfig { get; set; }
    [JsonProperty("ai")]
    public AccountInfo AccountInfo { get; set; }
}

public class AccountConfig
{
    [JsonProperty("s")]
    public string Symbol { get; set; }
    [JsonProperty("l")]
    public int Leverage { get; set; }
}
public class AccountInfo
{
    [JsonProperty("j")]
    public bool MultiAssetsMode { get; set; }
}
