/*
 * Holds the settings and running figures of one group as properties that notify listeners. Most
 * setters compare the new value with the stored field, return early on a match, store the value
 * and then raise PropertyChanged through OnPropertyChanged, with an event name taken from a
 * StringTable lookup. The Symbol1, Symbol2, Ratio1, Ratio2 and LotRatio setters only store the
 * value and raise nothing. The group's line objects are reached through LineSettingsBFList, which
 * is null until a list is assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Localization;

namespace TradeTable.Models
{
    /// <summary>
    /// Every field starts at its type default (0, false or null), and no setter checks ranges, so a
    /// negative price, a zero leverage or a null Direction is stored as given.
    /// </summary>
    public class GroupSettingsBF : INotifyPropertyChanged
    {
        private int _Id;
        private string _Direction;
        private string _Symbol1;
        private string _Symbol2;
        private decimal _Ratio1;
        private decimal _Ratio2;
        private decimal _LotRatio;
        private decimal _TakeProfit;
        private decimal _StartPrice;
        private decimal _EndPrice;
        private decimal _StopLoss;
        private int _LineСount;
        private int _Leverage;
        private decimal _Fee;
        private decimal _StepPrice;
        private decimal _NoLossPrice;
        private decimal _Slippage;
        private decimal _MarginTrade;
        private decimal _ExpectedLoss;
        private decimal _ExpectedProfit;
        private bool _Enable;
        private bool _CloseAll;
        private bool _ReEnTrailStop;
        private decimal _GroupPnL;
        private bool _TestMode;
        /// <summary>
        /// This stays null until LineSettingsBFList is assigned, so code that enumerates the
        /// property needs a null check first.
        /// </summary>
        private List<LineSettingsBF> _LineSettingsBFList;


        /// <summary>
        /// The property is named GroupId while its backing field is _Id; assigning the current
        /// value again raises no event.
        /// </summary>
        public int GroupId
        {
            get
            {
                return _Id;
            }

            set
            {
                // This guard turns an equal assignment into a no-op, so a handler that writes the
                // same value back returns here instead of raising the event again.
                if (_Id == value) return;
                _Id = value;
                // The event name comes from a StringTable lookup rather than a literal, so a
                // listener that filters by name gets whatever that lookup returns.
                OnPropertyChanged(StringTable.GetString147());
            }
        }
        public string Direction
        {
            get
            {
                return _Direction;
            }

            set
            {
                // String == compares text, so assigning a different instance with the same
                // characters, or null over null, returns here without an event.
                if (_Direction == value) return;
                _Direction = value;
                OnPropertyChanged(StringTable.GetString174());
            }
        }
        public string Symbol1
        {
            get
            {
                return _Symbol1;
            }

            // This setter stores the value but raises no PropertyChanged, so a listener on this
            // object is not told when Symbol1 or Symbol2 changes; the equality check here only
            // skips the assignment.
            set
            {
                if (_Symbol1 == value) return;
                _Symbol1 = value;
            }
        }
        public string Symbol2
        {
            get
            {
                return _Symbol2;
            }

            set
            {
                if (_Symbol2 == value) return;
                _Symbol2 = value;
            }
        }
        public decimal Ratio1
        {
            get
            {
                return _Ratio1;
            }

            set
            {
                // There is no equality check and no event here, and Ratio2 and LotRatio below work
                // the same way: every write overwrites the field without notice.
                _Ratio1 = value;
            }
        }
        public decimal Ratio2
        {
            get
            {
                return _Ratio2;
            }

            set
            {
                _Ratio2 = value;
            }
        }
        public decimal LotRatio
        {
            get
            {
                return _LotRatio;
            }

            set
            {
                _LotRatio = value;
            }
        }
        public decimal TakeProfit
        {
            get
            {
                return _TakeProfit;
            }

            set
            {
                // Decimal == ignores scale. If 1.0m is stored and 1.00m is assigned, the setter
                // returns here, so the field keeps 1.0m with one decimal place and no event is
                // raised.
                if (_TakeProfit == value) return;
                _TakeProfit = value;
                OnPropertyChanged(StringTable.GetString154());
            }
        }
        public decimal StartPrice
        {
            get
            {
                return _StartPrice;
            }

            set
            {
                // No check ties StartPrice to EndPrice, so either one may be above the other, and
                // both may be zero.
                if (_StartPrice == value) return;
                _StartPrice = value;
                OnPropertyChanged(StringTable.GetString175());
            }
        }
        public decimal EndPrice
        {
            get
            {
                return _EndPrice;
            }

            set
            {
                if (_EndPrice == value) return;
                _EndPrice = value;
                OnPropertyChanged(StringTable.GetString176());
            }
        }
        public decimal StopLoss
        {
            get
            {
                return _StopLoss;
            }

            set
            {
                if (_StopLoss == value) return;
                _StopLoss = value;
                OnPropertyChanged(StringTable.GetString153());
            }
        }
        public int LineСount
        {
            get
            {
                return _LineСount;
            }

            set
            {
                // The count set here is not compared with the size of LineSettingsBFList; the two
                // values are stored independently.
                if (_LineСount == value) return;
                _LineСount = value;
                OnPropertyChanged(StringTable.GetString177());
            }
        }
        public int Leverage
        {
            get
            {
                return _Leverage;
            }

            set
            {
                // Zero or negative leverage is accepted as given and raises the event like any
                // other change.
                if (_Leverage == value) return;
                _Leverage = value;
                OnPropertyChanged(StringTable.GetString163());
            }
        }
        public decimal Fee
        {
            get
            {
                return _Fee;
            }

            set
            {
                if (_Fee == value) return;
                _Fee = value;
                OnPropertyChanged(StringTable.GetString178());
            }
        }
        public decimal StepPrice
        {
            get
            {
                return _StepPrice;
            }

            set
            {
                if (_StepPrice == value) return;
                _StepPrice = value;
                OnPropertyChanged(StringTable.GetString179());
            }
        }
        public decimal NoLossPrice
        {
            get
            {
                return _NoLossPrice;
            }

            set
            {
                if (_NoLossPrice == value) return;
                _NoLossPrice = value;
                OnPropertyChanged(StringTable.GetString180());
            }
        }
        public decimal Slippage
        {
            get
            {
                return _Slippage;
            }

            set
            {
                if (_Slippage == value) return;
                _Slippage = value;
                OnPropertyChanged(StringTable.GetString181());
            }
        }
        public decimal MarginTrade
        {
            get
            {
                return _MarginTrade;
            }
            set
            {
                // Nothing in this class works out MarginTrade, ExpectedLoss or ExpectedProfit from
                // the price fields; they change only when a caller assigns them.
                if (_MarginTrade == value) return;
                _MarginTrade = value;
                OnPropertyChanged(StringTable.GetString182());
            }
        }
        public decimal ExpectedLoss
        {
            get
            {
                return _ExpectedLoss;
            }
            set
            {
                if (_ExpectedLoss == value) return;
                _ExpectedLoss = value;
                OnPropertyChanged(StringTable.GetString183());
            }
        }
        public decimal ExpectedProfit
        {
            get
            {
                return _ExpectedProfit;
            }
            set
            {
                if (_ExpectedProfit == value) return;
                _ExpectedProfit = value;
                OnPropertyChanged(StringTable.GetString184());
            }
        }
        public bool Enable
        {
            get
            {
                return _Enable;
            }

            set
            {
                // Assigning the same bool twice raises the event once, and each toggle raises it
                // again.
                if (_Enable == value) return;
                _Enable = value;
                OnPropertyChanged(StringTable.GetString155());
            }
        }
        public bool CloseAll
        {
            get
            {
                return _CloseAll;
            }

            set
            {
                if (_CloseAll == value) return;
                _CloseAll = value;
                OnPropertyChanged(StringTable.GetString156());
            }
        }
        public bool ReEnTrailStop
        {
            get
            {
                return _ReEnTrailStop;
            }
            set
            {
                if (_ReEnTrailStop == value) return;
                _ReEnTrailStop = value;
                OnPropertyChanged(StringTable.GetString185());
            }
        }
        public decimal GroupPnL
        {
            get
            {
                return _GroupPnL;
            }

            set
            {
                if (_GroupPnL == value) return;
                _GroupPnL = value;
                OnPropertyChanged(StringTable.GetString186());
            }
        }
        public bool TestMode
        {
            get
            {
                return _TestMode;
            }

            set
            {
                if (_TestMode == value) return;
                _TestMode = value;
                OnPropertyChanged(StringTable.GetString187());
            }
        }
        public List<LineSettingsBF> LineSettingsBFList
        {
            get
            {
                return _LineSettingsBFList;
            }

            set
            {
                // This compares references. Reassigning the same list returns early, and Add or
                // Remove on that list raise nothing here, while a new list with the same items
                // does raise the event.
                if (_LineSettingsBFList == value) return;
                _LineSettingsBFList = value;
                OnPropertyChanged(StringTable.GetString188());
            }
        }

        /// <summary>
        /// Handlers run synchronously inside the setter, after the field already holds the new
        /// value. An exception from a handler leaves that value stored and propagates to the code
        /// that called the setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every call in this class passes a name, so the default argument is not used here; being
        /// virtual, this method lets a subclass add work around the raise.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            // The ?. operator reads the delegate once, so a handler removed on another thread
            // between the null test and the call cannot cause a NullReferenceException.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
