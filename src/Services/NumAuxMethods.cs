using System;
using System.Globalization;

namespace TradeTable.Services
{
    public static class NumAuxMethods
    {
        public static decimal TrimZeroFromEnd(decimal DecimalNumber)
        {
            // Same point check as below. The invariant-culture text is used so the check always
            // looks for '.'.
            if (DecimalNumber.ToString(CultureInfo.InvariantCulture).Contains("."))
            {
                return decimal.Parse(DecimalNumber.ToString().TrimEnd('0'));
            }
            else
            {
                return DecimalNumber;
            }
        }

        public static string TrimZeroFromEndToString(decimal DecimalNumber)
        {
            // Trim only when there is a decimal point, so whole numbers like 100 are not cut to 1.
            // For example, 2.500 becomes "2.5" and 2.000 becomes "2".
            if (DecimalNumber.ToString(CultureInfo.InvariantCulture).Contains("."))
            {
                return DecimalNumber.ToString(CultureInfo.InvariantCulture).TrimEnd('0').TrimEnd('.');
            }
            else
            {
                return DecimalNumber.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
