/*
 * Receives a JSON reply describing a newly placed order, with each camel-case key mapped by
 * attribute onto a property of the same name. Quantities and prices are decimal, the order id and
 * update time are long, ReduceOnly and PriceProtect are bool, and ClosePosition is kept as a
 * string. Setters only store into their fields. Keys absent from the reply leave numbers at 0,
 * bools at false and strings null.
 */
using System;
using Newtonsoft.Json;

namespace TradeTable.Binance
{
    #region Post New Order

    public class PostNewOrderResponseBF
    {
        private string _clientOrderId;
        /// <summary>
        /// Decimal keeps the exact digits of quantities and amounts, whether the reply writes them
        /// as JSON numbers or as numeric strings.
        /// </summary>
        private decimal _cumQty;
        private decimal _cumQuote;
        private decimal _executedQty;
        /// <summary>
        /// The order id is numeric here, while ClientOrderId above is text, so the two cannot be
        /// compared directly.
        /// </summary>
        private long _orderId;
        private decimal _avgPrice;
        private decimal _origQty;
        private decimal _price;
        private bool _reduceOnly;
        private string _side;
        private string _positionSide;
        private string _status;
        private decimal _stopPrice;
        /// <summary>
        /// Unlike ReduceOnly and PriceProtect, this flag is a string, so callers compare its text
        /// rather than test a bool.
        /// </summary>
        private string _closePosition;
        private string _symbol;
        private string _timeInForce;
        private string _type;
        private string _origType;
        private long _updateTime;
        private string _workingType;
        private bool  _priceProtect;

        /// <summary>
        /// ClientOrderId comes back as text; nothing here generates or checks it.
        /// </summary>
        [JsonProperty("clientOrderId")]
        public string ClientOrderId
        {
            get { return _clientOrderId;}
            set
            {
                _clientOrderId = value;
            }
        }

        [JsonProperty("cumQty")]
        public decimal CumQty
        {
            get { return _cumQty; }
            set
            {
                _cumQty= value;
            }
        }


        [JsonProperty("cumQuote")]
        public decimal CumQuote
        {
            get { return _cumQuote;}
            set
            {
                _cumQuote = value;
            }
        }

        [JsonProperty("executedQty")]
        public decimal ExecutedQty
        {
            get { return _executedQty;}
            set
            {
                _executedQty = value;
            }
        }

        [JsonProperty("orderId")]
        public long OrderId
        {
            get { return _orderId;}
            set
            {
                 _orderId = value;
            }
        }

        [JsonProperty("avgPrice")]
        public decimal AvgPrice
        {
            get { return _avgPrice;}
            set
            {
                _avgPrice = value;
            }
        }

        [JsonProperty("origQty")]
        public decimal OrigQty
        {
            get { return _origQty;}
            set
            {
                _origQty = value;
            }
        }

        /// <summary>
        /// Price and AvgPrice are separate values. A missing key leaves either at 0, so a zero here
        /// cannot be told apart from an absent field.
        /// </summary>
        [JsonProperty("price")]
        public decimal Price
        {
            get {return _price;}
            set
            {
                _price = value;
            }
        }

        [JsonProperty("reduceOnly")]
        public bool ReduceOnly
        {
            get { return _reduceOnly;}
            set
            {
                _reduceOnly = value;
            }
        }

        [JsonProperty("side")]
        public string Side
        {
            get { return _side;}
            set
            {
                _side = value;
            }
        }

        [JsonProperty("positionSide")]
        public string PositionSide
        {
            get { return _positionSide;}
            set
            {
                _positionSide = value;
            }
        }

        /// <summary>
        /// Status is free text, so a status value not seen before still deserializes without error.
        /// </summary>
        [JsonProperty("status")]
        public string Status
        {
            get { return _status;}
            set
            {
                _status = value;
            }
        }

        [JsonProperty("stopPrice")]
        public decimal StopPrice 
        {
            get { return _stopPrice;}
            set
            {
                _stopPrice = value;
            }
        }

        [JsonProperty("closePosition")]
        public string ClosePosition
        {
            get { return _closePosition;}
            set
            {
                _closePosition = value;
            }
        }

        [JsonProperty("symbol")]
        public string Symbol
        {
            get { return _symbol;}
            set
            {
                _symbol = value;
            }
        }

        [JsonProperty("timeInForce")]
        public string TimeInForce
        {
            get { return _timeInForce;}
            set
            {
                _timeInForce = value;
            }
        }

        /// <summary>
        /// Type and OrigType are both kept as plain strings, so nothing ties them to a fixed set of
        /// order types.
        /// </summary>
        [JsonProperty("type")]
        public string Type
        {
            get { return _type;}
            set
            {
                _type = value;
            }
        }

        [JsonProperty("origType")]
        public string OrigType
        {
            get { return _origType;}
            set
            {
                _origType = value;
            }
        }
        
        /// <summary>
        /// A missing updateTime leaves 0, which reads as a real timestamp unless callers treat zero
        /// as absent.
        /// </summary>
        [JsonProperty("updateTime")]
        public long UpdateTime
        {
            get { return _updateTime;}
            set
            {
                _updateTime = value;
            }
        }

        /// <summary>
        /// workingType stays text, with no parsing or validation on read.
        /// </summary>
        [JsonProperty("workingType")]
        public string WorkingType
        {
            get { return _workingType;}
            set
            {
                _workingType= value;
            }
        }

        [JsonProperty("priceProtect")]
        public bool PriceProtect
        {
            get { return _priceProtect;}
            set
            {
                _priceProtect = value;
            }
        }
    }
    #endregion
}
