/*
 * Holds one line of a grouped position as bindable state: GroupId and LineId, quantity, prices,
 * profit, stop and take-profit levels, and two flags. Most setters store the value and raise
 * PropertyChanged, with a name from StringTable, only on a real change. Symbol, Side and
 * EntryPrice only store, and ClientOrderId is a plain field, so changing any of those four
 * notifies no listener.
 */
using System.ComponentModel;
using Localization;

namespace TradeTable.Models
{
    public class ErrSinglePosition : INotifyPropertyChanged
    {
        private int _groupId;
        private int _lineId;
        private string _symbol;
        private decimal _qty;
        /// <summary>
        /// This is a public field, not a property, so it has no change event, and binding
        /// frameworks that look up properties will not see it.
        /// </summary>
        public long ClientOrderId;
        private string _side;
        private decimal _entryPrice;
        private decimal _askPrice;
        private decimal _bidPrice;
        private decimal _pnL;
        private decimal _stopLoss;
        private decimal _takeProfit;
        private bool _enable;
        private bool _closeByMarket;

        public int GroupId { get { return _groupId; } set { if (_groupId == value) return; _groupId = value; OnPropertyChanged(StringTable.GetString147()); } }
        public int LineId { get { return _lineId; } set { if (_lineId == value) return; _lineId = value; OnPropertyChanged(StringTable.GetString148()); } }
        /// <summary>
        /// A plain store with no equality check and no event, so a view bound to Symbol shows a new
        /// value only after some other refresh.
        /// </summary>
        public string Symbol { get { return _symbol; } set { _symbol = value; } }
        public decimal Qty { get { return _qty; }set { if (_qty == value) return; _qty = value; OnPropertyChanged(StringTable.GetString149()); } }
        public string Side { get { return _side; } set { _side = value; } }
        public decimal EntryPrice { get { return _entryPrice; }set { _entryPrice = value; } }
        public decimal AskPrice
        {
            get { return _askPrice; }
            set
            {
                // The early return stops repeated price ticks with the same value from raising
                // events. For decimals 100.0 equals 100.00, so a tick that differs only in scale
                // is dropped and the old scale stays.
                if (_askPrice == value) return;
                _askPrice = value;
                OnPropertyChanged(StringTable.GetString150());
            }
        }

        public decimal BidPrice
        {
            get { return _bidPrice; }
            set
            {
                if (_bidPrice == value) return;
                _bidPrice = value;
                OnPropertyChanged(StringTable.GetString151());
            }
        }

        /// <summary>
        /// PnL is stored as given; nothing here recomputes it from EntryPrice, AskPrice, BidPrice
        /// or Qty, so the caller must set it again after prices change.
        /// </summary>
        public decimal PnL
        {
            get { return _pnL; }
            set
            {
                if (_pnL == value) return;
                _pnL = value;
                OnPropertyChanged(StringTable.GetString152());
            }
        }

        public decimal StopLoss
        {
            get { return _stopLoss; }
            set
            {
                if (_stopLoss == value) return;
                _stopLoss = value;
                OnPropertyChanged(StringTable.GetString153());
            }
        }

        public decimal TakeProfit
        {
            get { return _takeProfit; }
            set
            {
                if (_takeProfit == value) return;
                _takeProfit = value;
                OnPropertyChanged(StringTable.GetString154());
            }
        }

        public bool Enable
        {
            get { return _enable; }
            set
            {
                if (_enable == value) return;
                _enable = value;
                OnPropertyChanged(StringTable.GetString155());
            }
        }

        public bool CloseByMarket
        {
            get { return _closeByMarket; }
            set { if (_closeByMarket == value) return; _closeByMarket = value; OnPropertyChanged(StringTable.GetString26()); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Runs subscribers synchronously after the field is written, so a handler reading the
        /// property sees the new value; it does nothing when no one has subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
