/*
 * Checks how BinanceCore signs and routes its requests against a LoopbackServer, and how several
 * reply types map from JSON. Each request test points a RestClient at the server's fapi/ path and
 * calls the forClient variants of the order, account and mode calls. It then reads the recorded
 * requests in call order and checks the method, the path, the query's parameter order, the API key
 * header and the HMAC signature. BinanceCore's keys and URLs are static, so each test sets the
 * ones it relies on. Test runs are not parallel, so they cannot overwrite each other's settings.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using TradeTable.Binance;
using Xunit;

namespace TradeTable.Tests
{
    public class BinanceCoreTests
    {
        /// <summary>
        /// Takes everything after the first '?'. When there is none, IndexOf gives -1, Substring(0)
        /// is taken and the whole string is returned.
        /// </summary>
        private static string Query(string rawUrl) => rawUrl.Substring(rawUrl.IndexOf('?') + 1);

        /// <summary>
        /// The signature must be the HMAC of the query exactly as the server receives it.
        /// </summary>
        private static void AssertSigned(string rawUrl, string secret)
        {
            string query = Query(rawUrl);
            // Everything before "&signature=" counts as the signed part and everything after it as
            // the signature. A parameter placed after the signature therefore fails the check, and
            // at > 0 also rejects a query that begins with it.
            int at = query.IndexOf("&signature=", StringComparison.Ordinal);
            Assert.True(at > 0, rawUrl);
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret));
            // Convert.ToHexString yields upper case, so the comparison ignores case and a
            // lower-case signature from the client still matches.
            string expected = Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(query.Substring(0, at))));
            Assert.Equal(expected, query.Substring(at + "&signature=".Length), ignoreCase: true);
        }

        [Fact]
        public void SignatureMatchesThePublishedExample()
        {
            BinanceCore.SecretKeyBF = "NhqMdurVZNhDcYAxH3XZu3Mcz5G0HFvS2l1XCnSvHtJF41MWplbaD0D1H7pFTf7v";
            // A fixed secret and a fixed query must give exactly this upper-case hex string, so
            // any change to how the query is signed shows up here.
            string signature = BinanceCore.SignatureBinanceFutures("symbol=LTCBTC&side=BUY&type=LIMIT&timeInForce=GTC&quantity=1&price=0.1&recvWindow=5000&timestamp=1499827319559");
            Assert.Equal("C8DB56825AE71D6D79447849E617115F4A920FA2ACDCAB2B053C4B2838BD6B71", signature);
        }

        [Fact]
        public async Task SignedOrderAndAccountRequestsReachTheServer()
        {
            BinanceCore.SecretKeyBF = "test-secret";
            BinanceCore.PublicKeyBF = "test-key";
            // Three replies are queued for the three calls, in call order; a fourth request would
            // get 404.
            using var server = new LoopbackServer((200, "{}"), (200, "{}"), (200, "[]"));
            using var client = new RestClient(server.Url + "fapi/");

            // The symbol goes in lower case, and the URL check expects it upper-cased.
            // newOrderRespType=RESULT and the timestamp are added by the call itself.
            await BinanceCore.PostMarketNewOrderBFforClientAsync("btcusdt", "BUY", "0.5", "123", client);
            await BinanceCore.AccountInfoBFV2forClientAsync(client);
            await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync("[{\"symbol\":\"BTCUSDT\", \"side\":\"BUY\"}]", client);

            var requests = server.Requests.ToArray();
            Assert.Equal("POST", requests[0].Method);
            // StartsWith is used because the timestamp varies. The parameter order before it is
            // fixed, since the signature covers the query exactly as sent.
            Assert.StartsWith("/fapi/v1/order?symbol=BTCUSDT&side=BUY&type=MARKET&quantity=0.5&newClientOrderId=123&newOrderRespType=RESULT&timestamp=", requests[0].RawUrl);
            Assert.Equal("test-key", requests[0].ApiKey);
            AssertSigned(requests[0].RawUrl, "test-secret");

            Assert.Equal("GET", requests[1].Method);
            Assert.StartsWith("/fapi/v2/account?timestamp=", requests[1].RawUrl);
            AssertSigned(requests[1].RawUrl, "test-secret");

            // Only the path and the parameter name are checked here; the signature check covers
            // the rest of the query as received.
            Assert.StartsWith("/fapi/v1/batchOrders?batchOrders=", requests[2].RawUrl);
            AssertSigned(requests[2].RawUrl, "test-secret");
        }

        [Fact]
        public async Task ModeChangesSendLowerCaseBooleans()
        {
            BinanceCore.SecretKeyBF = "test-secret";
            using var server = new LoopbackServer((200, "{}"), (200, "{}"));
            using var client = new RestClient(server.Url + "fapi/");

            // The flags must reach the query as lower-case true and false, as the next asserts
            // require, and not as bool.ToString's True and False.
            await BinanceCore.ChangePositionModeBFforClientAsync(true, client);
            await BinanceCore.ChangeMultiAssetsModeBFforClientAsync(false, client);

            var requests = server.Requests.ToArray();
            Assert.StartsWith("/fapi/v1/positionSide/dual?dualSidePosition=true&timestamp=", requests[0].RawUrl);
            AssertSigned(requests[0].RawUrl, "test-secret");
            Assert.StartsWith("/fapi/v1/multiAssetsMargin?multiAssetsMargin=false&timestamp=", requests[1].RawUrl);
            AssertSigned(requests[1].RawUrl, "test-secret");
        }

        [Fact]
        public void ProfileAndOrderUpdateRepliesBindTheirKeys()
        {
            // userPrincipalName must bind to the property named Upn, and businessPhones to a
            // collection holding one entry.
            var profile = JsonConvert.DeserializeObject<MSGraphProp>("{\"businessPhones\":[\"+1 425 555 0109\"],\"jobTitle\":\"Trader\",\"userPrincipalName\":\"user@example.com\"}");
            Assert.Equal(("+1 425 555 0109", "Trader", "user@example.com"), (profile.BusinessPhones.Single(), profile.JobTitle, profile.Upn));

            var update = JsonConvert.DeserializeObject<OrderUpdateBF>("{\"e\":\"ORDER_TRADE_UPDATE\",\"E\":1568879465651,\"o\":{\"s\":\"BTCUSDT\",\"i\":8886774,\"t\":5000000001}}");
            // The trade id is above int.MaxValue (2147483647), so TradeId must be a long to hold
            // it.
            Assert.Equal(5000000001L, update.Order.TradeId);
        }

        [Fact]
        public void BookTickerMessageKeepsItsCaseDistinctFieldsApart()
        {
            // The quoted prices parse to decimals and the extra u and T keys are ignored. E must
            // land in EventTime, while e, which differs only by case, stays separate.
            var ticker = JsonConvert.DeserializeObject<BookTickerStreamBF>("{\"stream\":\"btcusdt@bookTicker\",\"data\":{\"e\":\"bookTicker\",\"u\":400900217,\"E\":1568014460893,\"T\":1568014460891,\"s\":\"BTCUSDT\",\"b\":\"25.3519\",\"B\":\"31.21\",\"a\":\"25.3652\",\"A\":\"40.66\"}}").Data;

            Assert.Equal(("BTCUSDT", 25.3519m, 31.21m, 25.3652m, 40.66m, 1568014460893L), (ticker.Symbol, ticker.BidPrice, ticker.BidQty, ticker.AskPrice, ticker.AskQty, ticker.EventTime));
        }

        [Fact]
        public async Task ExchangeInfoIsNullOnAFailedReply()
        {
            // The first request gets 500 and the second 200, so the same call is checked on
            // failure and then on success.
            using var server = new LoopbackServer((500, "{}"), (200, "{\"symbols\":[]}"));
            BinanceCore.UrlBFV1 = server.Url + "fapi/";
            BinanceCore.PublicKeyBF = "test-key";

            // A failed reply yields null, not a response carrying the error status.
            Assert.Null(await BinanceCore.ExchangeInfoBFV1Async());
            var response = await BinanceCore.ExchangeInfoBFV1Async();
            Assert.Equal("{\"symbols\":[]}", response.Content);
            // The exchange-info call sends no query string at all, neither timestamp nor
            // signature.
            Assert.Equal("/fapi/v1/exchangeInfo", server.Requests.Last().RawUrl);
        }
    }
}
