/*
 * Holds one symbol's position as bindable state: mark and liquidation prices, margin type, an
 * auto-add flag and isolated margin, alongside entry price, amount, leverage and update time.
 * Every setter skips equal values; otherwise it stores the new value and raises PropertyChanged
 * with a name from StringTable. Nothing keeps the figures consistent with each other; for example,
 * UnRealizedProfit is not recomputed when MarkPrice changes.
 */
using System.ComponentModel;
using Localization;

namespace TradeTable.Models
{
    public class PositionsOneWayBF : INotifyPropertyChanged
    {
        private string _symbol;
        private string _positionSide;
        private decimal _entryPrice;
        private decimal _markPrice;
        private decimal _liquidationPrice;
        private decimal _unRealizedProfit;
        private decimal _positionAmt;
        private int _leverage;
        /// <summary>
        /// _marginTipe backs MarginType; it is a free string, and no set of allowed values is
        /// enforced here.
        /// </summary>
        private string _marginTipe;
        private bool _isAutoAddMargin;
        private decimal _isolatedMargin;
        private decimal _maxNotionalValue;
        private long _updateTime;

        public string Symbol { get { return _symbol; } set { if (_symbol == value) return; _symbol = value; OnPropertyChanged(StringTable.GetString162()); } }
        public string PositionSide { get { return _positionSide; } set { if (_positionSide == value) return; _positionSide = value; OnPropertyChanged(StringTable.GetString167()); } }
        public decimal EntryPrice { get { return _entryPrice; } set { if (_entryPrice == value) return; _entryPrice = value; OnPropertyChanged(StringTable.GetString165()); } }
        /// <summary>
        /// Mark and liquidation prices are independent stores. Setting MarkPrice to 50 and then to
        /// 50.0 raises only one event, because the two decimals compare equal.
        /// </summary>
        public decimal MarkPrice { get { return _markPrice; }set { if (_markPrice == value) return; _markPrice = value; OnPropertyChanged(StringTable.GetString169()); } }
        public decimal LiquidationPrice { get { return _liquidationPrice; }set { if (_liquidationPrice == value) return; _liquidationPrice = value; OnPropertyChanged(StringTable.GetString170()); } }
        public decimal UnRealizedProfit { get { return _unRealizedProfit; }set { if (_unRealizedProfit == value) return; _unRealizedProfit = value; OnPropertyChanged(StringTable.GetString135()); } }
        public decimal PositionAmt { get { return _positionAmt; } set { if (_positionAmt == value)return; _positionAmt = value; OnPropertyChanged(StringTable.GetString168()); } }
        public int Leverage { get { return _leverage; } set { if (_leverage == value) return; _leverage = value; OnPropertyChanged(StringTable.GetString163()); } }
        public string MarginType { get { return _marginTipe; }set { if (_marginTipe == value) return; _marginTipe = value; OnPropertyChanged(StringTable.GetString171()); } }
        /// <summary>
        /// The flag is false until first set, so setting false on a new instance raises no event.
        /// </summary>
        public bool IsAutoAddMargin { get { return _isAutoAddMargin; }set { if (_isAutoAddMargin == value) return; _isAutoAddMargin = value; OnPropertyChanged(StringTable.GetString172()); } }
        public decimal IsolatedMargin { get { return _isolatedMargin; }set { if (_isolatedMargin == value) return; _isolatedMargin = value; OnPropertyChanged(StringTable.GetString164()); } }
        /// <summary>
        /// The order is guard, store, then notify: the field must be written before
        /// OnPropertyChanged so that handlers reading MaxNotionalValue see the new value.
        /// </summary>
        public decimal MaxNotionalValue { get { return _maxNotionalValue; }set { if (_maxNotionalValue == value) return;_maxNotionalValue = value;OnPropertyChanged(StringTable.GetString173()); } }
        public long UpdateTime { get { return _updateTime; }set { if (_updateTime == value) return; _updateTime = value; OnPropertyChanged(StringTable.GetString146()); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Handlers run synchronously; with no subscribers the null-conditional invoke does
        /// nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
