/*
 * Wraps a single Detected flag that notifies listeners only when it flips between true and false;
 * assigning the current value again raises nothing.
 */
using Localization;
using System.ComponentModel;

namespace TradeTable.Models
{
    public class TradingFails : INotifyPropertyChanged
    {
        /// <summary>
        /// The flag starts false, the default for bool, until the setter changes it.
        /// </summary>
        private bool _Detected;

        public bool Detected
        {
            get { return _Detected; }
            set
            {
                if (_Detected == value)
                {
                    return;
                }
                _Detected = value;
                OnPropertyChanged(StringTable.GetString205());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
