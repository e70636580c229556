/*
 * Holds one waiting time as a long and raises PropertyChanged only when a different value is
 * assigned; the unit of the number is not set here.
 */
using Localization;
using System.ComponentModel;

namespace TradeTable.Models
{
    public class WaitTime : INotifyPropertyChanged
    {
        private long _WaitingTime;

        public long WaitingTime
        {
            get { return _WaitingTime; }
            set
            {
                if (_WaitingTime == value)
                {
                    return;
                }

                // There is no range check, so zero or negative values are stored and announced
                // like any other value.
                _WaitingTime = value;
                OnPropertyChanged(StringTable.GetString206());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
