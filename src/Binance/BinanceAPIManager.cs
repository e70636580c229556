/*
 * Defines plain data classes that Newtonsoft.Json maps to and from the JSON of Binance API
 * requests, replies and user-stream events. Each property is bound to its wire key by a
 * JsonProperty attribute. Most classes are filled by deserialization. JSONMarketOrderObject goes
 * the other way and is serialized into a request body. The classes hold no logic or shared state,
 * so callers pick the target type and read the filled properties; any key the JSON lacks leaves
 * its property at the type default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using System;

namespace TradeTable.Binance
{
    /// <summary>
    /// Holds one entry of a batch order reply. The order fields and the Code/Msg pair share one
    /// type, so a single element type can hold either an order result or an error entry. Whichever
    /// side the JSON lacks keeps its default of 0, null or false.
    /// </summary>
    public class BatchOrdersResponse
    {
        [JsonProperty("clientOrderId")]
        public string ClientOrderId { get; set; }

        [JsonProperty("cumQty")]
        public decimal CumQty { get; set; }

        [JsonProperty("cumQuote")]
        public decimal CumQuote { get; set; }

        [JsonProperty("executedQty")]
        public decimal ExecutedQty { get; set; }

        [JsonProperty("orderId")]
        public long OrderId { get; set; }

        [JsonProperty("avgPrice")]
        public decimal AvgPrice { get; set; }

        [JsonProperty("origQty")]
        public decimal OrigQty { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("reduceOnly")]
        public bool ReduceOnly { get; set; }

        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("positionSide")]
        public string PositionSide { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("stopPrice")]
        public decimal StopPrice { get; set; }

        /// <summary>
        /// Typed as string here, unlike the bool ClosePosition in CheckOrderBF, so code reading it
        /// must compare text rather than test a flag.
        /// </summary>
        [JsonProperty("closePosition")]
        public string ClosePosition { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("timeInForce")]
        public string TimeInForce { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("origType")]
        public string OrigType { get; set; }

        [JsonProperty("activatePrice")]
        public decimal ActivatePrice { get; set; }

        [JsonProperty("priceRate")]
        public decimal PriceRate { get; set; }

        [JsonProperty("updateTime")]
        public long UpdateTime { get; set; }

        [JsonProperty("workingType")]
        public string WorkingType { get; set; }

        [JsonProperty("priceProtect")]
        public bool PriceProtect { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        /// <summary>
        /// This is the only constructor and it takes parameters, so Newtonsoft.Json calls it when
        /// deserializing, matching JSON keys to parameter names. Every parameter is optional, so
        /// missing keys fall back to the defaults shown. closePosition has no parameter, so
        /// ClosePosition is filled through its setter after construction.
        /// </summary>
        public BatchOrdersResponse(
            string clientOrderId = null, decimal cumQty = 0m, decimal cumQuote = 0m, decimal executedQty = 0m,
            long orderId = 0, decimal avgPrice = 0m, decimal origQty = 0m, decimal price = 0m, bool reduceOnly = false,
            string side = null, string positionSide = null, string status = null, decimal stopPrice = 0m,
            string symbol = null, string timeInForce = null, string type = null, string origType = null,
            decimal activatePrice = 0m, decimal priceRate = 0m, long updateTime = 0, string workingType = null,
            bool priceProtect = false, int code = 0, string msg = null)
        {
            // Each argument is copied straight into its property with no checks, so a zero or null
            // here cannot be told apart from a key the JSON omitted.
            ClientOrderId = clientOrderId;
            CumQty = cumQty;
            CumQuote = cumQuote;
            ExecutedQty = executedQty;
            OrderId = orderId;
            AvgPrice = avgPrice;
            OrigQty = origQty;
            Price = price;
            ReduceOnly = reduceOnly;
            Side = side;
            PositionSide = positionSide;
            Status = status;
            StopPrice = stopPrice;
            Symbol = symbol;
            TimeInForce = timeInForce;
            Type = type;
            OrigType = origType;
            ActivatePrice = activatePrice;
            PriceRate = priceRate;
            UpdateTime = updateTime;
            WorkingType = workingType;
            PriceProtect = priceProtect;
            Code = code;
            Msg = msg;
        }
    }
    /// <summary>
    /// Reply to a leverage change. MaxNotionalValue is kept as a string, so it is not parsed into a
    /// number here.
    /// </summary>
    public class ChangeLeverageResponseBF
    {
        [JsonProperty("leverage")]
        public int Leverage { get; set; }

        [JsonProperty("maxNotionalValue")]
        public string MaxNotionalValue { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }
    }
    /// <summary>
    /// Reply to a margin-type change, holding only a code and a message.
    /// </summary>
    public class ChangeMarginTypeResponseBF
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }
    }
    /// <summary>
    /// Reply to a multi-assets mode change, with the same code and message shape as
    /// ChangeMarginTypeResponseBF.
    /// </summary>
    public class ChangeMultiAssetsModeBF
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }
    }
    /// <summary>
    /// Single flag from the position-mode query. A missing dualSidePosition key also reads as
    /// false, so false alone does not prove the key was present.
    /// </summary>
    public class GetPositionModeBFV1
    {
        [JsonProperty("dualSidePosition")]
        public bool DualSidePosition { get; set; }
    }
    /// <summary>
    /// Single flag from the multi-assets mode query. As with GetPositionModeBFV1, an absent key
    /// gives false.
    /// </summary>
    public class GetMultiAssetsModeBFV1
    {
        [JsonProperty("multiAssetsMargin")]
        public bool MultiAssetsMargin { get; set; }
    }
    /// <summary>
    /// Server time is kept as a long, the same type used for the other time fields such as
    /// UpdateTime and EventTime.
    /// </summary>
    public class ServerTimeBFV1
    {
        [JsonProperty("serverTime")]
        public long ServerTime { get; set; }
    }
    /// <summary>
    /// Status snapshot of one order. It has the implicit parameterless constructor, so
    /// Newtonsoft.Json sets each property through its setter. It has no Code or Msg, so an error
    /// body parsed into it just leaves every field at its default.
    /// </summary>
    public class CheckOrderBF
    {
        [JsonProperty("avgPrice")]
        public decimal AvgPrice { get; set; }

        [JsonProperty("clientOrderId")]
        public string ClientOrderId { get; set; }

        [JsonProperty("cumQuote")]
        public decimal CumQuote { get; set; }

        [JsonProperty("executedQty")]
        public decimal ExecutedQty { get; set; }

        [JsonProperty("orderId")]
        public long OrderId { get; set; }

        [JsonProperty("origQty")]
        public decimal OrigQty { get; set; }

        [JsonProperty("origType")]
        public string OrigType { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("reduceOnly")]
        public bool ReduceOnly { get; set; }

        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("positionSide")]
        public string PositionSide { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("stopPrice")]
        public decimal StopPrice { get; set; }

        [JsonProperty("closePosition")]
        public bool ClosePosition { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("time")]
        public long Time { get; set; }

        [JsonProperty("timeInForce")]
        public string TimeInForce { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("activatePrice")]
        public decimal ActivatePrice { get; set; }

        [JsonProperty("priceRate")]
        public decimal PriceRate { get; set; }

        [JsonProperty("updateTime")]
        public long UpdateTime { get; set; }

        [JsonProperty("workingType")]
        public string WorkingType { get; set; }

        [JsonProperty("priceProtect")]
        public bool PriceProtect { get; set; }
    }
    /// <summary>
    /// Generic code and message pair with the same shape as ChangeMarginTypeResponseBF and
    /// ChangeMultiAssetsModeBF, so a body of that shape can be read into any of the three.
    /// </summary>
    public class ErrorCodesBF
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }
    }
    /// <summary>
    /// Outgoing market-order request that is serialized, not parsed. Quantity is a string, so the
    /// caller fixes its exact decimal text before sending.
    /// </summary>
    public class JSONMarketOrderObject
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("quantity")]
        public string Quantity { get; set; }

        [JsonProperty("newClientOrderId")]
        public string NewClientOrderId { get; set; }

        [JsonProperty("newOrderRespType")]
        public string NewOrderRespType { get; set; }

        /// <summary>
        /// All six values are required and stored as given. With default serializer settings, a
        /// null argument is still written as a JSON null under its key.
        /// </summary>
        public JSONMarketOrderObject(string type, string symbol, string side, string quantity, string newClientOrderId, string newOrderRespType)
        {
            Type = type;
            Symbol = symbol;
            Side = side;
            Quantity = quantity;
            NewClientOrderId = newClientOrderId;
            NewOrderRespType = newOrderRespType;
        }
    }

    //User Stream
    public class MarginCallBF
    {
        /// <summary>
        /// The keys e and E differ only in case, and each is bound explicitly to its own property.
        /// EventType receives the text value and EventTime the long value.
        /// </summary>
        [JsonProperty("e")]
        public string EventType { get; set; }

        [JsonProperty("E")]
        public long EventTime { get; set; }

        [JsonProperty("cw")]
        public decimal CrossWalletBalance { get; set; }

        /// <summary>
        /// Per-position entries of the event. This is null if the key is absent and an empty array
        /// if the event lists no positions.
        /// </summary>
        [JsonProperty("p")]
        public PositionsOfMarginCall[] PosMarginCall { get; set; }
    }
    public class PositionsOfMarginCall
    {
        [JsonProperty("s")]
        public string Symbol { get; set; }

        [JsonProperty("ps")]
        public string PositionSide { get; set; }

        [JsonProperty("pa")]
        public decimal PositionAmount { get; set; }

        [JsonProperty("mt")]
        public string MarginType { get; set; }

        [JsonProperty("iw")]
        public decimal IsolatedWallet { get; set; }

        [JsonProperty("mp")]
        public decimal MarkPrice { get; set; }

        [JsonProperty("up")]
        public decimal UnrealizedPnL { get; set; }

        /// <summary>
        /// Left as a string, unlike the decimal fields around it, so no numeric parsing is done for
        /// this value.
        /// </summary>
        [JsonProperty("mm")]
        public string MaintenanceMarginRequired { get; set; }
    }
}
