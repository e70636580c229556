/*
 * Holds one path entry of a line: an id, a stop loss, a price index and an activation price. Each
 * of the four setters checks for an equal value, stores the new one and then raises
 * PropertyChanged with a name from a StringTable lookup.
 */
using System.ComponentModel;
using Localization;

namespace TradeTable.Models
{
    public class LinePathBF : INotifyPropertyChanged
    {
        private int _LinePathId;
        private decimal _StopLoss;
        /// <summary>
        /// PriceIndex is a decimal, not an int, so fractional values are stored as given.
        /// </summary>
        private decimal _PriceIndex;
        private decimal _ActivationPrice;


        public int LinePathId
        {
            get
            {
                return _LinePathId;
            }
            set
            {

                // Reassigning the current id is a no-op, and ids are not checked for uniqueness
                // across entries.
                if (_LinePathId == value) return;
                _LinePathId = value;
                OnPropertyChanged(StringTable.GetString201());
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
        public decimal PriceIndex
        {
            get
            {
                return _PriceIndex;
            }
            set
            {
                if (_PriceIndex == value) return;
                _PriceIndex = value;
                OnPropertyChanged(StringTable.GetString202());
            }
        }
        public decimal ActivationPrice
        {
            get
            {
                return _ActivationPrice;
            }
            set
            {
                if (_ActivationPrice == value) return;
                _ActivationPrice = value;
                OnPropertyChanged(StringTable.GetString203());
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            // The delegate is read once, so handlers run in order on the thread that called the
            // setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
