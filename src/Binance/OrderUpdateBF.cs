/*
 * Maps a JSON order-update message onto two classes. OrderUpdateBF reads the outer single-letter
 * keys, and Json.NET fills the nested object under its "o" key into an OrderData. Many keys differ
 * only by letter case ("s"/"S", "x"/"X", "l"/"L", "n"/"N", "ap"/"AP"); Json.NET tries an
 * exact-case match before a case-insensitive one, so each key of a pair lands in its own property.
 * Prices and quantities are decimal, ids and times are long, and each setter only stores its
 * value. Keys missing from the message leave value-type properties at 0 or false, which reads the
 * same as a real zero.
 */
using Newtonsoft.Json;

namespace TradeTable.Binance
{
    /// <summary>
    /// Outer envelope. Order stays null when the message has no "o" object, so callers must check
    /// it before reading order fields.
    /// </summary>
    public class OrderUpdateBF
    {
        private string _eventType;
        private long _eventTime;
        private long _transactionTime;
        private OrderData _order;

        [JsonProperty("e")]
        public string EventType
        {
            get { return _eventType; }
            set
            {
                _eventType = value;
            }
        }
        /// <summary>
        /// Key "E" sits beside "e" on EventType; exact-case matching keeps the number here and the
        /// text there.
        /// </summary>
        [JsonProperty("E")]
        public long EventTime
        {
            get { return _eventTime; }
            set
            {
                _eventTime = value;
            }
        }
        /// <summary>
        /// This "T" and OrderData's "T" live at different nesting levels, so they never compete for
        /// the same value.
        /// </summary>
        [JsonProperty("T")]
        public long TransactionTime
        {
            get { return _transactionTime;}
            set
            {
                _transactionTime = value;
            }
        }
        /// <summary>
        /// Here "o" is a whole object, while inside OrderData the same letter is the string
        /// OrderType. This works because each class matches keys only against its own properties.
        /// </summary>
        [JsonProperty("o")]
        public OrderData Order
        {
            get { return _order;}
            set
            {
                _order = value;
            }
        }

    }

    /// <summary>
    /// Holds the fields of one order event, filled from the object under OrderUpdateBF's "o" key.
    /// </summary>
    public class OrderData
    {
        private string _symbol;
        private string _clientOrderId;
        private string _side;
        private string _orderType;
        private string _timeInForce;
        /// <summary>
        /// Quantities and prices use decimal, so values like 0.001 keep their exact digits.
        /// Json.NET accepts them as JSON numbers or as numeric strings.
        /// </summary>
        private decimal _originalQuantity;
        private decimal _originalPrice;
        private decimal _averagePrice;
        private decimal _stopPrice;
        private string _executionType;
        private string _orderStatus;
        private long _orderId;
        private decimal _lastFilledQuantity;
        private decimal _filledAccumulatedQuantity;
        private decimal _lastFilledPrice;
        private string _commissionAsset;
        private decimal _commission;
        private long _orderTradeTime;
        private long _tradeId;
        private decimal _bidsNotional;
        private decimal _askNotional;
        private bool _makerSide;
        private bool _reduceOnly;
        private string _stopPriceWorkingType;
        private string _originalOrderType;
        private string _positionSide;
        private bool _closeAll;
        private decimal _activationPrice;
        private string _callbackRate;
        private string _realizedProfit;



