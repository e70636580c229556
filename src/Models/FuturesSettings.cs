/*
 * Represents one settings row for a symbol: Num, MarginType, Leverage and the two flags notify
 * listeners on change, while Symbol and the position figures are plain fields. The notifying
 * setters compare first and skip the event for equal values, and the event name comes from a
 * StringTable call.
 */
using Localization;
using System.ComponentModel;

namespace TradeTable.Models
{
    public class FuturesSettings : INotifyPropertyChanged
    {
        private int _Num;
        private string _Symbol;
        private string _MarginType;
        private int _Leverage;
        /// <summary>
        /// Nothing in this class ties the two flags to each other or to other rows, so each one
        /// changes only when it is set directly.
        /// </summary>
        private bool _EnableSwitchBF;
        private bool _AllSelectedBF;
        private decimal _InitialMargin;
        private decimal _MaintMargin;
        private decimal _UnrealizedProfit;
        private string _PositionSide;
        private string _PositionSideConverter;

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
                // The name comes from the same StringTable call that TestData.Num uses.
                OnPropertyChanged(StringTable.GetString208());
            }
        }

        /// <summary>
        /// Symbol has no change event, so a bound view is not told when it is reassigned after
        /// binding.
        /// </summary>
        public string Symbol { get { return _Symbol; } set { _Symbol = value; } }

        public string MarginType
        {
            get { return _MarginType; }
            set
            {
                // String comparison is ordinal and case-sensitive, so a value that differs only in
                // case counts as a change and raises the event.
                if (_MarginType == value)
                {
                    return;
                }
                _MarginType = value;
                OnPropertyChanged(StringTable.GetString171());
            }
        }

        public int Leverage
        {
            get { return _Leverage; }
            set
            {
                // No range check is made here, so zero or negative leverage is stored and
                // announced like any other value.
                if (_Leverage == value)
                {
                    return;
                }
                _Leverage = value;
                OnPropertyChanged(StringTable.GetString163());
            }
        }

        public bool EnableSwitchBF
        {
            get { return _EnableSwitchBF; }
            set
            {
                if (_EnableSwitchBF == value)
                {
                    return;
                }
                _EnableSwitchBF = value;
                OnPropertyChanged(StringTable.GetString209());
            }
        }

        public bool AllSelectedBF
        {
            get { return _AllSelectedBF; }
            set
            {
                if (_AllSelectedBF == value)
                {
                    return;
                }
                _AllSelectedBF = value;
                OnPropertyChanged(StringTable.GetString210());
            }
        }

        /// <summary>
        /// The position figures and side are set when the row is made and raise no change event.
        /// </summary>
        public decimal InitialMargin { get { return _InitialMargin; } set { _InitialMargin = value; } }
        public decimal MaintMargin { get { return _MaintMargin; } set { _MaintMargin = value; } }
        public decimal UnrealizedProfit { get { return _UnrealizedProfit; } set { _UnrealizedProfit = value; } }
        public string PositionSide { get { return _PositionSide; } set { _PositionSide = value; } }
        public string PositionSideConverter { get { return _PositionSideConverter; } set { _PositionSideConverter = value; } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each notifying setter calls this after storing the field, so handlers that read the
        /// property back see the new value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
