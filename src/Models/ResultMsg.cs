/*
 * Wraps one message string in an object that raises PropertyChanged, with a name from a
 * StringTable lookup, when ResultMessage changes to different text.
 */
using System.ComponentModel;
using Localization;

namespace TradeTable.Models
{
    public class ResultMsg : INotifyPropertyChanged
    {
        private string _ResultMessage;

        public string ResultMessage
        {
            get
            {
                return _ResultMessage;
            }
            set
            {
                // This compares text, so assigning the same text again, or null over null, raises
                // nothing.
                if (_ResultMessage == value) return;
                _ResultMessage = value;
                OnPropertyChanged(StringTable.GetString204());
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
