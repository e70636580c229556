/*
 * Keeps three decimal readings, a pattern string and a coordinate list behind plain properties
 * with no change events. VectorPattern records the first non-zero reading into ValueT0.
 */
using System.Collections.Generic;
using Localization;

namespace TradeTable.Services
{
    public class VectorPairBF
    {
        decimal _value0 = decimal.Zero;
        decimal _value1 = decimal.Zero;
        decimal _value2 = decimal.Zero;
        string _pattern = string.Empty;
        List<decimal> _vectorCoordinates;

        public decimal ValueT0 { get { return _value0; } set { _value0 = value; } }
        public decimal ValueT1 { get { return _value1; } set { _value1 = value; } }
        public string Pattern { get { return _pattern; }set { _pattern = value; } }
        public decimal ValueT2 { get { return _value2; } set { _value2 = value; } }
        public List<decimal> VectorCoordinates { get { return _vectorCoordinates; }set { _vectorCoordinates = value; } }

        /// <summary>
        /// Only a fresh state (all three values zero) with a non-zero NewValue changes anything: it
        /// stores NewValue in ValueT0 and returns StringTable.GetString65(). For example, on a new
        /// instance VectorPattern(5) sets ValueT0 to 5 and returns that string. A following
        /// VectorPattern(7) lands in the branch where only ValueT0 is set and returns empty.
        /// VectorPattern(0) on a new instance equals ValueT0 and also returns empty.
        /// </summary>
        public string VectorPattern(decimal NewValue)
        {
            if (NewValue != ValueT0)
            {
                if (ValueT0 != decimal.Zero && ValueT1 != decimal.Zero && ValueT2 != decimal.Zero)
                {
                    return string.Empty;
                }
                else if (ValueT0 != decimal.Zero && ValueT1 != decimal.Zero && ValueT2 == decimal.Zero)
                {
                    return string.Empty;
                }
                else if (ValueT0 != decimal.Zero && ValueT1 == decimal.Zero && ValueT2 == decimal.Zero)
                {
                    return string.Empty;
                }
                else if (ValueT0 == decimal.Zero && ValueT1 == decimal.Zero && ValueT2 == decimal.Zero)
                {
                    ValueT0 = NewValue;
                    return StringTable.GetString65();
                }
            }
            // Reached when NewValue equals ValueT0, or when no branch matches, such as ValueT0
            // being zero while ValueT1 is non-zero.
            return string.Empty;
        }
    }
}
