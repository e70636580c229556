/*
 * Exercises the static list services on small hand-built lists: direction folding, base-price
 * spreading, the plan checks, numbering, stable sorting, the vector pattern and number trimming.
 * Expected texts come from StringTable's numbered GetString methods, so the tests compare by entry
 * number and not by wording. Plan builds a plan for the btcusdt/ethusdt pair with the chosen
 * group, first symbol, start flag and base price.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Localization;
using TradeTable.Models;
using TradeTable.Services;
using Xunit;

namespace TradeTable.Tests
{
    public class ListServicesTests
    {
        private static TradingPlan Plan(int group = 1, string symbol1 = "btcusdt", bool start = false, decimal basePrice = 0) =>
            new TradingPlan { Group = group, Symbol1 = symbol1, Symbol2 = "ethusdt", Start = start, BasePrice = basePrice };

        /// <summary>
        /// Each row gives the entry to start from, then the direction it must become and the two
        /// sides it must set. The last row starts from a text with no entry and expects entry 49
        /// for all three.
        /// </summary>
        [Theory]
        [InlineData(61, 64, 70, 71)]
        [InlineData(66, 69, 71, 70)]
        [InlineData(-1, 49, 49, 49)]
        public void DirectionControlFoldsAliasesAndSetsTheSides(int given, int direction, int side1, int side2)
        {
            // Finds StringTable.GetString{n} by reflection. For n = -1 no such method exists, so
            // the result is the text "unknown".
            string Entry(int n) => (string)typeof(StringTable).GetMethod("GetString" + n)?.Invoke(null, null) ?? "unknown";
            var plans = new BindingList<TradingPlan> { new TradingPlan { Direction = Entry(given) } };

            BFTradingPlanListServices.DirectionControl(0, plans);

            Assert.Equal((Entry(direction), Entry(side1), Entry(side2)), (plans[0].Direction, plans[0].Side1, plans[0].Side2));
        }

        [Fact]
        public async Task BasePriceReachesIdlePlansOfTheSamePairAndSetsTheLevels()
        {
            var edited = Plan(basePrice: 100);
            edited.RelativePrice0 = -2;
            edited.RelativeTakeProfit = 5;
            edited.RelativeStopLoss3 = -9;
            edited.RelativePrice3 = 3;
            edited.Step = 2;
            var idle = Plan(basePrice: 90);
            var started = Plan(start: true, basePrice: 90);
            var otherGroup = Plan(group: 2, basePrice: 90);
            var plans = new BindingList<TradingPlan> { edited, idle, started, otherGroup };

            // Levels are the base price plus the relative offsets: 100 − 2 = 98, 100 + 5 = 105,
            // and stop loss 3 at 100 − 9 = 91.
            await BFTradingPlanListServices.BasePriceControlAsync(0, plans);

            // Only the idle plan in the same group takes the new base price; the started plan and
            // the group 2 plan keep 90.
            Assert.Equal(new[] { 100m, 100m, 90m, 90m }, plans.Select(p => p.BasePrice));
            Assert.Equal((98m, 105m, 91m), (edited.AbsPrice0, edited.AbsTakeProfit, edited.AbsStopLoss3));
            // 105 and 93 equal price 3 (100 + 3 = 103) and stop loss 3 (91), each moved by Step 2.
            Assert.Equal((105m, 93m), (edited.AbsPriceNext, edited.AbsStopLossNext));
        }

        [Fact]
        public void StartedLongPlanEntersThenStepsUpAndTakesProfit()
        {
            var plan = Plan(start: true, basePrice: 100);
            plan.Direction = StringTable.GetString64();
            plan.AbsPrice0 = 99;
            plan.AbsPrice1 = 101;
            plan.AbsTakeProfit = 105;
            plan.AbsStopLoss0 = 95;
            var plans = new BindingList<TradingPlan> { plan };

            // Only the ask and bid change between calls; every other argument stays fixed.
            string Check(decimal ask, decimal bid) => BFTradingPlanListServices.CheckTradingPlanList(plans, "btcusdt", "ethusdt", ask, bid, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

            // An ask of 98.7 and bid of 98.5 give entry 92's text. The next quote, 98.9 and 98.7,
            // enters at level 0, and the message ends with that level's price, 99.
            Assert.Equal(StringTable.GetString92(), Check(98.7m, 98.5m));
            Assert.Equal(StringTable.GetString72() + 99, Check(98.9m, 98.7m));
            Assert.True(plan.Position_0);
            // Quote 101.2/101 moves the plan to level 1 at 101, and quote 105.2/105 takes profit
            // at 105. The take profit clears Start and leaves the plan without a position.
            Assert.Equal(StringTable.GetString75() + 101, Check(101.2m, 101m));
            Assert.Equal(StringTable.GetString77() + 105, Check(105.2m, 105m));
            Assert.False(plan.Start);
            Assert.True(plan.WithoutPosition);
        }

        [Fact]
        public void PlanChecksStopOnBadLevelsAndOnOtherPlans()
        {
            var longPlan = Plan(start: true, basePrice: 100);
            longPlan.Direction = StringTable.GetString64();
            longPlan.AbsPrice0 = 99;
            longPlan.AbsStopLoss0 = 95;
            var plans = new BindingList<TradingPlan> { longPlan };
            string Check(decimal ask) => BFTradingPlanListServices.CheckTradingPlanList(plans, "btcusdt", "ethusdt", ask, ask, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

            // At 94, below the stop loss of 95, the check returns entry 73 and clears Start.
            Assert.Equal(StringTable.GetString73(), Check(94m));
            Assert.False(longPlan.Start);

            // With Start now false, the same check returns entry 92 again.
            Assert.Equal(StringTable.GetString92(), Check(98.9m));

            // A started plan on another first symbol is placed ahead, and the entry level moves to
            // 101. The check then returns entry 90 followed by 101 and stops this plan.
            plans.Insert(0, Plan(symbol1: "adausdt", start: true));
            longPlan.Start = true;
            longPlan.AbsPrice0 = 101;
            Assert.Equal(StringTable.GetString90() + 101, Check(98.9m));
            Assert.False(longPlan.Start);
        }

        [Fact]
        public async Task PlansAreNumberedAfterTheirPredecessorAndSortedByLevel()
        {
            var plans = new BindingList<TradingPlan> { new TradingPlan() };
            await BFTradingPlanListServices.LineNumberingTPLAsync(0, plans);
            plans.Add(new TradingPlan { NumLvl = 3 });
            plans.Add(new TradingPlan());
            await BFTradingPlanListServices.LineNumberingTPLAsync(1, plans);
            await BFTradingPlanListServices.LineNumberingTPLAsync(2, plans);
            // The lone first row gets 1, row 1 keeps its preset 3, and the unnumbered row 2 takes
            // 3 + 1 = 4.
            Assert.Equal(new[] { 1, 3, 4 }, plans.Select(p => p.NumLvl));

            var first = new TradingPlan { NumLvl = 2, Group = 1 };
            var second = new TradingPlan { NumLvl = 2, Group = 2 };
            var unsorted = new BindingList<TradingPlan> { first, new TradingPlan { NumLvl = 5 }, second, new TradingPlan { NumLvl = 1 } };
            BFTradingPlanListServices.SortTradingPlanList(unsorted);
            Assert.Equal(new[] { 1, 2, 2, 5 }, unsorted.Select(p => p.NumLvl));
            // The sort is stable: the two NumLvl 2 plans keep their order, so first stays ahead of
            // second.
            Assert.Same(first, unsorted[1]);
        }

        [Fact]
        public void ManageRowsSortByGroupKeepingTies()
        {
            var firstOne = new ManageGroupBF { GroupId = 1 };
            var rows = new BindingList<ManageGroupBF> { new ManageGroupBF { GroupId = 3 }, firstOne, new ManageGroupBF { GroupId = 2 }, new ManageGroupBF { GroupId = 1 } };

            ManageGroupBFListServices.SortManageGroupBFList(rows);

            Assert.Equal(new[] { 1, 1, 2, 3 }, rows.Select(r => r.GroupId));
            // The earlier of the two group 1 rows in the input stays first after sorting.
            Assert.Same(firstOne, rows[0]);
        }

        [Fact]
        public void VectorPatternRecordsOnlyTheFirstNonZeroValue()
        {
            var vector = new VectorPairBF();

            // Zero is not recorded and gives an empty string. The first non-zero value, 5, is
            // stored in ValueT0 and returns entry 65's text, and the later 6 changes nothing.
            Assert.Equal(string.Empty, vector.VectorPattern(0));
            Assert.Equal(StringTable.GetString65(), vector.VectorPattern(5));
            Assert.Equal(string.Empty, vector.VectorPattern(6));
            Assert.Equal(5m, vector.ValueT0);
        }

        [Fact]
        public void TrailingZerosAreTrimmedOnlyAfterAPoint()
        {
            // Trailing zeros after the point are removed, so 2.500 becomes 2.5 and 2.000 prints as
            // 2. The zeros in 100 stay, because no point precedes them.
            Assert.Equal("2.5", NumAuxMethods.TrimZeroFromEnd(2.500m).ToString(CultureInfo.InvariantCulture));
            Assert.Equal(100m, NumAuxMethods.TrimZeroFromEnd(100m));
            Assert.Equal("2.5", NumAuxMethods.TrimZeroFromEndToString(2.500m));
            Assert.Equal("100", NumAuxMethods.TrimZeroFromEndToString(100m));
            Assert.Equal("2", NumAuxMethods.TrimZeroFromEndToString(2.000m));
        }
    }
}
