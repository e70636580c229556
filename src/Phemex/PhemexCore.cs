/*
 * Fetches one symbol's recent trades from the Phemex public market-data endpoint through one
 * shared static gateway. The caller gets either the whole response or null, so it must check for
 * null before reading the content.
 */
using RestSharp;
using System.Threading.Tasks;

namespace TradeTable.Phemex
{
    public static class PhemexCore
    {
        // Base URL for the public market data of Phemex
        public static string UrlPhemex = "https://api.phemex.com/";
        public static readonly ApiGateway apiGateway = new ApiGateway();

        public class ApiGateway
        {
            // Recent trades of one symbol
            public async Task<RestResponse> GetTradeRecords(string symbol)
            {
                // A new client is built on each call from the current UrlPhemex, so a change to
                // that field applies to the next request.
                var client = new RestClient(UrlPhemex);
                var request = new RestRequest("/md/trade", Method.Get);
                request.AddQueryParameter("symbol", symbol);
                RestResponse response = await client.ExecuteGetAsync(request);
                if (response.IsSuccessful)
                {
                    return response;
                }
                else
                {
                    // An unsuccessful reply becomes null, so its status and error text are not
                    // passed on.
                    return null;
                }
            }
        }
    }
}
