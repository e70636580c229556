/*
 * Holds the state of one entry identified by GroupId and LineId: symbols and quantities for two
 * legs, their open and close order details, one order picked for closing, and a set of step flags.
 * Only GroupId, LineId, ShowErrMsg, CheckConnect, CheckOrder, FixLine and CloseByMarket raise
 * PropertyChanged, each after an equality check. Every other property is a plain field with no
 * event.
 */
using Localization;
using System.ComponentModel;

namespace TradeTable.Models
{
    public class UnpairedMistake : INotifyPropertyChanged
    {
        /// <summary>
        /// Nothing here checks that GroupId and LineId are unique across entries, and equal
        /// assignments skip the event.
        /// </summary>
        private int _GroupId;
        private int _LineId;
        private bool _ShowErrMsg;
        private bool _CheckConnect;
        private bool _CheckOrder;
        private bool _OrderChecked;
        private bool _FixLine;
        private bool _LineFixed;
        private bool _CloseByMarket;
        /// <summary>
        /// The ToClose fields describe one order on its own, separate from the per-leg open and
        /// close fields below, and the class copies nothing between them.
        /// </summary>
        private long _orderIdToClose;
        private string _symbolToClose;
        private decimal _qtyToClose;
        private string _sideToClose;
        private string _orderStatusToClose;
        /// <summary>
        /// The code and its message are stored separately, so nothing keeps CodeToClose and
        /// CodeMsgToClose consistent; each must be set on its own.
        /// </summary>
        private int _codeToClose;
        private string _codeMsgToClose;
        /// <summary>
        /// Leg fields come in pairs suffixed 1 and 2, and each leg has its own symbol, quantity,
        /// and open and close order records.
        /// </summary>
        private string _symbol1;
        private string _symbol2;
        private decimal _qty1;
        private decimal _qty2;
        /// <summary>
        /// Each order record keeps an order id and a separate auto order id as long values, with
        /// status and side as free text.
        /// </summary>
        private long _openOrderId1;
        private string _openOrderStatus1;
        private string _openSide1;
        private decimal _openAvgPrice1;
        private long _openAutoOrderId1;
        /// <summary>
        /// The average and expected prices are separate decimals, both zero until set, and any
        /// difference between them is left to callers to compute.
        /// </summary>
        private decimal _openExpectedPrice1;
        private int _openCode1;
        private string _openCodeMsg1;
        /// <summary>
        /// Leg 2's id fields are declared in a different order from leg 1's, but each has its own
        /// property, so the order has no effect.
        /// </summary>
        private long _openOrderId2;
        private long _openAutoOrderId2;
        private string _openOrderStatus2;
        private string _openSide2;
        private decimal _openAvgPrice2;
        private decimal _openExpectedPrice2;
        private int _openCode2;
        private string _openCodeMsg2;
        private long _closeOrderId1;
        private long _closeAutoOrderId1;
        private string _closeOrderStatus1;
        private string _closeSide1;
        private decimal _closeAvgPrice1;
        private decimal _closeExpectedPrice1;
        /// <summary>
        /// Codes are plain ints that default to zero, so an unset code cannot be told apart from an
        /// explicit zero.
        /// </summary>
        private int _closeCode1;
        private string _closeCodeMsg1;
        private long _closeOrderId2;
        private long _closeAutoOrderId2;
        private string _closeOrderStatus2;
        private string _closeSide2;
        private decimal _closeAvgPrice2;
        private decimal _closeExpectedPrice2;
        private int _closeCode2;
        private string _closeCodeMsg2;

        /// <summary>
        /// These accessors neither validate nor notify, so a negative quantity or empty symbol is
        /// stored as given and bound views are not refreshed.
        /// </summary>
        public long OrderIdToClose { get { return _orderIdToClose; } set { _orderIdToClose = value; } }

        public string SymbolToClose { get { return _symbolToClose; } set { _symbolToClose = value; } }

        public decimal QtyToClose { get { return _qtyToClose; } set { _qtyToClose = value; } }

        public string SideToClose { get { return _sideToClose; } set { _sideToClose = value; } }

        public string OrderStatusToClose { get { return _orderStatusToClose; } set { _orderStatusToClose = value; } }

        public int CodeToClose { get { return _codeToClose; } set { _codeToClose = value; } }

        public string CodeMsgToClose { get { return _codeMsgToClose; } set { _codeMsgToClose = value; } }

        public string Symbol1 { get { return _symbol1; } set { _symbol1 = value; } }

        public string Symbol2 { get { return _symbol2; } set { _symbol2 = value; } }

        public decimal Qty1 { get { return _qty1; } set { _qty1 = value; } }

        public decimal Qty2 { get { return _qty2; } set { _qty2 = value; } }

        public long OpenOrderId1 { get { return _openOrderId1; } set { _openOrderId1 = value; } }

        public string OpenOrderStatus1 { get { return _openOrderStatus1; } set { _openOrderStatus1 = value; } }

        public string OpenSide1 { get { return _openSide1; } set { _openSide1 = value; } }

        public decimal OpenAvgPrice1 { get { return _openAvgPrice1; } set { _openAvgPrice1 = value; } }

        public long OpenAutoOrderId1 { get { return _openAutoOrderId1; } set { _openAutoOrderId1 = value; } }

        public decimal OpenExpectedPrice1 { get { return _openExpectedPrice1; } set { _openExpectedPrice1 = value; } }

        public int OpenCode1 { get { return _openCode1; } set { _openCode1 = value; } }

        public string OpenCodeMsg1 { get { return _openCodeMsg1; } set { _openCodeMsg1 = value; } }

        public long OpenOrderId2 { get { return _openOrderId2; } set { _openOrderId2 = value; } }

