/*
 * Holds a name and a number as plain text, with no change notification.
 */
namespace TradeTable.Models
{
    public class Visitor
    {
        private string _Name;
        private string _Number;

        public string Name { get { return _Name; } set { _Name = value; } }

        public string Number { get { return _Number; } set { _Number = value; } }
    }
}
