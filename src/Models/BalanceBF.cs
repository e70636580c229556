/*
 * Holds one balance record as six bindable values and tells listeners through PropertyChanged
 * whenever a setter stores a different value. Each setter compares first and returns early on an
 * equal value, so repeated assignments of the same figure raise no event. The name sent with each
 * event comes from a StringTable call rather than from the property itself.
 */
using Localization;
using System.ComponentModel;

namespace TradeTable.Models
{
    public class BalanceBF : INotifyPropertyChanged
    {
        /// <summary>
        /// This value is kept as text rather than a number, so equality is by characters: assigning
        /// "1.0" over "1.00" counts as a change and raises the event.
        /// </summary>
        private string _AssetBalance;
        private decimal _TotalBalance;
        private decimal _AvailableBalance;
        private decimal _MaxWithdrawAmount;
        private decimal _CrossUnPnl;
        private long _UpdateTime;

        public string AssetBalance
        {
            get { return _AssetBalance; }
            set
            {
                if (_AssetBalance == value)
                {
                    return;
                }
                _AssetBalance = value;
                OnPropertyChanged(StringTable.GetString207());
            }
        }

        public decimal TotalBalance
        {
            get { return _TotalBalance; }
            set
            {
                // Decimal equality ignores trailing zeros, so assigning 1.00m over a stored 1.0m
                // returns here and keeps 1.0m, along with its scale for display.
                if (_TotalBalance == value)
                {
                    return;
                }
                _TotalBalance = value;
                OnPropertyChanged(StringTable.GetString134());
            }
        }

        public decimal AvailableBalance
        {
            get { return _AvailableBalance; }
            set
            {
                if (_AvailableBalance == value)
                {
                    return;
                }
                _AvailableBalance = value;
                OnPropertyChanged(StringTable.GetString143());
            }
        }

        public decimal MaxWithdrawAmount
        {
            get { return _MaxWithdrawAmount; }
            set
            {
                if (_MaxWithdrawAmount == value)
                {
                    return;
                }
                _MaxWithdrawAmount = value;
                OnPropertyChanged(StringTable.GetString144());
            }
        }

        public decimal CrossUnPnl
        {
            get { return _CrossUnPnl; }
            set
            {
                if (_CrossUnPnl == value)
                {
                    return;
                }
                _CrossUnPnl = value;
                OnPropertyChanged(StringTable.GetString142());
            }
        }

        public long UpdateTime
        {
            get { return _UpdateTime; }
            set
            {
                if (_UpdateTime == value)
                {
                    return;
                }
                _UpdateTime = value;
                OnPropertyChanged(StringTable.GetString146());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call reads the event once, so with no subscribers nothing is raised
        /// and no null error occurs.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
