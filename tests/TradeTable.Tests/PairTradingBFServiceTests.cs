/*
 * Drives PairTradingBFService.CheckActiveGroupAsync one price tick at a time against a single pair
 * group built by the helpers below, then checks the line and group state left behind. In test mode
 * the service trades without the exchange. Otherwise Exchange points the static REST client at a
 * loopback server, the service posts both leg orders as one batch, and SentOrders decodes that
 * batch from the request URL. Spreads in the canned fills are leg 1 price minus twice leg 2 price,
 * matching Ratio2 = 2. The final theory checks CheckResponseTwo, which pairs the batch replies
 * with the two legs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Localization;
using Newtonsoft.Json.Linq;
using RestSharp;
using TradeTable.Binance;
using TradeTable.Models;
using TradeTable.Services;
using Xunit;

namespace TradeTable.Tests
{
    public class PairTradingBFServiceTests
    {
        /// <summary>
        /// Direction and status labels come from the localized string table, so the tests compare
        /// against the same values the service reads.
        /// </summary>
        private static readonly string Long = StringTable.GetString64();
        private static readonly string Short = StringTable.GetString69();
        private static readonly string Failed = StringTable.GetString8();

        /// <summary>
        /// Builds an enabled line in group 1 with quantities 1 and 2. NextPriceIndex sits one step
        /// past the entry in the trade direction: entry 10 gives 11 for Long and 9 otherwise. Leg 2
        /// opens on the side opposite leg 1, and each close side is the reverse of its open side.
        /// </summary>
        private static LineSettingsBF Line(string direction, decimal entry, decimal takeProfit, decimal stopLoss, int lineId = 1, bool inPosition = false)
        {
            bool isLong = direction == Long;
            return new LineSettingsBF
            {
                LineId = lineId,
                Group = 1,
                Qty1 = 1,
                Qty2 = 2,
                EntryPrice = entry,
                LineTakeProfit = takeProfit,
                ActualStopLoss = stopLoss,
                NextPriceIndex = isLong ? entry + 1 : entry - 1,
                InPosition = inPosition,
                Enable = true,
                OpenSide1 = isLong ? StringTable.GetString254() : StringTable.GetString257(),
                OpenSide2 = isLong ? StringTable.GetString257() : StringTable.GetString254(),
                CloseSide1 = isLong ? StringTable.GetString257() : StringTable.GetString254(),
                CloseSide2 = isLong ? StringTable.GetString254() : StringTable.GetString257(),
                LinePathBFList = new List<LinePathBF>()
            };
        }

        /// <summary>
        /// Wraps the lines in enabled group 1, trading btcusdt against ethusdt at ratio 1:2 with
        /// slippage 0.5. TakeProfit and StopLoss are copied from the first line, and the stop tests
        /// show a closed line's stop falling back to that value. The symbols are lower case while
        /// Tick passes upper case, so the opening tests pass only because the gate's symbol match
        /// ignores case.
        /// </summary>
        private static GroupSettingsBF Group(string direction, bool testMode, params LineSettingsBF[] lines)
        {
            return new GroupSettingsBF
            {
                GroupId = 1,
                Direction = direction,
                Symbol1 = "btcusdt",
                Symbol2 = "ethusdt",
                Ratio1 = 1,
                Ratio2 = 2,
                LotRatio = 1,
                TakeProfit = lines[0].LineTakeProfit,
                StopLoss = lines[0].ActualStopLoss,
                Slippage = 0.5m,
                NoLossPrice = 1,
                Enable = true,
                TestMode = testMode,
                LineSettingsBFList = lines.ToList()
            };
        }

        /// <summary>
        /// Runs one tick with the spread ask and bid, using fresh manage, failure and wait objects
        /// unless some are given. The fixed leg quotes, as the expected-price asserts show, are leg
        /// 1 ask 101, leg 2 ask 46, leg 1 bid 100 and leg 2 bid 45. It returns the text the service
        /// reports.
        /// </summary>
        private static Task<string> Tick(GroupSettingsBF group, decimal ask, decimal bid, BindingList<ManageGroupBF> manage = null, TradingFails fails = null, string symbol1 = "BTCUSDT")
        {
            return PairTradingBFService.CheckActiveGroupAsync(new BindingList<GroupSettingsBF> { group }, manage ?? new BindingList<ManageGroupBF>(),
                fails ?? new TradingFails(), new WaitTime(), symbol1, "ETHUSDT", ask, bid, 101m, 46m, 100m, 45m);
        }

        /// <summary>
        /// Answers the next request with status 200 and the given body, and repoints the static
        /// client and keys that the service reads. Because these are statics, every real-mode test
        /// calls this before its tick. The using declaration at each call site disposes the server
        /// when the test ends.
        /// </summary>
        private static LoopbackServer Exchange(string reply)
        {
            var server = new LoopbackServer((200, reply));
            MainWindow.RestClientfapiV1 = new RestClient(server.Url + "fapi/");
            BinanceCore.PublicKeyBF = "test-key";
            BinanceCore.SecretKeyBF = "test-secret";
            return server;
        }

        private static JArray SentOrders(LoopbackServer server)
        {
            // Exactly one request means the service sent both legs in a single batchOrders call.
            string rawUrl = server.Requests.Single().RawUrl;
            Assert.StartsWith("/fapi/v1/batchOrders?batchOrders=", rawUrl);
            // The StartsWith check guarantees batchOrders is the first query parameter. Its value
            // is URL-encoded JSON holding one object per leg, in leg order.
            string batch = rawUrl.Split('?')[1].Split('&')[0].Substring("batchOrders=".Length);
            return JArray.Parse(WebUtility.UrlDecode(batch));
        }

        [Fact]
        public async Task LongLineOpensInTestModeWhenTheAskReachesItsEntry()
        {
            var line = Line(Long, 10, 20, 5);
            // Ask 9.8 has reached the Long entry of 10 and is 0.2 past it, inside the group's 0.5
            // slippage.
            await Tick(Group(Long, true, line), 9.8m, 9.6m);

            Assert.True(line.InPosition);
            Assert.Equal(-0.4m, line.LinePnL);
        }

        [Fact]
        public async Task LongLineOpensForRealWithBothLegsFilled()
        {
            var line = Line(Long, 10, 20, 5);
            // The replies come back in the opposite order to the orders, ETH first. The asserts on
            // ids 11 and 22 therefore show that replies are matched to legs by symbol, not by
            // position.
            using var server = Exchange("[{\"symbol\":\"ETHUSDT\",\"orderId\":22,\"avgPrice\":\"45\",\"status\":\"FILLED\"},{\"symbol\":\"BTCUSDT\",\"orderId\":11,\"avgPrice\":\"100.2\",\"status\":\"FILLED\"}]");

            await Tick(Group(Long, false, line), 9.8m, 9.6m);

            var orders = SentOrders(server);
            Assert.Equal(new[] { "BTCUSDT", "ETHUSDT" }, orders.Select(o => (string)o["symbol"]));
            Assert.Equal(new[] { line.OpenSide1.ToUpper(), line.OpenSide2.ToUpper() }, orders.Select(o => (string)o["side"]));
            // Quantities are the line's Qty1 and Qty2. The two client order ids are consecutive,
            // starting from OpenOrderId1.
            Assert.Equal(new[] { "1", "2" }, orders.Select(o => (string)o["quantity"]));
            Assert.Equal(line.OpenOrderId1.ToString(), (string)orders[0]["newClientOrderId"]);
            Assert.Equal(line.OpenOrderId1 + 1, line.OpenOrderId2);
            Assert.True(line.InPosition);
            Assert.False(line.Busy);
            Assert.Equal(11, line.OpenAutoOrderId1);
            Assert.Equal(22, line.OpenAutoOrderId2);
            Assert.Equal("FILLED", line.OpenOrderStatus1);
            // Expected prices are the quotes each leg crosses: leg 1 at its ask 101, leg 2 at its
            // bid 45.
            Assert.Equal(101m, line.OpenExpectedPrice1);
            Assert.Equal(45m, line.OpenExpectedPrice2);
            // The real spread is 100.2 - 2 * 45 = 10.2, so every level moves up by 0.2.
            Assert.Equal(0.2m, line.DeltaEntryPrice);
            Assert.Equal(10.2m, line.EntryPrice);
            Assert.Equal(20.2m, line.LineTakeProfit);
            Assert.Equal(5.2m, line.ActualStopLoss);
        }

        [Fact]
        public async Task ReopeningWithoutAveragePricesDropsTheEarlierFillShift()
        {
            var line = Line(Long, 10, 20, 5);
            line.DeltaEntryPrice = 0.2m;
            // Both replies are NEW with avgPrice 0, so no real spread can be formed. The 0.2 left
            // from an earlier fill is reset to 0, and the entry stays at 10.
            using var server = Exchange("[{\"symbol\":\"BTCUSDT\",\"orderId\":11,\"avgPrice\":\"0\",\"status\":\"NEW\"},{\"symbol\":\"ETHUSDT\",\"orderId\":22,\"avgPrice\":\"0\",\"status\":\"NEW\"}]");

            await Tick(Group(Long, false, line), 9.8m, 9.6m);

            Assert.True(line.InPosition);
            Assert.Equal(0m, line.DeltaEntryPrice);
            Assert.Equal(10m, line.EntryPrice);
        }

        [Fact]
        public async Task LongLineClosesOnTakeProfit()
        {
            var line = Line(Long, 10, 20, 5, inPosition: true);
            var group = Group(Long, false, line);
            // With ReEnTrailStop set, the line stays enabled after the close. The stop-loss test
            // below leaves it off, and there the line is disabled.
            group.ReEnTrailStop = true;
            using var server = Exchange("[{\"symbol\":\"BTCUSDT\",\"orderId\":31,\"avgPrice\":\"111\",\"status\":\"FILLED\"},{\"symbol\":\"ETHUSDT\",\"orderId\":32,\"avgPrice\":\"45\",\"status\":\"FILLED\"}]");

            // The line is in position and the bid of 20.5 has passed its take profit of 20.
            await Tick(group, 20.7m, 20.5m);

            var orders = SentOrders(server);
            Assert.Equal(new[] { line.CloseSide1.ToUpper(), line.CloseSide2.ToUpper() }, orders.Select(o => (string)o["side"]));
            Assert.Equal(line.CloseOrderId1.ToString(), (string)orders[0]["newClientOrderId"]);
            Assert.False(line.InPosition);
            Assert.True(line.Enable);
            Assert.Equal(100m, line.CloseExpectedPrice1);
            // The close fills give 111 - 2 * 45 = 21, which is 1 above the take profit, so
            // DeltaClosePrice is 1. Leg 1 is expected at its bid of 100.
            Assert.Equal(21m, line.RealClosePrice);
            Assert.Equal(1m, line.DeltaClosePrice);
            // NextPriceIndex is still the entry + 1 set by the Line helper, so the close leaves it
            // unchanged.
            Assert.Equal(11m, line.NextPriceIndex);
        }

        [Fact]
        public async Task LongLineClosesOnStopLossAndStaysOffWithoutTrailing()
        {
            var line = Line(Long, 10, 20, 5, inPosition: true);
            // The line's live stop of 7 differs from the group's stop of 5, which makes the reset
            // after closing visible.
            line.ActualStopLoss = 7;
            var group = Group(Long, false, line);
            group.StopLoss = 5;
            using var server = Exchange("[{\"symbol\":\"BTCUSDT\",\"orderId\":41,\"avgPrice\":\"96\",\"status\":\"FILLED\"},{\"symbol\":\"ETHUSDT\",\"orderId\":42,\"avgPrice\":\"45\",\"status\":\"FILLED\"}]");

            // Bid 6.9 has fallen through the line's stop of 7.
            await Tick(group, 7.1m, 6.9m);

            Assert.Single(server.Requests);
            Assert.False(line.InPosition);
            Assert.False(line.Enable);
            Assert.Equal(5m, line.ActualStopLoss);
            // The stop fills give 96 - 2 * 45 = 6 as the real close, and the line's stop returns
            // to the group's 5.
            Assert.Equal(6m, line.RealClosePrice);
        }

        [Fact]
        public async Task ShortLineOpensAtTheBidAndClosesAtItsTakeProfit()
        {
            // Short levels are mirrored: take profit 5 sits below the entry of 10 and the stop 15
            // above it.
            var line = Line(Short, 10, 5, 15);
            var group = Group(Short, true, line);

            // The Short line opens when the bid rises to its entry: 10.2 is 0.2 past 10, inside
            // the 0.5 slippage.
            await Tick(group, 10.4m, 10.2m);

            Assert.True(line.InPosition);
            // Test mode moves the levels to the bid it opened at.
            Assert.Equal(10.2m, line.EntryPrice);
            Assert.Equal(5.2m, line.LineTakeProfit);
            Assert.Equal(-0.2m, line.LinePnL);

            group.TestMode = false;
            using var server = Exchange("[{\"symbol\":\"BTCUSDT\",\"orderId\":51,\"avgPrice\":\"95\",\"status\":\"FILLED\"},{\"symbol\":\"ETHUSDT\",\"orderId\":52,\"avgPrice\":\"45\",\"status\":\"FILLED\"}]");
            // Same group, now in real mode. Ask 5.1 has dropped below the shifted take profit of
            // 5.2, so the line closes through the exchange.
            await Tick(group, 5.1m, 4.9m);

            Assert.Equal(new[] { line.CloseSide1.ToUpper(), line.CloseSide2.ToUpper() }, SentOrders(server).Select(o => (string)o["side"]));
            Assert.False(line.InPosition);
            // Buying leg 1 back takes its ask, selling leg 2 its bid.
            Assert.Equal((101m, 45m), (line.CloseExpectedPrice1, line.CloseExpectedPrice2));
            // The fills give 95 - 2 * 45 = 5.
            Assert.Equal(5m, line.RealClosePrice);
            // NextPriceIndex started at 9 (entry - 1) and keeps the 0.2 shift from opening. The
            // stop falls back to the group's StopLoss of 15, which was copied from the line when
            // the group was built.
            Assert.Equal(9.2m, line.NextPriceIndex);
            Assert.Equal(15m, line.ActualStopLoss);
        }

        [Fact]
        public async Task SpreadPastTheSlippageLimitDisablesTheLine()
        {
            var line = Line(Long, 10, 20, 5);
            // Ask 9.4 is 0.6 past the entry of 10, beyond the 0.5 slippage. The line is therefore
            // disabled without opening, and the returned text begins with the matching message.
            string log = await Tick(Group(Long, true, line), 9.4m, 9.2m);

            Assert.False(line.Enable);
            Assert.False(line.InPosition);
            Assert.StartsWith(StringTable.GetString355(), log);
        }

        [Theory]
        [InlineData("ADAUSDT", true, false)]
        [InlineData("BTCUSDT", false, false)]
        [InlineData("BTCUSDT", true, true)]
        public async Task GroupOutsideTheGateDoesNothing(string symbol1, bool enabled, bool failureLatched)
        {
            var line = Line(Long, 10, 20, 5);
            var group = Group(Long, true, line);
            group.Enable = enabled;

            // Each row closes one gate: a first symbol that is not the group's, a disabled group,
            // or a failure already latched in TradingFails. The tick that would otherwise open the
            // line leaves it untouched.
            await Tick(group, 9.8m, 9.6m, fails: new TradingFails { Detected = failureLatched }, symbol1: symbol1);

            Assert.False(line.InPosition);
            Assert.True(line.Enable);
        }

        [Fact]
        public async Task OneFailedLegLatchesTheFailure()
        {
            var line = Line(Long, 10, 20, 5);
            var group = Group(Long, false, line);
            var fails = new TradingFails();
            // The second reply is an exchange error object rather than an order, so leg 2 fails
            // while leg 1 filled.
            using var server = Exchange("[{\"symbol\":\"BTCUSDT\",\"orderId\":11,\"avgPrice\":\"100\",\"status\":\"FILLED\"},{\"code\":-2019,\"msg\":\"Margin is insufficient.\"}]");

            await Tick(group, 9.8m, 9.6m, fails: fails);

            // A one-legged result latches the failure in the shared TradingFails, which the gate
            // test shows blocks later ticks. It also disables both the group and the line.
            Assert.True(fails.Detected);
            Assert.False(group.Enable);
            Assert.False(line.Enable);
            Assert.False(line.InPosition);
            Assert.Equal("FILLED", line.OpenOrderStatus1);
            // The failed leg gets the Failed label and the exchange's error code, while the filled
            // leg keeps its status and order id.
            Assert.Equal(Failed, line.OpenOrderStatus2);
            Assert.Equal(-2019, line.OpenCode2);
            Assert.Equal(11, line.OpenAutoOrderId1);
        }

        [Fact]
        public async Task ManageGroupCommandsApplyOnceAndCloseAllFlattensTheGroup()
        {
            var open = Line(Long, 10, 20, 5, lineId: 1, inPosition: true);
            var idle = Line(Long, 9, 20, 5, lineId: 2);
            var group = Group(Long, true, open, idle);
            // One command row turns on every change for group 1. The open line and the idle line
            // (entry 9, not reached by ask 12) separate the effects of the flags.
            var command = new ManageGroupBF
            {
                GroupId = 1,
                ChangeGroupTakeProfit = true,
                NewGroupTakeProfit = 30,
                ChangeGroupStopLoss = true,
                NewGroupStopLoss = 4,
                DisableLines = true,
                CloseAll = true
            };
            var manage = new BindingList<ManageGroupBF> { command };

            // In test mode CloseAll closes the open line without the exchange. Each applied flag
            // is cleared, and CloseAll also disables the group.
            await Tick(group, 12m, 11.8m, manage);

            Assert.False(command.ChangeGroupTakeProfit);
            Assert.False(command.ChangeGroupStopLoss);
            Assert.False(command.DisableLines);
            Assert.Equal(30m, group.TakeProfit);
            Assert.Equal(4m, group.StopLoss);
            Assert.Equal(30m, idle.LineTakeProfit);
            Assert.False(idle.Enable);
            Assert.False(open.InPosition);
            Assert.False(command.CloseAll);
            Assert.False(group.Enable);

            // A second tick with the same row must not reapply the take profit, since its flag was
            // cleared.
            idle.LineTakeProfit = 25;
            await Tick(group, 12m, 11.8m, manage);
            Assert.Equal(25m, idle.LineTakeProfit);
        }

        /// <summary>
        /// Builds a batch reply carrying only a symbol and an error code. Null with -1 is used here
        /// for a rejected order.
        /// </summary>
        private static BatchOrdersResponse Reply(string symbol, int code = 0) => new BatchOrdersResponse(symbol: symbol, code: code);

        /// <summary>
        /// Each row gives the two replies in batch order, then the expected success flags and reply
        /// indexes for leg 1 (BTCUSDT) and leg 2 (ETHUSDT). A failed reply goes to the unmatched
        /// leg through the slot the other leg left free, or by position when both failed. The last
        /// row shows matching is case-sensitive against the upper-case symbol: "ethusdt" matches no
        /// leg, leaving leg 2 unsuccessful at index 0.
        /// </summary>
        [Theory]
        [InlineData("ETHUSDT", 0, "BTCUSDT", 0, true, true, 1, 0)]
        [InlineData(null, -1, "ETHUSDT", 0, false, true, 0, 1)]
        [InlineData("ETHUSDT", 0, null, -1, false, true, 1, 0)]
        [InlineData(null, -1, null, -1, false, false, 0, 1)]
        [InlineData("BTCUSDT", 0, "ethusdt", 0, true, false, 0, 0)]
        public void CheckResponseTwoMapsTheRepliesToTheLegsBySymbol(string symbol0, int code0, string symbol1, int code1, bool sccs1, bool sccs2, int r1, int r2)
        {
            var group = Group(Long, false, Line(Long, 10, 20, 5));
            var replies = new List<BatchOrdersResponse> { Reply(symbol0, code0), Reply(symbol1, code1) };

            PairTradingBFService.CheckResponseTwo(replies, group, out bool s1, out bool s2, out int i1, out int i2);

            Assert.Equal((sccs1, sccs2, r1, r2), (s1, s2, i1, i2));
        }
    }
}
