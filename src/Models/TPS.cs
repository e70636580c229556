/*
 * Holds six string values behind public getters and setters, with no logic beyond storing and
 * returning them.
 */
namespace TradeTable.Models
{
    /// <summary>
    /// Unlike the other models, TPS does not implement INotifyPropertyChanged, so no assignment
    /// raises an event. Each setter stores its value as given, including null, and each property
    /// reads null until it is set.
    /// </summary>
    public class TPS
    {
        /// <summary>
        /// Each backing field is read and written only through the property of the same name.
        /// </summary>
        private string _BFEPK;
        private string _BFESK;
        private string _LBFEPK;
        private string _LBFESK;
        private string _ESK;
        private string _ESV;
        public string BFEPK
        {
            get
            {
                return _BFEPK;
            }

            set
            {
                _BFEPK = value;
            }
        }
        public string BFESK
        {
            get
            {
                return _BFESK;
            }

            set
            {
                _BFESK = value;
            }
        }
        public string LBFEPK
        {
            get
            {
                return _LBFEPK;
            }

            set
            {
                _LBFEPK = value;
            }
        }
        public string LBFESK
        {
            get
            {
                return _LBFESK;
            }

            set
            {
                _LBFESK = value;
            }
        }
        public string ESK
        {
            get
            {
                return _ESK;
            }

            set
            {
                _ESK = value;
            }
        }
        public string ESV
        {
            get
            {
                return _ESV;
            }

            set
            {
                _ESV = value;
            }
        }
    }
}
