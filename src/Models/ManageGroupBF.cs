/*
 * Holds the settings for acting on one group of lines, matched by GroupId: its profit, new
 * take-profit and stop-loss levels with flags saying whether to apply them, and flags to close,
 * disable or delete. Every setter stores the value and raises PropertyChanged, with a StringTable
 * name, only when the value changes. Nothing here acts on the flags or ties a level to its flag,
 * so whatever reads this object must do that.
 */
using System.ComponentModel;
using Localization;

namespace TradeTable.Models
{
    public class ManageGroupBF : INotifyPropertyChanged
    {
        private int _groupId;
        private decimal _pnl;
        private bool _closeAll;
        private decimal _newGroupTakeProfit;
        private bool _changeGroupTakeProfit;
        private decimal _newGroupStopLoss;
        private bool _changeGroupStopLoss;
        private bool _disableLines;
        private bool _deleteGroup;

        public int GroupId { get { return _groupId; } set { if (_groupId == value) return; _groupId = value; OnPropertyChanged(StringTable.GetString147()); } }
        public decimal PnL { get { return _pnl; } set { if (_pnl == value) return; _pnl = value; OnPropertyChanged(StringTable.GetString152()); } }
        public bool CloseAll { get { return _closeAll; } set { if (_closeAll == value) return; _closeAll = value; OnPropertyChanged(StringTable.GetString156()); } }
        /// <summary>
        /// A new level and its Change flag are set separately. A level can therefore be entered
        /// while its flag is still false, and setting the same level again raises no event.
        /// </summary>
        public decimal NewGroupTakeProfit { get { return _newGroupTakeProfit; } set { if (_newGroupTakeProfit == value) return; _newGroupTakeProfit = value; OnPropertyChanged(StringTable.GetString157()); } }
        public bool ChangeGroupTakeProfit { get { return _changeGroupTakeProfit; } set { if (_changeGroupTakeProfit == value) return; _changeGroupTakeProfit = value; OnPropertyChanged(StringTable.GetString158()); } }
        public decimal NewGroupStopLoss { get { return _newGroupStopLoss; } set { if (_newGroupStopLoss == value) return; _newGroupStopLoss = value; OnPropertyChanged(StringTable.GetString159()); } }
        public bool ChangeGroupStopLoss { get { return _changeGroupStopLoss; } set { if (_changeGroupStopLoss == value) return; _changeGroupStopLoss = value; OnPropertyChanged(StringTable.GetString160()); } }
        public bool DisableLines { get { return _disableLines; } set { if (_disableLines == value) return; _disableLines = value; OnPropertyChanged(StringTable.GetString161()); } }
        public bool DeleteGroup { get { return _deleteGroup; } set { if (_deleteGroup == value) return; _deleteGroup = value; OnPropertyChanged(StringTable.GetString27()); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Runs subscribers at once on the setter's thread and does nothing when none are attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