        [JsonProperty("s")]
        public string Symbol
        {
            get { return _symbol; }
            set
            {
                _symbol = value;
            }
        }
        [JsonProperty("c")]
        public string ClientOrderId
        {
            get { return _clientOrderId; }
            set
            {
                _clientOrderId = value;
            }
        }
        /// <summary>
        /// Upper-case "S" is the side; lower-case "s" above is the symbol. If either attribute were
        /// removed, the other key could fall into the wrong property through the case-insensitive
        /// fallback.
        /// </summary>
        [JsonProperty("S")]
        public string Side
        {
            get { return _side; }
            set
            {
                _side = value;
            }
        }
        [JsonProperty("o")]
        public string OrderType
        {
            get { return _orderType; }
            set
            {
                _orderType = value;
            }
        }
        [JsonProperty("f")]
        public string TimeInForce
        {
            get { return _timeInForce; }
            set
            {
                _timeInForce = value;
            }
        }
        [JsonProperty("q")]
        public decimal OriginalQuantity
        {
            get { return _originalQuantity; }
            set
            {
                _originalQuantity = value;
            }
        }
        [JsonProperty("p")]
        public decimal OriginalPrice
        {
            get { return _originalPrice;}
            set
            {
                _originalPrice = value;
            }
        }
        [JsonProperty("ap")]
        public decimal AveragePrice
        {
            get { return _averagePrice;}
            set
            {
                _averagePrice = value;
            }
        }
        [JsonProperty("sp")]
        public decimal StopPrice
        {
            get { return _stopPrice; }
            set
            {
                _stopPrice = value;
            }
        }
        [JsonProperty("x")]
        public string ExecutionType
        {
            get { return _executionType; }
            set
            {
                _executionType = value;
            }
        }
        /// <summary>
        /// Upper-case "X" is the order status and lower-case "x" the execution type; both
        /// attributes must stay as they are so that exact-case matching sorts the two keys.
        /// </summary>
        [JsonProperty("X")]
        public string OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                _orderStatus = value;
            }
        }
        [JsonProperty("i")]
        public long OrderId
        {
            get { return _orderId;}
            set
            {
                _orderId = value;
            }
        }
        [JsonProperty("l")]
        public decimal LastFilledQuantity
        {
            get { return _lastFilledQuantity; }
            set
            {
                _lastFilledQuantity= value;
            }
        }
        [JsonProperty("z")]
        public decimal FilledAccumulatedQuantity
        {
            get { return _filledAccumulatedQuantity; }
            set
            {
                _filledAccumulatedQuantity = value;
            }
        }
        /// <summary>
        /// "L" pairs with "l" above and, like that pair, relies on exact-case matching. "L" is a
        /// price while "l" is a quantity, so a mix-up would not show as a type error.
        /// </summary>
        [JsonProperty("L")]
        public decimal LastFilledPrice
        {
            get { return _lastFilledPrice; }
            set
            {
                _lastFilledPrice = value;
            }
        }
        [JsonProperty("N")]
        public string CommissionAsset
        {
            get { return _commissionAsset; }
            set
            {
                _commissionAsset = value;
            }
        }
        /// <summary>
        /// Lower-case "n" is a decimal amount while "N" is text, so a swap would fail to parse a
        /// non-numeric asset string rather than pass silently.
        /// </summary>
        [JsonProperty("n")]
        public decimal Commission
        {
            get { return _commission; }
            set
            {
                _commission = value;
            }
        }
        [JsonProperty("T")]
        public long OrderTradeTime
        {
            get { return _orderTradeTime; }
            set
            {
                _orderTradeTime = value;
            }
        }
        /// <summary>
        /// The trade id is stored as a long, since ids on busy pairs pass the Int32 range.
        /// </summary>
        [JsonProperty("t")]
        public long TradeId
        {
            get { return _tradeId; }
            set
            {
                _tradeId = value;
            }
        }
        [JsonProperty("b")]
        public decimal BidsNotional
        {
            get { return _bidsNotional; }
            set
            {
                _bidsNotional = value;
            }
        }
        [JsonProperty("a")]
        public decimal AskNotional
        {
            get { return _askNotional; }
            set
            {
                _askNotional = value;
            }
        }
        /// <summary>
        /// A JSON true or false fills this; a missing key leaves false, the same as an explicit
        /// false.
        /// </summary>
        [JsonProperty("m")]
        public bool MakerSide
        {
            get { return _makerSide; }
            set
            {
                 _makerSide = value;
            }
        }
        [JsonProperty("R")]
        public bool ReduceOnly
        {
            get { return _reduceOnly; }
            set
            {
                _reduceOnly = value;
            }
        }
        [JsonProperty("wt")]
        public string StopPriceWorkingType
        {
            get { return _stopPriceWorkingType; }
            set
            {
                _stopPriceWorkingType = value;
            }
        }
        [JsonProperty("ot")]
        public string OriginalOrderType
        {
            get { return _originalOrderType; }
            set
            {
                _originalOrderType = value;
            }
        }
        [JsonProperty("ps")]
        public string PositionSide
        {
            get { return _positionSide; }
            set
            {
                _positionSide = value;
            }
        }
        [JsonProperty("cp")]
        public bool CloseAll
        {
            get { return _closeAll; }
            set
            {
                _closeAll = value;
            }
        }
        /// <summary>
        /// Upper-case "AP" stands apart from lower-case "ap" on AveragePrice; exact-case matching
        /// keeps the two decimals from swapping.
        /// </summary>
        [JsonProperty("AP")]
        public decimal ActivationPrice
        {
            get { return _activationPrice; }
            set
            {
                _activationPrice = value;
            }
        }
        /// <summary>
        /// CallbackRate and RealizedProfit stay strings, so no numeric parsing happens on read and
        /// callers must convert them before any arithmetic.
        /// </summary>
        [JsonProperty("cr")]
        public string CallbackRate
        {
            get { return _callbackRate; }
            set
            {
                _callbackRate = value;
            }
        }
        [JsonProperty("rp")]
        public string RealizedProfit
        {
            get { return _realizedProfit; }
            set
            {
                _realizedProfit = value;
            }
        }

    }
}