        public long OpenAutoOrderId2 { get { return _openAutoOrderId2; } set { _openAutoOrderId2 = value; } }

        public string OpenOrderStatus2 { get { return _openOrderStatus2; } set { _openOrderStatus2 = value; } }

        public string OpenSide2 { get { return _openSide2; } set { _openSide2 = value; } }

        public decimal OpenAvgPrice2 { get { return _openAvgPrice2; } set { _openAvgPrice2 = value; } }

        public decimal OpenExpectedPrice2 { get { return _openExpectedPrice2; } set { _openExpectedPrice2 = value; } }

        public int OpenCode2 { get { return _openCode2; } set { _openCode2 = value; } }

        public string OpenCodeMsg2 { get { return _openCodeMsg2; } set { _openCodeMsg2 = value; } }

        public long CloseOrderId1 { get { return _closeOrderId1; } set { _closeOrderId1 = value; } }

        public long CloseAutoOrderId1 { get { return _closeAutoOrderId1; } set { _closeAutoOrderId1 = value; } }

        /// <summary>
        /// Order statuses and sides are free strings that this class never compares, so any
        /// spelling is accepted.
        /// </summary>
        public string CloseOrderStatus1 { get { return _closeOrderStatus1; } set { _closeOrderStatus1 = value; } }

        public string CloseSide1 { get { return _closeSide1; } set { _closeSide1 = value; } }

        public decimal CloseAvgPrice1 { get { return _closeAvgPrice1; } set { _closeAvgPrice1 = value; } }

        public decimal CloseExpectedPrice1 { get { return _closeExpectedPrice1; } set { _closeExpectedPrice1 = value; } }

        public int CloseCode1 { get { return _closeCode1; } set { _closeCode1 = value; } }

        public string CloseCodeMsg1 { get { return _closeCodeMsg1; } set { _closeCodeMsg1 = value; } }

        public long CloseOrderId2 { get { return _closeOrderId2; } set { _closeOrderId2 = value; } }

        public long CloseAutoOrderId2 { get { return _closeAutoOrderId2; } set { _closeAutoOrderId2 = value; } }

        public string CloseOrderStatus2 { get { return _closeOrderStatus2; } set { _closeOrderStatus2 = value; } }

        public string CloseSide2 { get { return _closeSide2; } set { _closeSide2 = value; } }

        public decimal CloseAvgPrice2 { get { return _closeAvgPrice2; } set { _closeAvgPrice2 = value; } }

        public decimal CloseExpectedPrice2 { get { return _closeExpectedPrice2; } set { _closeExpectedPrice2 = value; } }

        public int CloseCode2 { get { return _closeCode2; } set { _closeCode2 = value; } }

        public string CloseCodeMsg2 { get { return _closeCodeMsg2; } set { _closeCodeMsg2 = value; } }

        /// <summary>
        /// Setters that notify return early on an equal value, so reassigning GroupId to 3 when it
        /// is already 3 raises no event.
        /// </summary>
        public int GroupId
        {
            get { return _GroupId; }
            set
            {
                if (_GroupId == value)
                {
                    return;
                }

                _GroupId = value;
                // The event is raised after the field is written, so a handler that reads GroupId
                // sees the new value.
                OnPropertyChanged(StringTable.GetString147());
            }
        }

        public int LineId
        {
            get { return _LineId; }
            set
            {
                if (_LineId == value)
                {
                    return;
                }

                _LineId = value;
                OnPropertyChanged(StringTable.GetString148());
            }
        }

        /// <summary>
        /// The step flags are independent bools, and the class enforces no order among ShowErrMsg,
        /// CheckConnect, CheckOrder, FixLine and CloseByMarket, so callers decide which may be set
        /// together.
        /// </summary>
        public bool ShowErrMsg
        {
            get { return _ShowErrMsg; }
            set
            {
                if (_ShowErrMsg == value)
                {
                    return;
                }
                _ShowErrMsg = value;
                OnPropertyChanged(StringTable.GetString9());
            }
        }

        /// <summary>
        /// Because equal assignments are skipped, setting CheckConnect to true while it is already
        /// true raises nothing; to announce a new request it must first be set to false.
        /// </summary>
        public bool CheckConnect
        {
            get { return _CheckConnect; }
            set
            {
                if (_CheckConnect == value)
                {
                    return;
                }
                _CheckConnect = value;
                OnPropertyChanged(StringTable.GetString23());
            }
        }

        public bool CheckOrder
        {
            get { return _CheckOrder; }
            set
            {
                if (_CheckOrder == value)
                {
                    return;
                }
                _CheckOrder = value;
                OnPropertyChanged(StringTable.GetString24());
            }
        }

        /// <summary>
        /// OrderChecked has no change event, unlike CheckOrder just above, so a bound view keeps
        /// showing the old value after it is set.
        /// </summary>
        public bool OrderChecked { get { return _OrderChecked; } set { _OrderChecked = value; } }

        public bool FixLine
        {
            get { return _FixLine; }
            set
            {
                if (_FixLine == value)
                {
                    return;
                }
                _FixLine = value;
                OnPropertyChanged(StringTable.GetString25());
            }
        }

        /// <summary>
        /// LineFixed also skips notification, unlike FixLine.
        /// </summary>
        public bool LineFixed { get { return _LineFixed; } set { _LineFixed = value; } }

        /// <summary>
        /// CloseByMarket follows the same compare-then-notify pattern, and its handlers run
        /// synchronously inside the setter, before the assignment returns.
        /// </summary>
        public bool CloseByMarket
        {
            get { return _CloseByMarket; }
            set
            {
                if (_CloseByMarket == value)
                {
                    return;
                }
                _CloseByMarket = value;
                OnPropertyChanged(StringTable.GetString26());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is read once by the null-conditional call, so with no subscribers there is no
        /// call and no exception.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
