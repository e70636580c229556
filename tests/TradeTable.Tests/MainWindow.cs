// Stands in for the WPF window, which does not load on Linux: only the static client that
// PairTradingBFService reads.
using RestSharp;

namespace TradeTable
{
    public partial class MainWindow
    {
        public static RestClient RestClientfapiV1;
    }
}
