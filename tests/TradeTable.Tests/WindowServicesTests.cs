/*
 * Checks the list services behind the window: deleting and sorting groups together with the flat
 * line list and the manage rows, numbering and sorting coin pairs, and fetching Phemex trade
 * records from a loopback server. The tests build the group, line and manage lists in step by
 * hand. The services are expected to edit them together, and the asserts check all of them after
 * each call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TradeTable.Models;
using TradeTable.Phemex;
using TradeTable.Services;
using Xunit;

namespace TradeTable.Tests
{
    public class WindowServicesTests
    {
        /// <summary>
        /// Builds a bare group whose line list holds the given instances, so the same objects also
        /// appear in the flat line list.
        /// </summary>
        private static GroupSettingsBF Group(int id, params LineSettingsBF[] lines) => new GroupSettingsBF { GroupId = id, LineSettingsBFList = lines.ToList() };

        [Fact]
        public void DeleteGroupRemovesItsLinesAndManageRowUnlessALineIsBusyOrInPosition()
        {
            var idle = new LineSettingsBF { Group = 1, LineId = 1 };
            var open = new LineSettingsBF { Group = 2, LineId = 1, InPosition = true };
            var keep = new LineSettingsBF { Group = 3, LineId = 1 };
            var groups = new BindingList<GroupSettingsBF> { Group(1, idle), Group(2, open), Group(3, keep) };
            var lines = new BindingList<LineSettingsBF> { idle, open, keep };
            var manage = new BindingList<ManageGroupBF> { new ManageGroupBF { GroupId = 1 }, new ManageGroupBF { GroupId = 2 }, new ManageGroupBF { GroupId = 3 } };

            // Deleting group 1 returns fmDeletedGroup and removes the group, its line from the
            // flat list and its manage row. Groups 2 and 3 are left as they were.
            Assert.Equal(fMessage.fmDeletedGroup, ActiveGroupSettingsBFListServices.DeleteGroup(1, groups, manage, lines));
            Assert.Equal(new[] { 2, 3 }, groups.Select(g => g.GroupId));
            Assert.Equal(new[] { open, keep }, lines);
            Assert.Equal(new[] { 2, 3 }, manage.Select(m => m.GroupId));

            // Group 2 is refused while its line is in position, and again while the line is only
            // Busy. Every list stays exactly as before.
            Assert.NotEqual(fMessage.fmDeletedGroup, ActiveGroupSettingsBFListServices.DeleteGroup(2, groups, manage, lines));
            open.InPosition = false;
            open.Busy = true;
            Assert.NotEqual(fMessage.fmDeletedGroup, ActiveGroupSettingsBFListServices.DeleteGroup(2, groups, manage, lines));
            Assert.Equal(new[] { 2, 3 }, groups.Select(g => g.GroupId));
            Assert.Equal(new[] { open, keep }, lines);
            Assert.Equal(new[] { 2, 3 }, manage.Select(m => m.GroupId));
        }

        [Fact]
        public void ActiveGroupsSortByIdAndTheirLinesFollow()
        {
            var lineOfThree = new LineSettingsBF { Group = 3, LineId = 1 };
            var firstOfOne = new LineSettingsBF { Group = 1, LineId = 1 };
            var secondOfOne = new LineSettingsBF { Group = 1, LineId = 2 };
            var groups = new BindingList<GroupSettingsBF> { Group(3, lineOfThree), Group(1, firstOfOne, secondOfOne) };
            var lines = new BindingList<LineSettingsBF> { lineOfThree, firstOfOne, secondOfOne };

            // Groups sort by ascending GroupId, and the flat line list follows the new group
            // order, keeping each group's lines in their existing order.
            ActiveGroupSettingsBFListServices.SortActiveGroupSettingsBFList(groups, lines);

            Assert.Equal(new[] { 1, 3 }, groups.Select(g => g.GroupId));
            Assert.Equal(new[] { firstOfOne, secondOfOne, lineOfThree }, lines);
        }

        [Fact]
        public async Task CoinPairsAreNumberedAfterTheirPredecessorAndSortedByNumber()
        {
            var pairs = new BindingList<CryptoCoinSpread> { new CryptoCoinSpread() };
            // The first pair has no predecessor and becomes 1. The pair that already holds 4 keeps
            // it, and the pair after it is numbered 5.
            await BFCryptoCoinSpreadListServices.LineNumberingCCSLAsync(0, pairs);
            pairs.Add(new CryptoCoinSpread { NumId = 4 });
            pairs.Add(new CryptoCoinSpread());
            await BFCryptoCoinSpreadListServices.LineNumberingCCSLAsync(1, pairs);
            await BFCryptoCoinSpreadListServices.LineNumberingCCSLAsync(2, pairs);
            Assert.Equal(new[] { 1, 4, 5 }, pairs.Select(p => p.NumId));

            var unsorted = new BindingList<CryptoCoinSpread> { new CryptoCoinSpread { NumId = 3 }, new CryptoCoinSpread { NumId = 1 }, new CryptoCoinSpread { NumId = 2 } };
            BFCryptoCoinSpreadListServices.SortCryptoCoinSpreadList(unsorted);
            Assert.Equal(new[] { 1, 2, 3 }, unsorted.Select(p => p.NumId));
        }

        [Fact]
        public async Task TradeRecordsComeFromThePublicEndpointOrNull()
        {
            // The loopback server answers in queue order: first 200 with an empty trade list, then
            // 503.
            using var server = new LoopbackServer((200, "{\"result\":{\"trades\":[]}}"), (503, "{}"));
            PhemexCore.UrlPhemex = server.Url;

            var response = await PhemexCore.apiGateway.GetTradeRecords("BTCUSDTM");
            Assert.Equal("{\"result\":{\"trades\":[]}}", response.Content);
            // The request uses the public market-data path, with the symbol as its only query
            // parameter.
            Assert.Equal("/md/trade?symbol=BTCUSDTM", server.Requests.Single().RawUrl);

            // A 503 status makes GetTradeRecords return null instead of a response.
            Assert.Null(await PhemexCore.apiGateway.GetTradeRecords("BTCUSDTM"));
        }
    }
}
