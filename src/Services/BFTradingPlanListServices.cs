/*
 * Keeps a list of trading plans consistent while they are edited, and moves each started plan
 * through its trade states as quotes arrive. The editing helpers do four jobs: they reduce a
 * plan's Direction to one of two canonical strings, share BasePrice among plans that have the same
 * Group and symbols, compute absolute levels as BasePrice plus each relative offset, and number
 * and sort plans by NumLvl. CheckTradingPlanList reads the spread ask and bid, finds started plans
 * for a symbol pair, changes at most one plan's position flags and returns a message string. Each
 * Async variant wraps the same body, or an extended one, in Task.Factory.StartNew and returns that
 * task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Localization;
using TradeTable.Models;

namespace TradeTable.Services
{
    /// <summary>
    /// Holds no state of its own: each method works on the list and index it is given and changes
    /// the TradingPlan objects in place.
    /// </summary>
    public static class BFTradingPlanListServices
    {
        /// <summary>
        /// Reduces five accepted spellings per direction to one canonical value. The strings from
        /// GetString60 to GetString64 become GetString64, with Side1 set to GetString70 and Side2
        /// to GetString71. The strings from GetString65 to GetString69 become GetString69, with the
        /// sides swapped. CheckTradingPlanList compares Direction only with these two canonical
        /// values.
        /// </summary>
        public static void DirectionControl(int Num, BindingList<TradingPlan> TradingPlans)
        {
            // The value is read once, so the comparisons below still test the original text while
            // Direction is overwritten inside the branch.
            string direction = TradingPlans[Num].Direction;
            if (direction == StringTable.GetString60() ||
                direction == StringTable.GetString61() ||
                direction == StringTable.GetString62() ||
                direction == StringTable.GetString63() ||
                direction == StringTable.GetString64())
            {
                TradingPlans[Num].Direction = StringTable.GetString64();
                TradingPlans[Num].Side1 = StringTable.GetString70();
                TradingPlans[Num].Side2 = StringTable.GetString71();
            }
            else if (direction == StringTable.GetString65() ||
                     direction == StringTable.GetString66() ||
                     direction == StringTable.GetString67() ||
                     direction == StringTable.GetString68() ||
                     direction == StringTable.GetString69())
            {
                // Uses the same two side strings as the first branch in reverse order, so the two
                // directions mirror each other.
                TradingPlans[Num].Direction = StringTable.GetString69();
                TradingPlans[Num].Side1 = StringTable.GetString71();
                TradingPlans[Num].Side2 = StringTable.GetString70();
            }
            else
            {
                // Any other text ends here, and Direction and both sides all get the GetString49
                // value.
                TradingPlans[Num].Direction = StringTable.GetString49();
                TradingPlans[Num].Side1 = StringTable.GetString49();
                TradingPlans[Num].Side2 = StringTable.GetString49();
            }
        }
        /// <summary>
        /// The updated fields can be read only after the returned task completes.
        /// </summary>
        public static Task DirectionControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => DirectionControl(Num, TradingPlans));
        }
        //----------------------------------------
        public static void GroupControl(int Num, BindingList<TradingPlan> TradingPlans)
        {
            // Copies BasePrice from every plan in the same Group, in list order, so the last match
            // wins; the plan at Num matches itself. Example: group members at indices 0, 2 and 5
            // have prices 10, 11 and 12, and Num is 2, so the result is 12. Symbols and Start are
            // not compared here.
            foreach (var item in TradingPlans)
            {
                if (TradingPlans[Num].Group == item.Group)
                {
                    TradingPlans[Num].BasePrice = item.BasePrice;
                }
            }
        }
        /// <summary>
        /// Matches only plans that are not started and have the same Group, Symbol1 and Symbol2, so
        /// a started plan never supplies the price. If the plan at Num is started and nothing else
        /// matches, its BasePrice stays as it is.
        /// </summary>
        public static Task GroupControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() =>
            {
                foreach (var item in TradingPlans)
                {
                    // On bool operands the single & evaluates every operand and gives the same
                    // result as &&.
                    if (TradingPlans[Num].Group == item.Group &
                    item.Symbol1 == TradingPlans[Num].Symbol1 &
                    item.Symbol2 == TradingPlans[Num].Symbol2 &
                    !item.Start)
                    {
                        TradingPlans[Num].BasePrice = item.BasePrice;
                    }
                }
            });
        }
        //----------------------------------------
        public static void BasePriceControl(int Num, BindingList<TradingPlan> TradingPlans)
        {
            // Если с одной биржей ведется торговля в несколь потоков,
            // изменения в поле BasePrice одного торг.плана перетекут в остальные
            foreach (var item in TradingPlans)
            {
                // Pushes the edited plan's BasePrice into every stopped plan with the same Group
                // and symbols. Plans that already hold that price, including the plan at Num, are
                // skipped. Only BasePrice is copied: the absolute levels of those other plans are
                // not recalculated here.
                if (item.Group == TradingPlans[Num].Group &
                item.Symbol1 == TradingPlans[Num].Symbol1 &
                item.Symbol2 == TradingPlans[Num].Symbol2 &
                !item.Start &
                item.BasePrice != TradingPlans[Num].BasePrice)
                {
                    item.BasePrice = TradingPlans[Num].BasePrice;
                }
            }
            // Each absolute level is BasePrice plus its signed relative offset. Example: BasePrice
            // 100 with RelativePrice0 -2 gives AbsPrice0 98, and RelativeStopLoss0 -5 gives
            // AbsStopLoss0 95. AbsPriceNext and AbsStopLossNext are not set here.
            TradingPlans[Num].AbsPrice0 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativePrice0;
            TradingPlans[Num].AbsPrice1 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativePrice1;
            TradingPlans[Num].AbsPrice2 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativePrice2;
            TradingPlans[Num].AbsPrice3 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativePrice3;
            TradingPlans[Num].AbsTakeProfit = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeTakeProfit;
            TradingPlans[Num].AbsStopLoss0 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeStopLoss0;
            TradingPlans[Num].AbsStopLoss1 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeStopLoss1;
            TradingPlans[Num].AbsStopLoss2 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeStopLoss2;
            TradingPlans[Num].AbsStopLoss3 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeStopLoss3;
        }
        /// <summary>
        /// Runs BasePriceControl and then extends the ladder past level 3. Example: AbsPrice3 104
        /// and Step 1 give AbsPriceNext 105.
        /// </summary>
        public static Task BasePriceControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() =>
            {
                BasePriceControl(Num, TradingPlans);
                // With Step 0 the Next levels keep their old values; CheckTradingPlanList also
                // does not enter PositionNext while Step is 0.
                if (TradingPlans[Num].Step != 0)
                {
                    TradingPlans[Num].AbsPriceNext = TradingPlans[Num].AbsPrice3 + TradingPlans[Num].Step;
                    TradingPlans[Num].AbsStopLossNext = TradingPlans[Num].AbsStopLoss3 + TradingPlans[Num].Step;
                }
            });
        }
        //----------------------------------------
        public static Task AbsPrice0ControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            // Each of these one-field helpers recomputes a single level the same way as the
            // matching line in BasePriceControl, without copying BasePrice to other plans.
            return Task.Factory.StartNew(() => TradingPlans[Num].AbsPrice0 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativePrice0);
        }
        public static Task AbsPrice1ControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => TradingPlans[Num].AbsPrice1 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativePrice1);
        }
        public static Task AbsPrice2ControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => TradingPlans[Num].AbsPrice2 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativePrice2);
        }
        public static Task AbsPrice3ControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => TradingPlans[Num].AbsPrice3 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativePrice3);
        }
        public static Task AbsTakeProfitControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            // AbsTakeProfit is the first exit that CheckTradingPlanList tests in every position
            // state.
            return Task.Factory.StartNew(() => TradingPlans[Num].AbsTakeProfit = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeTakeProfit);
        }
        public static Task AbsStopLoss0ControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => TradingPlans[Num].AbsStopLoss0 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeStopLoss0);
        }
        public static Task AbsStopLoss1ControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => TradingPlans[Num].AbsStopLoss1 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeStopLoss1);
        }
        public static Task AbsStopLoss2ControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => TradingPlans[Num].AbsStopLoss2 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeStopLoss2);
        }
        public static Task AbsStopLoss3ControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => TradingPlans[Num].AbsStopLoss3 = TradingPlans[Num].BasePrice + TradingPlans[Num].RelativeStopLoss3);
        }
        /// <summary>
        /// The task body is empty, so a change to Start triggers no recalculation in this class.
        /// </summary>
        public static Task StartControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => { });
        }
        /// <summary>
        /// Unlike BasePriceControlAsync, this sets the Next levels even when Step is 0, which makes
        /// them equal AbsPrice3 and AbsStopLoss3. It reads the stored level-3 values, so those must
        /// already reflect the current BasePrice.
        /// </summary>
        public static Task StepControlAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() =>
            {
                TradingPlans[Num].AbsPriceNext = TradingPlans[Num].AbsPrice3 + TradingPlans[Num].Step;
                TradingPlans[Num].AbsStopLossNext = TradingPlans[Num].AbsStopLoss3 + TradingPlans[Num].Step;
            });
        }
        //----------------------------------------
        public static Task LineNumberingTPLAsync(int Num, BindingList<TradingPlan> TradingPlans)
        {
            // Gives the plan at Num a number one above the previous plan's, so a previous NumLvl
            // of 4 gives 5; a plan with a nonzero NumLvl keeps it. A list of exactly one plan
            // always gets 1. With more than one plan, Num must be at least 1 because Num - 1 is
            // read.
            return Task.Factory.StartNew(() =>
            {
                if (TradingPlans.Count != 1)
                {
                    if (TradingPlans[Num].NumLvl == 0)
                    {
                        TradingPlans[Num].NumLvl = TradingPlans[Num - 1].NumLvl + 1;
                    }
                }
                else
                {
                    TradingPlans[Num].NumLvl = 1;
                }
            });
        }
        /// <summary>
        /// Reorders the plans by ascending NumLvl inside the same BindingList instance, so anything
        /// bound to that instance keeps it.
        /// </summary>
        public static Task SortTradingPlanListAsync(BindingList<TradingPlan> TradingPlans)
        {
            return Task.Factory.StartNew(() => 
            {
                // The plans are copied first because OrderBy is deferred: applied straight to
                // TradingPlans, it would be enumerated only after Clear and would yield nothing.
                List<TradingPlan> tempList = new List<TradingPlan>(TradingPlans.Count);
                foreach (var item in TradingPlans)
                {
                    tempList.Add(item);
                }
                // OrderBy is stable, so plans with equal NumLvl keep their relative order.
                IOrderedEnumerable<TradingPlan> sortedList = tempList.OrderBy(e => e.NumLvl);
                // When RaiseListChangedEvents is on, Clear raises a reset and each Add raises an
                // item-added ListChanged event for bound views.
                TradingPlans.Clear();
                foreach (var item in sortedList)
                {
                    TradingPlans.Add(item);
                }
            });
        }
        /// <summary>
        /// Same copy, order and refill steps as SortTradingPlanListAsync, run on the calling
        /// thread.
        /// </summary>
        public static void SortTradingPlanList(BindingList<TradingPlan> TradingPlans)
        {
            List<TradingPlan> tempList = new List<TradingPlan>(TradingPlans.Count);
            foreach (var item in TradingPlans)
            {
                tempList.Add(item);
            }
            IOrderedEnumerable<TradingPlan> sortedList = tempList.OrderBy(e => e.NumLvl);
            TradingPlans.Clear();
            foreach (var item in sortedList)
            {
                TradingPlans.Add(item);
            }
        }
        //----------------------------------------
        public static Task<string> CheckTradingPlanListAsync(BindingList<TradingPlan> TradingPlanList,
                                                      string Symbol1, string Symbol2,
                                                      decimal AskPriceSpread, decimal BidPriceSpread,
                                                      decimal AskPriceSymbol1, decimal BidPriceSymbol1,
                                                      decimal AskQtySymbol1, decimal BidQtySymbol1,
                                                      decimal RatioSymbol1,
                                                      decimal AskPriceSymbol2, decimal BidPriceSymbol2,
                                                      decimal AskQtySymbol2, decimal BidQtySymbol2,
                                                      decimal RatioSymbol2)
        {
            // The task's result is whatever CheckTradingPlanList returns, which is either a state
            // message or the text of a caught exception.
            return Task.Factory.StartNew(() => CheckTradingPlanList(TradingPlanList,
                                                      Symbol1, Symbol2,
                                                      AskPriceSpread, BidPriceSpread,
                                                      AskPriceSymbol1, BidPriceSymbol1,
                                                      AskQtySymbol1, BidQtySymbol1,
                                                      RatioSymbol1,
                                                      AskPriceSymbol2, BidPriceSymbol2,
                                                      AskQtySymbol2, BidQtySymbol2,
                                                      RatioSymbol2));
        }
        /// <summary>
        /// Drives each started plan through a ladder of states: WithoutPosition, Position_0,
        /// Position_1, Position_2, Position_3, then PositionNext. A plan moves up one state when
        /// the bid reaches the next level. It exits on AbsTakeProfit or on that state's stop-loss,
        /// and every exit resets it to WithoutPosition and clears Start.
        /// </summary>
        public static string CheckTradingPlanList(BindingList<TradingPlan> TradingPlanList,
                                                      string Symbol1, string Symbol2,
                                                      decimal AskPriceSpread, decimal BidPriceSpread,
                                                      decimal AskPriceSymbol1, decimal BidPriceSymbol1,
                                                      decimal AskQtySymbol1, decimal BidQtySymbol1,
                                                      decimal RatioSymbol1,
                                                      decimal AskPriceSymbol2, decimal BidPriceSymbol2,
                                                      decimal AskQtySymbol2, decimal BidQtySymbol2,
                                                      decimal RatioSymbol2)
        {
            // An exception inside the loop is caught and its Message is returned in place of a
            // state message. For example, if plans are added or removed while the foreach runs,
            // the enumerator throws and that text comes back.
            try
            {
                // The first plan that produces a message ends the call, so each call changes at
                // most one plan. Later plans are reached only when earlier ones return nothing.
                foreach (var Line in TradingPlanList)
                {
                    if (Symbol1 == Line.Symbol1 &
                        Symbol2 == Line.Symbol2 &
                        Line.Start)
                    {
                        //===========================================================================
                        if (Line.Direction == StringTable.GetString64())
                        {
                            // The levels are checked only while AbsPrice0 is at or below
                            // BasePrice. With BasePrice 100, an AbsPrice0 of 98 passes and an
                            // AbsPrice0 of 101 goes to the else branch.
                            if (Line.AbsPrice0 <= Line.BasePrice)
                            {
                                //=======================
                                //Вошли в зону покупки контракта
                                if (Line.WithoutPosition)
                                {
                                    // Entry needs the ask at or below AbsPrice0 but above 99.8% of
                                    // it. Example: with AbsPrice0 100 the lower bound is 99.8, so
                                    // an ask of 99.9 enters and an ask of 99.7 does not. Busy
                                    // blocks both this entry and the stop-loss test below.
                                    if (AskPriceSpread <= Line.AbsPrice0 & AskPriceSpread > Line.AbsPrice0 * 0.998M & !Line.Busy)
                                    {
                                        Line.WithoutPosition = false;
                                        Line.Position_0 = true;
                                        return StringTable.GetString72() + Line.AbsPrice0;
                                    }
                                    //Зона стоп-лосса
                                    else if (AskPriceSpread <= Line.AbsStopLoss0 & !Line.Busy)
                                    {
                                        // Before any position is open, the stop-loss only clears
                                        // Start and leaves WithoutPosition set.
                                        Line.Start = false;
                                        return StringTable.GetString73();
                                    }
                                }
                                //=======================
                                if (Line.Position_0)
                                {
                                    //Зона тейк-профита
                                    if (BidPriceSpread >= Line.AbsTakeProfit)
                                    {
                                        // Take profit is tested before the next level, so when
                                        // both hold the plan exits. Start is cleared, so the plan
                                        // must be started again before it is checked again.
                                        Line.Position_0 = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString74() + Line.AbsTakeProfit;
                                    }
                                    //----------
                                    //Вошли в зону продажи контракта
                                    else if (BidPriceSpread >= Line.AbsPrice1 & !Line.WithoutPosition)
                                    {
                                        // Moving up a level swaps one position flag for the next
                                        // and leaves Start set; levels 1 and 2 follow the same
                                        // pattern. The !WithoutPosition test holds for states
                                        // reached through these transitions, because entry cleared
                                        // that flag.
                                        Line.Position_0 = false;
                                        Line.Position_1 = true;
                                        return StringTable.GetString75() + Line.AbsPrice1;
                                    }
                                    //----------
                                    //Зона стоп-лосса
                                    else if (BidPriceSpread <= Line.AbsStopLoss0)
                                    {
                                        // Each state exits on its own AbsStopLossN, compared with
                                        // the bid.
                                        Line.Position_0 = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString76() + Line.AbsStopLoss0;
                                    }
                                }
                                //=======================
                                if (Line.Position_1)
                                {
                                    // State 1 repeats state 0 with AbsPrice2 to move up and
                                    // AbsStopLoss1 to exit. Each state returns its own message
                                    // string, so the result shows which state exited.
                                    if (BidPriceSpread >= Line.AbsTakeProfit)
                                    {
                                        Line.Position_1 = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString77() + Line.AbsTakeProfit;
                                    }
                                    //----------
                                    else if (BidPriceSpread >= Line.AbsPrice2 & !Line.WithoutPosition)
                                    {
                                        Line.Position_1 = false;
                                        Line.Position_2 = true;
                                        return StringTable.GetString78() + Line.AbsPrice2;
                                    }
                                    //----------
                                    else if (BidPriceSpread <= Line.AbsStopLoss1)
                                    {
                                        Line.Position_1 = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString79() + Line.AbsStopLoss1;
                                    }
                                }
                                //=======================
                                if (Line.Position_2)
                                {
                                    // State 2 uses AbsPrice3 to move up and AbsStopLoss2 to exit.
                                    if (BidPriceSpread >= Line.AbsTakeProfit)
                                    {
                                        Line.Position_2 = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString80() + Line.AbsTakeProfit;
                                    }
                                    //----------
                                    else if (BidPriceSpread >= Line.AbsPrice3 & !Line.WithoutPosition)
                                    {
                                        Line.Position_2 = false;
                                        Line.Position_3 = true;
                                        return StringTable.GetString81() + Line.AbsPrice3;
                                    }
                                    //----------
                                    else if (BidPriceSpread <= Line.AbsStopLoss2)
                                    {
                                        Line.Position_2 = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString82() + Line.AbsStopLoss2;
                                    }
                                }
                                //=======================
                                if (Line.Position_3)
                                {
                                    if (BidPriceSpread >= Line.AbsTakeProfit)
                                    {
                                        Line.Position_3 = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString83() + Line.AbsTakeProfit;
                                    }
                                    //----------
                                    else if (BidPriceSpread >= Line.AbsPrice3)
                                    {
                                        // The plan moves to PositionNext only when the bid reaches
                                        // AbsPrice3 + Step and Step is nonzero. Below that point
                                        // it returns GetString85, changes nothing and ends the
                                        // call before later plans. Example: with AbsPrice3 104 and
                                        // Step 1, a bid of 104.5 gives GetString85, and a bid of
                                        // 105 sets AbsPriceNext to 105. The stop-loss test below
                                        // is reached only when the bid is under AbsPrice3.
                                        if (BidPriceSpread >= Line.AbsPrice3 + Line.Step & Line.Step != 0 & !Line.WithoutPosition)
                                        {
                                            Line.Position_3 = false;
                                            Line.PositionNext = true;
                                            // The Next levels are rebuilt here from the level-3
                                            // values, replacing whatever StepControlAsync stored.
                                            Line.AbsPriceNext = Line.AbsPrice3 + Line.Step;
                                            Line.AbsStopLossNext = Line.AbsStopLoss3 + Line.Step;
                                            return StringTable.GetString84() + Line.AbsPriceNext;
                                        }
                                        else
                                        {
                                            return StringTable.GetString85();
                                        }
                                    }
                                    //----------
                                    else if (BidPriceSpread <= Line.AbsStopLoss3)
                                    {
                                        Line.Position_3 = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString86() + Line.AbsStopLoss3;
                                    }
                                }
                                //=======================
                                if (Line.PositionNext)
                                {
                                    // PositionNext trails the price: each time the bid reaches
                                    // AbsPriceNext + Step, AbsPriceNext and AbsStopLossNext both
                                    // rise by one Step. The plan exits at AbsTakeProfit or when
                                    // the bid falls to AbsStopLossNext.
                                    if (BidPriceSpread >= Line.AbsTakeProfit)
                                    {
                                        Line.PositionNext = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString87() + Line.AbsTakeProfit;
                                    }
                                    //----------
                                    else if (BidPriceSpread >= Line.AbsPriceNext + Line.Step & !Line.WithoutPosition)
                                    {
                                        // Rises one Step per call even if the bid is several Steps
                                        // higher. Example: AbsPriceNext 105, Step 1 and bid 107.5
                                        // move the level to 106, the next call moves it to 107,
                                        // and the third call finds no step to take.
                                        Line.AbsPriceNext += Line.Step;
                                        Line.AbsStopLossNext += Line.Step;
                                        return StringTable.GetString88() + Line.AbsPriceNext;
                                    }
                                    //----------
                                    else if (BidPriceSpread <= Line.AbsStopLossNext)
                                    {
                                        Line.PositionNext = false;
                                        Line.WithoutPosition = true;
                                        Line.Start = false;
                                        return StringTable.GetString89() + Line.AbsStopLossNext;
                                    }
                                }
                            }
                            else
                            {
                                // A plan whose AbsPrice0 is above BasePrice is stopped on its
                                // first check, and the message includes that level.
                                Line.Start = false;
                                return StringTable.GetString90() + Line.AbsPrice0;
                            }

                        }

                        //===========================================================
                        else if (Line.Direction == StringTable.GetString69())
                        {
                            // Plans with the GetString69 direction are not traded here. The first
                            // started one for the pair returns that string and leaves it and later
                            // plans untouched.
                            return StringTable.GetString69();
                        }
                        else
                        {
                            // Other Direction values, such as the GetString49 reset that
                            // DirectionControl applies, are skipped.
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                // Returned when no started plan for the pair produced a message, including when
                // the list is empty.
                return StringTable.GetString92();
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }
}
