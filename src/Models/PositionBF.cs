/*
 * Holds one symbol's position as bindable state: margins, unrealized profit, leverage, isolation
 * flag, entry price, notional cap, side, amount and update time. Each setter ignores a value equal
 * to the current one; otherwise it stores the value and raises PropertyChanged with a name from
 * StringTable, so listeners see one event per real change. Values are kept as given, and none is
 * derived from another or range-checked here.
 */
using System.ComponentModel;
using Localization;

namespace TradeTable.Models
{
    public class PositionBF : INotifyPropertyChanged
    {
        private string _symbol;
        private decimal _initialMargin;
        private decimal _maintMargin;
        private decimal _unRealizedProfit;
        private decimal _positionInitialMargin;
        private decimal _openOrderInitialMargin;
        private int _leverage;
        private bool _isolated;
        private decimal _entryPrice;
        private decimal _maxNotional;
        private string _positionSide;
        /// <summary>
        /// No sign rule is applied to _positionAmt here; whatever sign the caller sets, including
        /// zero, is stored and notified like any other change.
        /// </summary>
        private decimal _positionAmt;
        private long _updateTime;

        public string Symbol { get { return _symbol; } set { if (_symbol == value) return; _symbol = value; OnPropertyChanged(StringTable.GetString162()); } }
        public decimal InitialMargin { get { return _initialMargin; } set { if (_initialMargin == value) return; _initialMargin = value; OnPropertyChanged(StringTable.GetString138()); } }
        public decimal MaintMargin { get { return _maintMargin; } set { if (_maintMargin == value) return; _maintMargin = value; OnPropertyChanged(StringTable.GetString137()); } }
        public decimal UnRealizedProfit { get { return _unRealizedProfit; } set { if (_unRealizedProfit == value) return; _unRealizedProfit = value; OnPropertyChanged(StringTable.GetString135()); } }
        public decimal PositionInitialMargin { get { return _positionInitialMargin; } set { if (_positionInitialMargin == value) return; _positionInitialMargin = value; OnPropertyChanged(StringTable.GetString139()); } }
        public decimal OpenOrderInitialMargin { get { return _openOrderInitialMargin; } set { if (_openOrderInitialMargin == value) return; _openOrderInitialMargin = value; OnPropertyChanged(StringTable.GetString140()); } }
        /// <summary>
        /// Leverage is an int with no bounds check, so zero or a negative value is stored and
        /// raises the event like any other.
        /// </summary>
        public int Leverage { get { return _leverage; } set { if (_leverage == value) return; _leverage = value; OnPropertyChanged(StringTable.GetString163()); } }
        public bool Isolated { get { return _isolated; } set { if (_isolated == value) return; _isolated = value; OnPropertyChanged(StringTable.GetString164()); } }
        public decimal EntryPrice { get { return _entryPrice; } set { if (_entryPrice == value) return; _entryPrice = value; OnPropertyChanged(StringTable.GetString165()); } }
        public decimal MaxNotional { get { return _maxNotional; } set { if (_maxNotional == value) return; _maxNotional = value; OnPropertyChanged(StringTable.GetString166()); } }
        /// <summary>
        /// PositionSide is compared with string ==, which is case-sensitive, so a change in letter
        /// case alone counts as a change and raises the event.
        /// </summary>
        public string PositionSide { get { return _positionSide; } set { if (_positionSide == value) return; _positionSide = value; OnPropertyChanged(StringTable.GetString167()); } }
        public decimal PositionAmt { get { return _positionAmt; } set { if (_positionAmt == value) return; _positionAmt = value; OnPropertyChanged(StringTable.GetString168()); } }
        public long UpdateTime { get { return _updateTime; } set { if (_updateTime == value) return; _updateTime = value; OnPropertyChanged(StringTable.GetString146()); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called from every setter after the field is written, so a handler that reads the
        /// property already sees the new value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
