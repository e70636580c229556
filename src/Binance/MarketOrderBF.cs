/*
 * Holds the fields of a market order as plain strings with lower-case names and no serializer
 * attributes, so a name-based serializer takes the property names as they stand.
 */
namespace TradeTable.Binance
{
    #region MARKET ORDER

    public class MarketOrderBF
    {
        private string _symbol;
        private string _side;
        private string _quantity;
        private string _newClientOrderId;

        public string symbol
        {
            get { return _symbol; }
            set
            {
                _symbol = value;
            }
        }
        public string side
        {
            get { return _side; }
            set
            {
                _side = value;
            }
        }
        /// <summary>
        /// Quantity is text, not a number, so its exact digits are whatever the caller formats;
        /// nothing here checks or rounds it.
        /// </summary>
        public string quantity
        {
            get { return _quantity; }
            set
            {
                _quantity = value;
            }
        }
        public string newClientOrderId
        {
            get { return _newClientOrderId; }
            set
            {
                _newClientOrderId = value;
            }
        }
    }
    #endregion
}
