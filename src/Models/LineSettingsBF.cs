/*
 * Holds the state of one line: quantities, price deltas, and the order ids, statuses, sides,
 * prices and result codes for an open and a close under suffixes 1 and 2, plus running figures and
 * path entries. There are two kinds of property. The order, quantity and delta properties, and
 * Busy, only store the value. LineId, Group and the figures from EntryPrice onward compare the new
 * value, store it and then notify through OnPropertyChanged, with names taken from StringTable.
 * Fields start at their type defaults, so order ids read 0, statuses and messages read null, and
 * LinePathBFList is null until assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Localization;

namespace TradeTable.Models
{
    /// <summary>
    /// The object keeps no reference back to a parent group; Group holds only an int.
    /// </summary>
    public class LineSettingsBF : INotifyPropertyChanged
    {
        private int _LineId;
        private int _Group;
        private decimal _Qty1;
        private decimal _Qty2;
        private decimal _DeltaEntryPrice;
        private decimal _DeltaClosePrice;
        private decimal _RealOpenPrice;
        private decimal _RealClosePrice;
        /// <summary>
        /// Order ids are long, so values above int.MaxValue fit; each one reads 0 until it is
        /// assigned.
        /// </summary>
        private long _OpenOrderId1;
        private string _OpenOrderStatus1;
        private string _OpenSide1;
        private decimal _OpenAvgPrice1;
        private long _OpenAutoOrderId1;
        private decimal _OpenExpectedPrice1;
        /// <summary>
        /// Result codes are ints that read 0 until set; each message string is held apart from its
        /// code.
        /// </summary>
        private int _OpenCode1;
        private string _OpenCodeMsg1;
        private long _OpenOrderId2;
        private long _OpenAutoOrderId2;
        private string _OpenOrderStatus2;
        private string _OpenSide2;
        private decimal _OpenAvgPrice2;
        private decimal _OpenExpectedPrice2;
        private int _OpenCode2;
        private string _OpenCodeMsg2;
        private long _CloseOrderId1;
        private long _CloseAutoOrderId1;
        private string _CloseOrderStatus1;
        private string _CloseSide1;
        private decimal _CloseAvgPrice1;
        private decimal _CloseExpectedPrice1;
        private int _CloseCode1;
        private string _CloseCodeMsg1;
        private long _CloseOrderId2;
        private long _CloseAutoOrderId2;
        private string _CloseOrderStatus2;
        private string _CloseSide2;
        private decimal _CloseAvgPrice2;
        private decimal _CloseExpectedPrice2;
        private int _CloseCode2;
        private string _CloseCodeMsg2;
        private decimal _EntryPrice;
        private decimal _LineTakeProfit;
        private decimal _ActualStopLoss;
        private decimal _NextPriceIndex;
        private int _ActualLinePathId;
        private int _CountLinePathId;
        private bool _InPosition;
        private bool _Busy;
        private decimal _LineExpectedLoss;
        private decimal _LineExpectedProfit;
        private decimal _LineMargin;
        private bool _Enable;
        private bool _Steps;
        /// <summary>
        /// This is null until LinePathBFList is assigned, so code that reads the entries needs a
        /// null check first.
        /// </summary>
        private List<LinePathBF> _LinePathBFList;
        private decimal _LinePnL;


        public int LineId
        {
            get
            {
                return _LineId;
            }
            set
            {

                // Reassigning the current LineId is a no-op, and no uniqueness across lines is
                // enforced.
                if (_LineId == value) return;
                _LineId = value;
                OnPropertyChanged(StringTable.GetString148());
            }
        }
        public int Group
        {
            get
            {
                return _Group;
            }
            set
            {

                // Group is stored as a plain int and is not checked against any group id.
                if (_Group == value) return;
                _Group = value;
                OnPropertyChanged(StringTable.GetString189());
            }
        }
        public decimal Qty1
        {
            get
            {
                return _Qty1;
            }
            set
            {

                // Qty1 and Qty2 are stored with no check, no event and no link to each other, so a
                // zero or negative quantity is kept as given.
                _Qty1 = value;
            }
        }
        public decimal Qty2
        {
            get
            {
                return _Qty2;
            }
            set
            {

                _Qty2 = value;
            }
        }
        public decimal DeltaEntryPrice
        {
            get
            {
                return _DeltaEntryPrice;
            }
            set
            {

                // DeltaEntryPrice and DeltaClosePrice are stored without notice; nothing here
                // derives them from EntryPrice or the real prices.
                _DeltaEntryPrice = value;
            }
        }
        public decimal DeltaClosePrice
        {
            get
            {
                return _DeltaClosePrice;
            }
            set
            {

                _DeltaClosePrice = value;
            }
        }
        public decimal RealOpenPrice
        {
            get
            {
                return _RealOpenPrice;
            }
            set
            {

                // RealOpenPrice and RealClosePrice are written with no equality check and no
                // event.
                _RealOpenPrice = value;
            }
        }
        public decimal RealClosePrice
        {
            get
            {
                return _RealClosePrice;
            }
            set
            {

                _RealClosePrice = value;
            }
        }
        public long OpenOrderId1
        {
            get
            {
                return _OpenOrderId1;
            }
            set
            {

                // The open and close order data are written without raising PropertyChanged, so a
                // listener on this object is not told when a new id, status or price is stored.
                _OpenOrderId1 = value;
            }
        }
        public string OpenOrderStatus1
        {
            get
            {
                return _OpenOrderStatus1;
            }

            set
            {
                // Any text, including null, is stored; no set of allowed statuses is enforced.
                _OpenOrderStatus1 = value;
            }
        }
        public string OpenSide1
        {
            get
            {
                return _OpenSide1;
            }

            set
            {
                // Side is a free string with no check, so its value is whatever the caller
                // assigns.
                _OpenSide1 = value;
            }
        }
        public decimal OpenAvgPrice1
        {
            get
            {
                return _OpenAvgPrice1;
            }
            set
            {

                // Average and expected prices are separate fields, and nothing here computes the
                // difference between them.
                _OpenAvgPrice1 = value;
            }
        }
        public long OpenAutoOrderId1
        {
            get
            {
                return _OpenAutoOrderId1;
            }
            set
            {

                // OpenAutoOrderId1 is a second long id next to OpenOrderId1; the two are set
                // independently and are not tied together.
                _OpenAutoOrderId1 = value;
            }
        }
        public decimal OpenExpectedPrice1
        {
            get
            {
                return _OpenExpectedPrice1;
            }

            set
            {
                _OpenExpectedPrice1 = value;
            }
        }
        public int OpenCode1
        {
            get
            {
                return _OpenCode1;
            }

            set
            {
                // A code and its message are assigned separately, so the two can disagree until
                // both are set.
                _OpenCode1 = value;
            }
        }
        public string OpenCodeMsg1
        {
            get
            {
                return _OpenCodeMsg1;
            }
            set
            {

                _OpenCodeMsg1 = value;
            }
        }
        public long OpenOrderId2
        {
            get
            {
                return _OpenOrderId2;
            }
            set
            {

                // The suffix-2 members repeat the suffix-1 set; writing one set leaves the other
                // untouched.
                _OpenOrderId2 = value;
            }
        }
        public long OpenAutoOrderId2
        {
            get
            {
                return _OpenAutoOrderId2;
            }
            set
            {

                _OpenAutoOrderId2 = value;
            }
        }
        public string OpenOrderStatus2
        {
            get
            {
                return _OpenOrderStatus2;
            }

            set
            {
                _OpenOrderStatus2 = value;
            }
        }
        public string OpenSide2
        {
            get
            {
                return _OpenSide2;
            }

            set
            {
                _OpenSide2 = value;
            }
        }
        public decimal OpenAvgPrice2
        {
            get
            {
                return _OpenAvgPrice2;
            }
            set
            {

                _OpenAvgPrice2 = value;
            }
        }
        public decimal OpenExpectedPrice2
        {
            get
            {
                return _OpenExpectedPrice2;
            }

            set
            {
                _OpenExpectedPrice2 = value;
            }
        }
        public int OpenCode2
        {
            get
            {
                return _OpenCode2;
            }

            set
            {
                _OpenCode2 = value;
            }
        }
        public string OpenCodeMsg2
        {
            get
            {
                return _OpenCodeMsg2;
            }
            set
            {

                _OpenCodeMsg2 = value;
            }
        }
        public long CloseOrderId1
        {
            get
            {
                return _CloseOrderId1;
            }
            set
            {

                // The close set mirrors the open set, and no value from the open fields is copied
                // here.
                _CloseOrderId1 = value;
            }
        }
        public long CloseAutoOrderId1
        {
            get
            {
                return _CloseAutoOrderId1;
            }
            set
            {

                _CloseAutoOrderId1 = value;
            }
        }
        public string CloseOrderStatus1
        {
            get
            {
                return _CloseOrderStatus1;
            }

            set
            {
                _CloseOrderStatus1 = value;
            }
        }
        public string CloseSide1
        {
            get
            {
                return _CloseSide1;
            }

            set
            {
                _CloseSide1 = value;
            }
        }
        public decimal CloseAvgPrice1
        {
            get
            {
                return _CloseAvgPrice1;
            }
            set
            {

                _CloseAvgPrice1 = value;
            }
        }
        public decimal CloseExpectedPrice1
        {
            get
            {
                return _CloseExpectedPrice1;
            }

            set
            {
                _CloseExpectedPrice1 = value;
            }
        }
        public int CloseCode1
        {
            get
            {
                return _CloseCode1;
            }

            set
            {
                _CloseCode1 = value;
            }
        }
        public string CloseCodeMsg1
        {
            get
            {
                return _CloseCodeMsg1;
            }
            set
            {

                _CloseCodeMsg1 = value;
            }
        }
        public long CloseOrderId2
        {
            get
            {
                return _CloseOrderId2;
            }
            set
            {

                _CloseOrderId2 = value;
            }
        }
        public long CloseAutoOrderId2
        {
            get
            {
                return _CloseAutoOrderId2;
            }
            set
            {

                _CloseAutoOrderId2 = value;
            }
        }
        public string CloseOrderStatus2
        {
            get
            {
                return _CloseOrderStatus2;
            }

            set
            {
                _CloseOrderStatus2 = value;
            }
        }
        public string CloseSide2
        {
            get
            {
                return _CloseSide2;
            }

            set
            {
                _CloseSide2 = value;
            }
        }
        public decimal CloseAvgPrice2
        {
            get
            {
                return _CloseAvgPrice2;
            }
            set
            {

                _CloseAvgPrice2 = value;
            }
        }
        public decimal CloseExpectedPrice2
        {
            get
            {
                return _CloseExpectedPrice2;
            }

            set
            {
                _CloseExpectedPrice2 = value;
            }
        }
        public int CloseCode2
        {
            get
            {
                return _CloseCode2;
            }

            set
            {
                _CloseCode2 = value;
            }
        }
        public string CloseCodeMsg2
        {
            get
            {
                return _CloseCodeMsg2;
            }
            set
            {

                _CloseCodeMsg2 = value;
            }
        }
        public decimal EntryPrice
        {
            get
            {
                return _EntryPrice;
            }
            set
            {
                // Decimal == ignores scale. If 100.5m is stored and 100.50m is assigned, the
                // setter returns here and the field keeps 100.5m without raising an event.
                if (_EntryPrice == value) return;
                _EntryPrice = value;
                OnPropertyChanged(StringTable.GetString165());
            }
        }
        public decimal LineTakeProfit
        {
            get
            {
                return _LineTakeProfit;
            }
            set
            {
                if (_LineTakeProfit == value) return;
                _LineTakeProfit = value;
                // LineTakeProfit is stored on its own and is not derived from the group's
                // TakeProfit.
                OnPropertyChanged(StringTable.GetString190());
            }
        }
        public decimal ActualStopLoss
        {
            get
            {
                return _ActualStopLoss;
            }
            set
            {
                // Any decimal is accepted, and a change raises the event after the field is
                // updated.
                if (_ActualStopLoss == value) return;
                _ActualStopLoss = value;
                OnPropertyChanged(StringTable.GetString191());
            }
        }
        public decimal NextPriceIndex
        {
            get
            {
                return _NextPriceIndex;
            }
            set
            {
                // NextPriceIndex is a decimal, the same type as LinePathBF.PriceIndex, so
                // fractional values are kept as given.
                if (_NextPriceIndex == value) return;
                _NextPriceIndex = value;
                OnPropertyChanged(StringTable.GetString192());
            }
        }
        public int ActualLinePathId
        {
            get
            {
                return _ActualLinePathId;
            }
            set
            {
                // No check ensures this id matches a LinePathId in LinePathBFList.
                if (_ActualLinePathId == value) return;
                _ActualLinePathId = value;
                OnPropertyChanged(StringTable.GetString193());
            }
        }
        public int CountLinePathId
        {
            get
            {
                return _CountLinePathId;
            }
            set
            {
                // CountLinePathId is stored independently of LinePathBFList.Count; changing the
                // list does not update it.
                if (_CountLinePathId == value) return;
                _CountLinePathId = value;
                OnPropertyChanged(StringTable.GetString194());
            }
        }
        public bool InPosition
        {
            get
            {
                return _InPosition;
            }
            set
            {
                // A change raises the event only when the bool actually flips.
                if (_InPosition == value) return;
                _InPosition = value;
                OnPropertyChanged(StringTable.GetString195());
            }
        }
        public bool Busy
        {
            get
            {
                return _Busy;
            }

            set
            {
                // Unlike InPosition, Busy neither compares nor notifies, so a PropertyChanged
                // listener never hears about it.
                _Busy = value;
            }
        }
        public decimal LineExpectedLoss
        {
            get
            {
                return _LineExpectedLoss;
            }
            set
            {
                // Expected loss, expected profit and margin are assigned from outside; nothing in
                // this class computes them.
                if (_LineExpectedLoss == value) return;
                _LineExpectedLoss = value;
                OnPropertyChanged(StringTable.GetString196());
            }
        }
        public decimal LineExpectedProfit
        {
            get
            {
                return _LineExpectedProfit;
            }
            set
            {
                if (_LineExpectedProfit == value) return;
                _LineExpectedProfit = value;
                OnPropertyChanged(StringTable.GetString197());
            }
        }
        public decimal LineMargin
        {
            get
            {
                return _LineMargin;
            }
            set
            {
                if (_LineMargin == value) return;
                _LineMargin = value;
                OnPropertyChanged(StringTable.GetString198());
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
                // This uses the same StringTable lookup for its event name as
                // GroupSettingsBF.Enable.
                if (_Enable == value) return;
                _Enable = value;
                OnPropertyChanged(StringTable.GetString155());
            }
        }
        public bool Steps
        {
            get
            {
                return _Steps;
            }

            set
            {
                if (_Steps == value) return;
                _Steps = value;
                // Steps raises its event under the name returned by GetString29.
                OnPropertyChanged(StringTable.GetString29());
            }
        }
        public List<LinePathBF> LinePathBFList
        {
            get
            {
                return _LinePathBFList;
            }

            set
            {
                // This compares references. Adding to or removing from the same list raises
                // nothing, while a new list with the same items raises the event.
                if (_LinePathBFList == value) return;
                _LinePathBFList = value;
                OnPropertyChanged(StringTable.GetString199());
            }
        }
        public decimal LinePnL
        {
            get
            {
                return _LinePnL;
            }

            set
            {
                // LinePnL is not added into any group total here; it changes only when assigned.
                if (_LinePnL == value) return;
                _LinePnL = value;
                OnPropertyChanged(StringTable.GetString200());
            }
        }
        /// <summary>
        /// Handlers run synchronously after the field is already updated. An exception from a
        /// handler leaves the new value stored and propagates to the code that called the setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every call here passes a name, so the default argument is unused in this class.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            // The ?. operator reads the delegate once, so a concurrent unsubscribe cannot cause a
            // NullReferenceException.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
