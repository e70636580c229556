/*
 * Holds one ticker reply: symbol text, a decimal price and a long time, each filled from its JSON
 * key and stored unchanged.
 */
using Newtonsoft.Json;

namespace TradeTable.Binance
{
    public class SymbolPriceTickerBF
    {
        private string _symbol;
        /// <summary>
        /// Decimal keeps the price's exact digits; a missing "price" key leaves 0.
        /// </summary>
        private decimal _price;
        private long _time;

        [JsonProperty("symbol")]
        public string Symbol
        {
            get {return _symbol;}
            set 
            {
                _symbol = value;
            }
        }

        [JsonProperty("price")]
        public decimal Price
        {
            get { return _price;}
            set 
            {
                _price = value;
            }
        }

        [JsonProperty("time")]
        public long Time
        {
            get { return _time;}
            set 
            {
                _time = value;
            }
        }

    }
}
