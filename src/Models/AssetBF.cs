/*
 * Holds one asset's balance and margin figures as bindable properties. Each setter stores the new
 * value and raises PropertyChanged, with a name fetched from StringTable, but only when the value
 * differs from the current one, so a bound view refreshes once per real change. No property is
 * derived from another. Callers must set each figure themselves, and nothing here checks or
 * computes any value.
 */
using System.ComponentModel;
using Localization;

namespace TradeTable.Models
{
    public class AssetBF : INotifyPropertyChanged
    {
        /// <summary>
        /// These are backing fields, and each is read and written only through its matching
        /// property below, so writing a field directly would skip the change event.
        /// </summary>
        private string _assetName;
        private decimal _walletBalance;
        private decimal _unRealizedProfit;
        private decimal _marginBalance;
        private decimal _maintMargin;
        private decimal _initialMargin;
        private decimal _positionInitialMargin;
        private decimal _openOrderInitialMargin;
        private decimal _crossWalletBalance;
        private decimal _crossUnRealizedPnL;
        private decimal _availableBalance;
        private decimal _maxWithdrawAmount;
        private bool _maginAvailable;
        private long _updateTime;

        /// <summary>
        /// The guard compares with ==, which for strings is ordinal by value, so assigning an equal
        /// string, or null over null, raises nothing. For decimals it ignores scale, so setting
        /// 1.00 over a stored 1.0 keeps 1.0 and raises no event.
        /// </summary>
        public string AssetName { get { return _assetName; }set { if (_assetName == value) return; _assetName = value;OnPropertyChanged(StringTable.GetString133()); } }
        public decimal WalletBalance { get { return _walletBalance; } set { if (_walletBalance == value) return; _walletBalance = value; OnPropertyChanged(StringTable.GetString134()); } }
        public decimal UnRealizedProfit { get { return _unRealizedProfit; } set { if (_unRealizedProfit == value) return; _unRealizedProfit = value; OnPropertyChanged(StringTable.GetString135()); } }
        public decimal MarginBalance { get { return _marginBalance; } set { if (_marginBalance == value) return; _marginBalance = value; OnPropertyChanged(StringTable.GetString136()); } }
        public decimal MaintMargin { get { return _maintMargin; } set { if (_maintMargin == value) return; _maintMargin = value; OnPropertyChanged(StringTable.GetString137()); } }
        public decimal InitialMargin { get { return _initialMargin; } set { if (_initialMargin == value) return; _initialMargin = value; OnPropertyChanged(StringTable.GetString138()); } }
        public decimal PositionInitialMargin { get { return _positionInitialMargin; } set { if (_positionInitialMargin == value) return; _positionInitialMargin = value; OnPropertyChanged(StringTable.GetString139()); } }
        public decimal OpenOrderInitialMargin { get { return _openOrderInitialMargin; } set { if (_openOrderInitialMargin == value) return; _openOrderInitialMargin = value; OnPropertyChanged(StringTable.GetString140()); } }
        public decimal CrossWalletBalance { get { return _crossWalletBalance; } set { if (_crossWalletBalance == value) return; _crossWalletBalance = value; OnPropertyChanged(StringTable.GetString141()); } }
        public decimal CrossUnPnl { get { return _crossUnRealizedPnL; } set { if (_crossUnRealizedPnL == value) return; _crossUnRealizedPnL = value; OnPropertyChanged(StringTable.GetString142()); } }
        public decimal AvailableBalance { get { return _availableBalance; } set { if (_availableBalance == value) return; _availableBalance = value; OnPropertyChanged(StringTable.GetString143()); } }
        public decimal MaxWithdrawAmount { get { return _maxWithdrawAmount; } set { if (_maxWithdrawAmount == value) return; _maxWithdrawAmount = value; OnPropertyChanged(StringTable.GetString144()); } }
        public bool MarginAvailable { get { return _maginAvailable; } set { if (_maginAvailable == value) return; _maginAvailable = value; OnPropertyChanged(StringTable.GetString145()); } }
        /// <summary>
        /// UpdateTime is a raw long stored as given; nothing here converts or orders it, so any
        /// value different from the current one replaces it.
        /// </summary>
        public long UpdateTime { get { return _updateTime; }set { if (_updateTime == value) return; _updateTime = value; OnPropertyChanged(StringTable.GetString146()); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event synchronously on the caller's thread, so subscribers run before the
        /// setter returns. The empty default name is, by binding convention, read as "all
        /// properties changed". The null-conditional invoke makes the call a no-op when nobody has
        /// subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
