using Newtonsoft.Json;

namespace TradeTable.Binance;
/// <summary>
/// One message of the combined stream: the stream name's payload sits under "data".
/// </summary>
public class BookTickerStreamBF
{
    [JsonProperty("data")]
    public BookTickerBF Data { get; set; }
}

/// <summary>
/// Best bid and ask of one symbol. "b" and "B", "a" and "A", "e" and "E" differ only by case and
/// are mapped each to its own property; without "e", its text would be read into EventTime.
/// </summary>
public class BookTickerBF
{
    [JsonProperty("e")]
    public string EventType { get; set; }
    [JsonProperty("s")]
    public string Symbol { get; set; }
    [JsonProperty("b")]
    public decimal BidPrice { get; set; }
    [JsonProperty("B")]
    public decimal BidQty { get; set; }
    [JsonProperty("a")]
    public decimal AskPrice { get; set; }
    [JsonProperty("A")]
    public decimal AskQty { get; set; }
    [JsonProperty("E")]
    public long EventTime { get; set; }
}
