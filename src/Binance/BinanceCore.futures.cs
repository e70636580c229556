/*
 * Wraps a futures exchange's REST endpoints as static async calls that share one pair of API keys
 * held in static fields. Signed calls take the current Unix time in milliseconds and build the
 * query text by hand. SignatureBinanceFutures turns that text into an HMAC-SHA256 hex digest keyed
 * with SecretKeyBF, which is sent as the last query parameter; PublicKeyBF goes in the
 * X-MBX-APIKEY header of every request. Methods named forClient run on a RestClient the caller
 * supplies and return the raw RestResponse. The other methods build and dispose their own client
 * from UrlBFV1 or UrlBFV2, and some reduce the reply to a list, a bool or null.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using WebSocketSharp;

namespace TradeTable.Binance
{
    public static class BinanceCore
    {
        // Futures Base URL for futures binance 
        public static string UrlBFV2 = "https://fapi.binance.com/fapi/";
        /// <summary>
        /// Both roots hold the same text; the v1 or v2 segment comes from each request's resource
        /// path, so either field works for either version.
        /// </summary>
        public static string UrlBFV1 = "https://fapi.binance.com/fapi/";
        /// <summary>
        /// HMAC key for every signed call, read on each signing, so it must be assigned before the
        /// first signed request; Encoding.GetBytes throws ArgumentNullException on a null string.
        /// It is only used locally and is never added to a request.
        /// </summary>
        public static string SecretKeyBF;
        /// <summary>
        /// Sent as the X-MBX-APIKEY header on every request in this class, signed or not.
        /// </summary>
        public static string PublicKeyBF;

        // Current UTC time in milliseconds
        public static long CurrentTimeInMilliseconds()
        {
            // Milliseconds since the Unix epoch in UTC, for example 1500 for one and a half
            // seconds past it; local time zone does not affect the value.
            return  DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
        //HMACSHA256 Signature
        public static string SignatureBinanceFutures(string par)
        {
            string firma;
            // The caller's text is hashed exactly as given, so it must match the query string the
            // server sees character for character.
            byte[] parCaracter = Encoding.UTF8.GetBytes(par);
            using (var hmacsha256 = new HMACSHA256(Encoding.UTF8.GetBytes(SecretKeyBF)))
            {
                // BitConverter gives dash-separated upper-case hex, for example bytes 0xAB, 0x01
                // become "AB-01" and then "AB01"; a SHA-256 digest always yields 64 hex
                // characters.
                firma = BitConverter.ToString(hmacsha256.ComputeHash(parCaracter)).Replace("-", string.Empty);
            }
            return firma;
        }
         //HMACSHA256 Signature
        public static string GenerateSignature(List<Parameter> parameters)
        {
            // Joins the parameters in list order as name=value pairs, for example symbol=BTCUSDT
            // and side=BUY give "symbol=BTCUSDT&side=BUY&" before the trim. A null value adds
            // "name=" because the null-conditional result concatenates as empty; an empty list
            // signs an empty string.
            string queryString = "";
            foreach (Parameter param in parameters)
            {
                queryString = queryString + param.Name + "=" + param.Value?.ToString() + "&";

            }
            // Drops the single trailing separator left by the loop; values are not URL-encoded
            // here.
            queryString = queryString.TrimEnd('&');
                // Calcular la firma HMAC SHA256
                var encoding = new UTF8Encoding();
                byte[] keyBytes = encoding.GetBytes(SecretKeyBF);
                byte[] messageBytes = encoding.GetBytes(queryString);
                using (var hmacsha256 = new HMACSHA256(keyBytes))
                {
                    // Same digest as SignatureBinanceFutures for the same text and key, but
                    // returned in lower-case hex.
                    return BitConverter.ToString(hmacsha256.ComputeHash(messageBytes)).Replace("-", string.Empty).ToLower();
                }

        }

        // Crear nueva orden market para Cliente.
        public static async Task<RestResponse> PostMarketNewOrderBFforClientAsync(string symbol, string side, string quantity, string newClientOrderId, RestClient RestClientfapiV1)
        {
            // Upper-casing before both the query parameter and the signed text keeps the two
            // identical.
            symbol = symbol.ToUpper();
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();

            // Leading slash on the resource is combined with the caller's client base URL, which
            // must point at the futures API root.
            var request = new RestRequest("/v1/order", Method.Post);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            request.AddQueryParameter("symbol", symbol, encode: true);
            request.AddQueryParameter("side", side, encode: true);
            request.AddQueryParameter("type", "MARKET", encode: true);
            request.AddQueryParameter("quantity", quantity, encode: true);
            request.AddQueryParameter("newClientOrderId", newClientOrderId, encode: true);
            // Asks for the RESULT response form; this literal and "MARKET" are written into the
            // signed text below in the same order as added here.
            request.AddQueryParameter("newOrderRespType", "RESULT", encode: true);
            request.AddQueryParameter("timestamp", timestampString, encode: true);
            // The signed text repeats every query parameter in the order and form it is added
            // above; adding, removing or reordering a parameter without updating this string makes
            // the signature disagree with the sent query.
            request.AddQueryParameter("signature", SignatureBinanceFutures("symbol=" + symbol + "&side=" + side + "&type=MARKET" + "&quantity=" + quantity + "&newClientOrderId=" + newClientOrderId + "&newOrderRespType=RESULT&timestamp=" + timestampString), encode: true);
            return await RestClientfapiV1.ExecutePostAsync(request);
        }
        //Crear nueva orden test
        public static async Task<RestResponse> PostTestNewOrderAsync(string symbol, string side, string type, string timeInForce, string quantity, string price, string newClientOrderId)
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();

            // A new client is built per call and disposed when the method returns.
            using var client = new RestClient(UrlBFV1);
            var request = new RestRequest("/v1/order/test", Method.Post);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            request.AddQueryParameter("symbol", symbol, encode: true);
            request.AddQueryParameter("side", side, encode: true);
            request.AddQueryParameter("type", type, encode: true);
            request.AddQueryParameter("timeInForce", timeInForce, encode: true);
            request.AddQueryParameter("quantity", quantity, encode: true);
            request.AddQueryParameter("price", price, encode: true);
            request.AddQueryParameter("newClientOrderId", newClientOrderId, encode: true);
            request.AddQueryParameter("timestamp", timestampString, encode: true);
            // All seven order fields plus timestamp are signed in the order they are added,
            // including timeInForce and price, so they are sent even when a caller has no use for
            // them.
            request.AddQueryParameter("signature", SignatureBinanceFutures("symbol=" + symbol + "&side=" + side + "&type=" + type + "&timeInForce=" + timeInForce + "&quantity=" + quantity + "&price=" + price + "&newClientOrderId=" + newClientOrderId + "&timestamp=" + timestampString), encode: true);


            return await client.ExecutePostAsync(request);
        }
        // Crear multiples ordenes de una sola vez.
        public static async Task<RestResponse> PostMarketNewBatchOrdersBFforClientAsync(string batchOrders, RestClient RestClientfapiV1)
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            var request = new RestRequest("/v1/batchOrders", Method.Post);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            // EscapeDataString percent-encodes every reserved character, for example a space
            // becomes %20 and a bracket %5B, and encode: false stops RestSharp from encoding that
            // result again.
            request.AddQueryParameter("batchOrders", Uri.EscapeDataString(batchOrders), encode: false);
            request.AddQueryParameter("timestamp", timestampString, encode: true);
            // The signed string must match the bytes the server receives, so batchOrders is
            // URL-encoded once here, sent without a second encoding and signed as that same text.
            request.AddQueryParameter("signature", SignatureBinanceFutures("batchOrders=" + Uri.EscapeDataString(batchOrders) + "&timestamp=" + timestampString), encode: true);
            return await RestClientfapiV1.ExecutePostAsync(request);
        }
        // Crear nueva orden market
        public static async Task<RestResponse> PostMarketNewOrderBFAsync(string symbol, string side, string quantity, string newClientOrderId)
        {
            symbol = symbol.ToUpper();
            string type = "MARKET";
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            using var client = new RestClient(UrlBFV1);
            var request = new RestRequest("/v1/order", Method.Post);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            request.AddQueryParameter("symbol", symbol, encode: true);
            request.AddQueryParameter("side", side, encode: true);
            request.AddQueryParameter("type", type, encode: true);
            request.AddQueryParameter("quantity", quantity, encode: true);
            request.AddQueryParameter("newClientOrderId", newClientOrderId, encode: true);
            request.AddQueryParameter("newOrderRespType", "RESULT", encode: true);
            request.AddQueryParameter("timestamp", timestampString, encode: true);
            request.AddQueryParameter("signature", SignatureBinanceFutures("symbol=" + symbol + "&side=" + side + "&type=" + type + "&quantity=" + quantity + "&newClientOrderId=" + newClientOrderId + "&newOrderRespType=RESULT&timestamp=" + timestampString), encode: true);
            return await client.ExecutePostAsync(request);
        }
        //Server Time for client
        public static async Task<RestResponse> ServerTimeBFV1forClientAsync(RestClient RestClientfapiV1)
        {
            // Unsigned call: no timestamp or signature, only the API key header.
            var request = new RestRequest("/v1/time", Method.Get);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            return await RestClientfapiV1.ExecuteGetAsync(request);

        }
        //Obt Account Info for client
        public static async Task<RestResponse> AccountInfoBFV2forClientAsync(RestClient RestClientfapiV2)
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            var request = new RestRequest("/v2/account", Method.Get);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            // For a GET, RestSharp places these GetOrPost parameters in the query string, so the
            // signature covers exactly "timestamp=<value>".
            request.AddParameter("timestamp", timestampString, encode: true);
            request.AddParameter("signature", SignatureBinanceFutures("timestamp=" + timestampString), encode: true);
            return await RestClientfapiV2.ExecuteGetAsync(request);
        }
        //Obt Balance Info
        public static async Task<List<BalanceInfoBFV2>> GetBalanceInfoBFV2Async()
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            // Uses its own client from UrlBFV2 rather than a caller's client.
            using var client = new RestClient(UrlBFV2);
            var request = new RestRequest("/v2/balance", Method.Get);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            request.AddParameter("timestamp", timestampString, encode: true);
            request.AddParameter("signature", SignatureBinanceFutures("timestamp=" + timestampString), encode: true);
            var response = await client.ExecuteGetAsync(request);
            // A failed request yields an empty list, so callers cannot tell a failure from an
            // account with no balances.
            if (response.IsSuccessful)
            {
                // Lógica para manejar los datos si la solicitud es exitosa
         
                return JsonConvert.DeserializeObject<List<BalanceInfoBFV2>>(response.Content);
            } else
            {
                // Returned instead of throwing, so a failed request is never surfaced as an
                // exception from this method.
                return new List<BalanceInfoBFV2>();
            }
        }
        //Obt Position Info - para Cliente solo
        public static async Task<RestResponse> GetPositionInfoBFV2forClientAsync(RestClient RestClientfapiV2)
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            // Same signing shape as the account call: only the timestamp is signed.
            var request = new RestRequest("/v2/positionRisk", Method.Get);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            request.AddParameter("timestamp", timestampString, encode: true);
            request.AddParameter("signature", SignatureBinanceFutures("timestamp=" + timestampString), encode: true);
            return await RestClientfapiV2.ExecuteGetAsync(request);
        }
        // Exchange Information
        public static async Task<RestResponse> ExchangeInfoBFV1Async()
        {

            // Unsigned request on a client built and disposed within this call.
            using var client = new RestClient(UrlBFV1);
            var request = new RestRequest("/v1/exchangeInfo", Method.Get);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            RestResponse response = await client.ExecuteGetAsync(request);
            if (response.IsSuccessful)
            {
                // Lógica para manejar los datos si la solicitud es exitosa
                return response;
               
            } else
            {
                // Callers must check for null; the failed response itself, with its status and
                // content, is not passed on.
                return null;
            }
        }
        // Get all orders
        public static async Task<RestResponse> CheckAllOrderBFV1forClientAsync(string symbol, RestClient RestClientfapiV1)
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            var request = new RestRequest("/v1/allOrders", Method.Get);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            // The symbol is sent and signed as given, without the upper-casing other calls apply,
            // so the caller must pass it in the exchange's form.
            request.AddParameter("symbol", symbol, encode: true);
            request.AddParameter("timestamp", timestampString, encode: true);
            request.AddParameter("signature", SignatureBinanceFutures("symbol=" + symbol + "&timestamp=" + timestampString), encode: true);

            return await RestClientfapiV1.ExecuteGetAsync(request);
        }
        //Obt lista simbolo de Precios y Cotizacion para client
        public static async Task<RestResponse> GetSymbolPriceTickerListBFforClientAsync(RestClient RestClientfapiV1)
        {
            // Unsigned and parameterless; the raw response is returned for the caller to parse.
            var request = new RestRequest("/v1/ticker/price", Method.Get);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            return await RestClientfapiV1.ExecuteGetAsync(request);
        }
        // Crear escuchador de claves de usuario for client
        public static async Task<RestResponse> PostListenKeyBFforClientAsync(RestClient RestClientfapiV1)
        {
            // Unsigned POST carrying only the API key header; the response body is returned
            // unparsed to the caller.
            var request = new RestRequest("/v1/listenKey", Method.Post);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            return await RestClientfapiV1.ExecutePostAsync(request);
        }
        //Mantener escuchador de datos de usuario
        public static async Task<bool> KeepAliveUserDataStreamBFAsync()
        {
            using var client = new RestClient(UrlBFV1);
            var request = new RestRequest("/v1/listenKey", Method.Put);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            // The reply body is discarded; only IsSuccessful reaches the caller.
            var response = await client.ExecutePutAsync(request);
            if (response.IsSuccessful)
            {
                // Lógica para manejar los datos si la solicitud es exitosa
                return true;

            } else
            {
                return false;
            }
        }
        // Cerrar el escuchador del datastreaming
        public static async Task<bool> CloseUserDataStreamBFAsync()
        {
            using var client = new RestClient(UrlBFV1);
            var request = new RestRequest("/v1/listenKey", Method.Delete);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);

            // As with the keep-alive call, the result is reduced to IsSuccessful and the body is
            // dropped.
            var response = await client.ExecuteDeleteAsync(request);
            if (response.IsSuccessful)
            {
                return true;
            } else
            {
                return false;
            }
        }
        // Obt position mode para cliente
        public static async Task<RestResponse> GetPositioModeBFV1forClientAsync(RestClient RestClientfapiV1)
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            // GET with timestamp-only signature, same shape as the account and position calls.
            var request = new RestRequest("/v1/positionSide/dual", Method.Get);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            request.AddParameter("timestamp", timestampString, encode: true);
            request.AddParameter("signature", SignatureBinanceFutures("timestamp=" + timestampString), encode: true);
            return await RestClientfapiV1.ExecuteGetAsync(request);
        }
        //Change position mode for client
        public static async Task<RestResponse> ChangePositionModeBFforClientAsync(bool dualSidePosition, RestClient RestClientfapiV1)
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            var request = new RestRequest("/v1/positionSide/dual", Method.Post);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            // bool.ToString gives "True" or "False"; ToLower makes it "true" or "false" before
            // sending.
            request.AddQueryParameter("dualSidePosition", dualSidePosition.ToString().ToLower(), encode: true);
            request.AddQueryParameter("timestamp", timestampString, encode: true);
            // The exchange takes "true" or "false" in lower case; the same text is sent and signed.
            request.AddQueryParameter("signature", SignatureBinanceFutures("dualSidePosition=" + dualSidePosition.ToString().ToLower() + "&timestamp=" + timestampString), encode: true);
            return await RestClientfapiV1.ExecutePostAsync(request);
        }
        // Obt multi-assets mode para cliente
        public static async Task<RestResponse> GetMultiAssetsModeBFV1forClientAsync(RestClient RestClientfapiV1)
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            // Read side of the multi-assets setting, signed over the timestamp only.
            var request = new RestRequest("/v1/multiAssetsMargin", Method.Get);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            request.AddParameter("timestamp", timestampString, encode: true);
            request.AddParameter("signature", SignatureBinanceFutures("timestamp=" + timestampString), encode: true);
            return await RestClientfapiV1.ExecuteGetAsync(request);
        }
        // Change multi-assets mode for client
        public static async Task<RestResponse> ChangeMultiAssetsModeBFforClientAsync(bool multiAssetsMargin, RestClient RestClientfapiV1)
        {
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            var request = new RestRequest("/v1/multiAssetsMargin", Method.Post);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            // Same lower-casing as the position mode call, for example false becomes "false".
            request.AddQueryParameter("multiAssetsMargin", multiAssetsMargin.ToString().ToLower(), encode: true);
            request.AddQueryParameter("timestamp", timestampString, encode: true);
            // Same rule as the position mode call: the lower-case bool text is both sent and
            // signed.
            request.AddQueryParameter("signature", SignatureBinanceFutures("multiAssetsMargin=" + multiAssetsMargin.ToString().ToLower() + "&timestamp=" + timestampString), encode: true);
            return await RestClientfapiV1.ExecutePostAsync(request);
        }
        //Change margin Type
        public static async Task<RestResponse> ChangeMarginTypeBFforClientAsync(string symbol, string marginType, RestClient RestClientfapiV1)
        {
            // Upper-cased so the sent symbol and the signed symbol agree; marginType is sent and
            // signed unchanged.
            symbol = symbol.ToUpper();
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();

            var request = new RestRequest("/v1/marginType", Method.Post);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            request.AddQueryParameter("symbol", symbol, encode: true);
            request.AddQueryParameter("marginType", marginType, encode: true);
            request.AddQueryParameter("timestamp", timestampString, encode: true);
            request.AddQueryParameter("signature", SignatureBinanceFutures("symbol=" + symbol + "&marginType=" + marginType + "&timestamp=" + timestampString), encode: true);
            return await RestClientfapiV1.ExecutePostAsync(request);
        }
        // Change initial Leverage
        public static async Task<RestResponse> ChangeLeverageBFforClientAsync(string symbol, int leverage, RestClient RestClientfapiV1)
        {
            symbol = symbol.ToUpper();
            long timestamp = CurrentTimeInMilliseconds();
            string timestampString = timestamp.ToString();
            var request = new RestRequest("/v1/leverage", Method.Post);
            request.AddHeader("X-MBX-APIKEY", PublicKeyBF);
            request.AddQueryParameter("symbol", symbol, encode: true);
            // int.ToString is used both here and in the signed text, so the two stay identical,
            // for example 20 becomes "20" in both places.
            request.AddQueryParameter("leverage", leverage.ToString(), encode: true);
            request.AddQueryParameter("timestamp", timestampString, encode: true);
            request.AddQueryParameter("signature", SignatureBinanceFutures("symbol=" + symbol + "&leverage=" + leverage.ToString() + "&timestamp=" + timestampString), encode: true);
            return await RestClientfapiV1.ExecutePostAsync(request);
        }
     
    }
}
