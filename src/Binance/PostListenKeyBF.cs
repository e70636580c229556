/*
 * Holds the one "listenKey" string from a JSON reply; it stays null when the reply lacks that key.
 */
using Newtonsoft.Json;

namespace TradeTable.Binance
{
    #region LISTEN KEY

    public class PostListenKeyBF
    {
        private string _listenKey;

        [JsonProperty("listenKey")]
        public string ListenKey
        {
            get { return _listenKey; }
            set
            {
                _listenKey = value;
            }
        }
    }

    #endregion
}
