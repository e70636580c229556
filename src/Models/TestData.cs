/*
 * Holds a numbered pair of ask and bid prices that raise PropertyChanged when either value
 * actually changes; equal assignments return before the event is raised.
 */
using Localization;
using System.ComponentModel;

namespace TradeTable.Models
{
    public class TestData : INotifyPropertyChanged
    {
        private int _Num;
        private decimal _AskPrice;
        private decimal _BidPrice;

        public int Num
        {
            get { return _Num; }
            set
            {
                if (_Num == value)
                {
                    return;
                }

                _Num = value;
                // This is the same StringTable call as FuturesSettings.Num.
                OnPropertyChanged(StringTable.GetString208());
            }
        }

        public decimal AskPrice
        {
            get { return _AskPrice; }
            set
            {
                // Decimal comparison treats 100.5m and 100.50m as equal, so that assignment raises
                // nothing and the old scale stays.
                if (_AskPrice == value)
                {
                    return;
                }

                _AskPrice = value;
                OnPropertyChanged(StringTable.GetString150());
            }
        }

        public decimal BidPrice
        {
            get { return _BidPrice; }
            set
            {
                if (_BidPrice == value)
                {
                    return;
                }

                _BidPrice = value;
                OnPropertyChanged(StringTable.GetString151());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers, the null-conditional call does nothing, so prices can be set before
        /// any binding without raising an error.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
