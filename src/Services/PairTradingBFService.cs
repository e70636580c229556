/*
 * Runs a two-leg spread strategy for one pair of symbols. CheckActiveGroupAsync takes each active
 * group whose symbols match the incoming pair and first applies pending requests from the manage
 * list. It then steps each line through entry, trailing, take-profit, stop-loss, close-all and PnL
 * checks, all driven by the spread prices. Unless the group is in test mode, both legs go out as
 * one batch of market orders through BinanceCore. CheckResponseTwo maps the two results back to
 * leg 1 and leg 2, and the Handle methods update the line for each success or failure combination.
 * The shared WaitTime and TradingFails objects gate every group, and all messages build up into
 * one returned log string.
 */
using Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TradeTable.Binance;
using TradeTable.Models;
using TradeTable.Services;

namespace TradeTable.Services
{
    /// <summary>
    /// Holds no fields. All state lives in the group, line and manage objects passed in, plus the
    /// WaitTime and TradingFails instances the caller shares across calls.
    /// </summary>
    public static class PairTradingBFService
    {
        /// <summary>
        /// Handles one price update for the pair Symbol1/Symbol2. Only the two spread prices drive
        /// decisions; the four per-symbol prices are just stored as expected fill prices. Groups,
        /// lines, manage entries, WT and SomeFails are changed in place, so the caller sees the
        /// results through the same objects. Returns the accumulated log text when there are
        /// groups, otherwise the fixed StringTable.GetString49 text.
        /// </summary>
        public static async Task<string> CheckActiveGroupAsync(BindingList<GroupSettingsBF> ActiveGroupSettingsBFList, BindingList<ManageGroupBF> ManageGroupBFList, TradingFails SomeFails, WaitTime WT, string Symbol1, string Symbol2, decimal AskPriceSpread, decimal BidPriceSpread, decimal AskPriceSymbol1, decimal AskPriceSymbol2, decimal BidPriceSymbol1, decimal BidPriceSymbol2)
        {
            // Log text builds up across all groups and lines of this call. Most messages are
            // placed in front of the existing text, so the newest entry usually comes first.
            string LogBF = string.Empty;
            // An empty list skips all processing, including the manage-list PnL update, and
            // returns the fixed StringTable.GetString49 text instead of the log.
            if (ActiveGroupSettingsBFList.Count > 0)
            {
                foreach (var item1 in ActiveGroupSettingsBFList)
                {
                    // Summed from each line's LinePnL in the direction loops. GroupPnL is only
                    // written inside the gated block, so a group that fails the gate keeps its
                    // previous value.
                    decimal PnL = decimal.Zero;
                    // Read once per group, so every line of a group in test mode is simulated in
                    // this pass and no batch order is posted for them.
                    bool TestMode = item1.TestMode;
                    //Auxiliar Process
                    foreach (var item2 in ManageGroupBFList)
                    {
                        //Change Group TakeProfit
                        if (item2.ChangeGroupTakeProfit & item2.GroupId == item1.GroupId)
                        {
                            // Applies a pending take-profit request. The group value and every
                            // line's LineTakeProfit are overwritten, including lines already in
                            // position, which replaces any entry-fill shift those lines carried.
                            item1.TakeProfit = item2.NewGroupTakeProfit;
                            // Clearing the request flag makes the change one-shot; without it the
                            // values would be rewritten on every price update.
                            item2.ChangeGroupTakeProfit = false;
                            foreach (var item3 in item1.LineSettingsBFList)
                            {
                                item3.LineTakeProfit = item2.NewGroupTakeProfit;
                            }
                        }
                        //Change Group StopLoss
                        if (item2.ChangeGroupStopLoss & item2.GroupId == item1.GroupId)
                        {
                            // Stop-loss request: the group value is overwritten, and each line's
                            // ActualStopLoss (the level the stop checks compare against) takes it
                            // at once, replacing any level a line had trailed to.
                            item1.StopLoss = item2.NewGroupStopLoss;
                            item2.ChangeGroupStopLoss = false;
                            foreach (var item3 in item1.LineSettingsBFList)
                            {
                                item3.ActualStopLoss = item2.NewGroupStopLoss;
                            }
                        }
                        //Disable Group Lines
                        if (item2.DisableLines & item2.GroupId == item1.GroupId)
                        {
                            // One-shot like the other requests. Only idle lines (not in position
                            // and not waiting on an order) are disabled. Open lines keep Enable,
                            // so their take-profit and stop checks keep running.
                            item2.DisableLines = false;
                            foreach (var item3 in item1.LineSettingsBFList)
                            {
                                if (!item3.InPosition & !item3.Busy)
                                {
                                    item3.Enable = false;
                                }
                            }
                        }
                        //Close All Group Lines
                        if (item2.CloseAll & item2.GroupId == item1.GroupId & !item1.CloseAll)
                        {
                            // The group flag is set once; the !item1.CloseAll guard stops repeats
                            // while the manage entry's CloseAll stays true, which lasts until no
                            // line of the group is in position. Idle lines are disabled so they
                            // cannot open. Open lines stay enabled because the close-all block
                            // needs Enable to close them.
                            item1.CloseAll = true;
                            foreach (var item3 in item1.LineSettingsBFList)
                            {
                                if (!item3.InPosition & !item3.Busy)
                                {
                                    item3.Enable = false;
                                }
                            }
                        }

                    }

                    // Gate for all trading logic of this group. The wait set after the last order
                    // must have passed, the group must be enabled, no fail may be recorded, and
                    // the group's symbols must match the incoming pair case-insensitively. Because
                    // & does not short-circuit, every operand is evaluated, so both group symbols
                    // must be non-null even when the wait has not elapsed. An order placed for one
                    // group moves WT ahead, which blocks later groups in this same call.
                    if (BinanceCore.CurrentTimeInMilliseconds() >= WT.WaitingTime &
                        item1.Enable &
                        !SomeFails.Detected &
                        item1.Symbol1.ToUpper() == Symbol1.ToUpper() &
                        item1.Symbol2.ToUpper() == Symbol2.ToUpper())
                    {
                        //Dirección Long
                        if (item1.Direction == StringTable.GetString64())
                        {
                            // Within one iteration each line goes through entry, trailing,
                            // take-profit, stop-loss, close-all and PnL, in that order. Each later
                            // step sees the state an earlier one just left, so a line opened here
                            // can be trailed or closed in the same pass if the prices allow.
                            foreach (var item2 in item1.LineSettingsBFList)
                            {
                                //Inicio de lógica
                                //*************************************************************
                                if (item1.CloseAll == false & AskPriceSpread <= item2.EntryPrice &
                                    BidPriceSpread > item2.ActualStopLoss &
                                    System.Math.Abs(AskPriceSpread - BidPriceSpread) < item1.Slippage &
                                    item2.Enable == true &
                                    item2.InPosition == false &
                                    item2.Busy == false &
                                    item2.OpenOrderStatus1 != StringTable.GetString8() &
                                    item2.OpenOrderStatus2 != StringTable.GetString8())
                                {
                                    // Long entry window: the ask spread must lie in [EntryPrice -
                                    // Slippage, EntryPrice]. With EntryPrice 10 and Slippage 0.5
                                    // the limit is 9.5; an ask spread of 9.7 opens the line, while
                                    // 9.3 disables it below. The outer check already required the
                                    // ask to be at or under EntryPrice and the ask/bid gap to be
                                    // under Slippage.
                                    decimal PriceLimit = item2.EntryPrice - item1.Slippage;
                                    if (AskPriceSpread >= PriceLimit)
                                    {
                                        // Live mode sends both legs in one batch request. Test
                                        // mode is handled separately below and only flips
                                        // InPosition.
                                        if (!TestMode)
                                        {
                                            bool R1Sccs = false;
                                            bool R2Sccs = false;
                                            //Enviar ordenes de apertura con confirmación
                                            long OpenOrderId = BinanceCore.CurrentTimeInMilliseconds();
                                            //Control WT
                                            WT.WaitingTime = OpenOrderId + 200;
                                            // Busy is set before the await, so the later blocks of
                                            // this iteration skip the line while the order is in
                                            // flight. Each of the four open handlers clears it
                                            // again.
                                            item2.Busy = true;
                                            // Both leg ids come from the same millisecond
                                            // timestamp, with leg 2 taking the next value. They
                                            // are stored on the line and also passed as strings
                                            // into each order object.
                                            item2.OpenOrderId1 = OpenOrderId;
                                            item2.OpenOrderId2 = OpenOrderId + 1;
                                            // Expected fill prices per leg: the ask of symbol 1
                                            // and the bid of symbol 2, the same pairing as the
                                            // short close below. They are only stored; the actual
                                            // averages come from the response.
                                            item2.OpenExpectedPrice1 = AskPriceSymbol1;
                                            item2.OpenExpectedPrice2 = BidPriceSymbol2;

                                            //Control Response
                                            int R1 = -1;
                                            // An index of -1 means no usable two-element response.
                                            // It stays -1 if the request throws or returns another
                                            // count, which routes the result to the double-failure
                                            // handler, where the code and message reads are
                                            // skipped.
                                            int R2 = -1;
                                            // Replaced by the deserialized response. The empty
                                            // initial list is what the handlers receive when the
                                            // request throws before deserialization.
                                            List<BatchOrdersResponse> ResponseList = new List<BatchOrdersResponse>();
                                            // Builds one order object per leg from the same two
                                            // StringTable values, the leg's upper-case symbol, its
                                            // open side, its quantity with trailing zeros trimmed
                                            // and its id. Leg 1 is always first in the body, but
                                            // CheckResponseTwo does not rely on the response
                                            // keeping that order.
                                            List<JSONMarketOrderObject> BodyTry = new List<JSONMarketOrderObject>()
                                            {
                                                new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol1.ToUpper(), item2.OpenSide1.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty1),item2.OpenOrderId1.ToString(),StringTable.GetString255()),
                                                new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol2.ToUpper(), item2.OpenSide2.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty2),item2.OpenOrderId2.ToString(),StringTable.GetString255())
                                            };
                                            // The whole list goes out as a single JSON array
                                            // string in one batch call.
                                            string TryString = JsonConvert.SerializeObject(BodyTry);
                                            // Any exception from the post, the deserialization or
                                            // the response mapping is caught below. A network or
                                            // parse error therefore becomes a logged double
                                            // failure instead of leaving the loop.
                                            try
                                            {
                                                
                                                // The request goes through the REST client held by
                                                // MainWindow. The loop resumes only after the
                                                // response arrives or an exception is thrown.
                                                var BatchOrderResponse = await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(TryString, MainWindow.RestClientfapiV1);
                                                // The handlers read Symbol, OrderId, Status,
                                                // AvgPrice, Code and Msg from these entries.
                                                ResponseList = JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(BatchOrderResponse.Content);
                                                // Only a two-element response is mapped. Any other
                                                // count leaves both flags false and both indices -1.
                                                if (ResponseList.Count() == 2)
                                                {
                                                    // Maps response entries to legs by symbol. After
                                                    // this call both indices are 0 or 1, so the >= 0
                                                    // tests below hold and only the success flags choose
                                                    // the handler.
                                                    CheckResponseTwo(ResponseList, item1, out bool Sccs1, out bool Sccs2, out int Resp1, out int Resp2);
                                                    R1 = Resp1;
                                                    R2 = Resp2;
                                                    R1Sccs = Sccs1;
                                                    R2Sccs = Sccs2;
                                                }

                                            }
                                            catch (Exception ex)
                                            {
                                                R1Sccs = false;
                                                R2Sccs = false;
                                                // The exception message is prepended together with
                                                // the group and line ids; the double-failure handler
                                                // then adds its own message as well.
                                                LogBF = StringTable.GetString411() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString17() + ex.Message + StringTable.GetString17() + LogBF;
                                            }

                                            // The four checks cover every combination of the two
                                            // flags, so exactly one handler runs: both legs
                                            // filled, only leg 2, only leg 1, or neither. The
                                            // flags can only be true after CheckResponseTwo has
                                            // set the indices, so the index tests never exclude a
                                            // mixed case.
                                            if (R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                            {
                                                // The ask spread is passed only for the log, since
                                                // the long entry was triggered by the ask.
                                                LogBF = HandleOrderSuccess(AskPriceSpread, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                            }
                                            if (!R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                            {
                                                LogBF = HandleOrderFailureAndSuccess(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                            }
                                            if (!R2Sccs & R1Sccs & R2 >= 0 & R1 >= 0)
                                            {
                                                LogBF = HandleOrderSuccessAndFailure(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                            }
                                            if (!R1Sccs & !R2Sccs)
                                            {
                                                LogBF = HandleDoubleFailure(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                            }
                                            // Drops the reference; the handlers have already
                                            // copied what they need onto the line.
                                            ResponseList = null;
                                        }
                                        // Test mode skips orders and the fill shift. The line
                                        // simply goes into position at its configured levels, and
                                        // Busy is never set.
                                        if (TestMode)
                                        {
                                            item2.InPosition = true;
                                            LogBF = StringTable.GetString331() + item2.Group.ToString() + StringTable.GetString326() + item2.LineId.ToString() + StringTable.GetString327() + BidPriceSpread.ToString() + StringTable.GetString332() + item2.NextPriceIndex.ToString() + StringTable.GetString333() + item2.ActualStopLoss.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                                        }
                                    }
                                    // Checked after the send with the same ask spread, so it only
                                    // fires when the window check above did not. An ask spread
                                    // that has moved below the limit disables the line.
                                    if (AskPriceSpread < PriceLimit)
                                    {
                                        item2.Enable = false;
                                        LogBF = StringTable.GetString355() + item2.Group.ToString() + StringTable.GetString123() + item2.LineId.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                                    }
                                }

                                // Trailing applies only to open, enabled, idle lines. The bid
                                // spread must sit between NextPriceIndex and LineTakeProfit, and
                                // the line must not have reached its last path step
                                // (ActualLinePathId below CountLinePathId).
                                if (!item1.CloseAll & BidPriceSpread < item2.LineTakeProfit & BidPriceSpread >= item2.NextPriceIndex & item2.ActualLinePathId < item2.CountLinePathId & item2.InPosition & item2.Enable & !item2.Busy)
                                {
                                    // The loop runs to CountLinePathId rather than the list count,
                                    // so LinePathBFList must hold at least that many entries.
                                    // Every path whose range contains the bid overwrites the
                                    // line's levels, so with overlapping ranges the last match
                                    // wins.
                                    for (int i = item2.CountLinePathId, a = 0; a < i; a++)
                                    {
                                        // A path matches when ActivationPrice <= bid < PriceIndex.
                                        // Example: paths (activation 11, index 12, stop 10.5, id
                                        // 1) and (activation 12, index 13, stop 11.5, id 2) with a
                                        // bid of 12.2. Only the second matches, so NextPriceIndex
                                        // becomes 13, ActualStopLoss 11.5 and ActualLinePathId 2.
                                        if (BidPriceSpread >= item2.LinePathBFList[a].ActivationPrice & BidPriceSpread < item2.LinePathBFList[a].PriceIndex)
                                        {
                                            // Raising NextPriceIndex to the path's index makes the
                                            // outer bid >= NextPriceIndex test fail until the
                                            // price climbs further, so a step is not reapplied on
                                            // every tick.
                                            item2.NextPriceIndex = item2.LinePathBFList[a].PriceIndex;
                                            item2.ActualStopLoss = item2.LinePathBFList[a].StopLoss;
                                            item2.ActualLinePathId = item2.LinePathBFList[a].LinePathId;
                                            // Only test mode logs trailing steps; live mode
                                            // changes the levels without a message.
                                            if (TestMode)
                                            {
                                                LogBF = StringTable.GetString356() + item2.Group.ToString() + StringTable.GetString326() + item2.LineId.ToString() + StringTable.GetString327() + BidPriceSpread.ToString() + StringTable.GetString357() + item2.ActualLinePathId.ToString() + StringTable.GetString332() + item2.NextPriceIndex.ToString() + StringTable.GetString333() + item2.ActualStopLoss.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                                            }
                                        }
                                    }
                                }
                                //***************************************************************
                                //Precio en Linea TP cierra posición
                                if (item1.CloseAll == false & BidPriceSpread >= item2.LineTakeProfit &
                                    item2.Enable == true &
                                    item2.InPosition == true &
                                    item2.Busy == false &
                                    item2.OpenOrderStatus1 != StringTable.GetString8() &
                                    item2.OpenOrderStatus2 != StringTable.GetString8() &
                                    item2.CloseOrderStatus1 != StringTable.GetString8() &
                                    item2.CloseOrderStatus2 != StringTable.GetString8()
                                    )
                                {
                                    // The long take-profit close reuses the entry's batch pattern
                                    // with the close sides and close ids. The result selects one
                                    // of four take-profit handlers.
                                    if (!TestMode)
                                    {
                                        bool R2Sccs = false;
                                        bool R1Sccs = false;

                                        //Enviar ordenes de cierre con confirmación
                                        long CloseOrderId = BinanceCore.CurrentTimeInMilliseconds();
                                        //Control WT
                                        WT.WaitingTime = CloseOrderId + 200;
                                        // Busy is set before the await; each take-profit handler
                                        // clears it.
                                        item2.Busy = true;
                                        item2.CloseOrderId1 = CloseOrderId;
                                        item2.CloseOrderId2 = CloseOrderId + 1;
                                        // Closing a long uses the bid of symbol 1 and the ask of
                                        // symbol 2, the reverse of the open pairing.
                                        item2.CloseExpectedPrice1 = BidPriceSymbol1;
                                        item2.CloseExpectedPrice2 = AskPriceSymbol2;
                                        //Control Response
                                        int R2 = -1;
                                        int R1 = -1;
                                        List<BatchOrdersResponse> ResponseList = new List<BatchOrdersResponse>();
                                        List<JSONMarketOrderObject> BodyTry = new List<JSONMarketOrderObject>()
                                        {
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol1.ToUpper(),item2.CloseSide1.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty1),item2.CloseOrderId1.ToString(),StringTable.GetString255()),
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol2.ToUpper(), item2.CloseSide2.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty2),item2.CloseOrderId2.ToString(),StringTable.GetString255())
                                        };
                                        string TryString = JsonConvert.SerializeObject(BodyTry);
                                        try
                                        {
                                            var BatchOrderResponse = await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(TryString, MainWindow.RestClientfapiV1);
                                            ResponseList = JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(BatchOrderResponse.Content);
                                            if (ResponseList.Count() == 2)
                                            {
                                                CheckResponseTwo(ResponseList, item1, out bool Sccs1, out bool Sccs2, out int Resp1, out int Resp2);
                                                R1 = Resp1;
                                                R2 = Resp2;
                                                R1Sccs = Sccs1;
                                                R2Sccs = Sccs2;
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            R1Sccs = false;
                                            R2Sccs = false;
                                            LogBF = StringTable.GetString412() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString17() + ex.Message + StringTable.GetString17() + LogBF;
                                        }
                                        if (R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            // The bid spread is passed for the log only. The
                                            // handler computes the real close spread from the two
                                            // fill averages.
                                            LogBF = HandleClosedByTakeProfit(BidPriceSpread, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        if (!R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleCloseFailureAndSuccessByTakeProfit(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        if (!R2Sccs & R1Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleCloseSuccessAndFailureByTakeProfit(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        if (!R1Sccs & !R2Sccs)
                                        {
                                            LogBF = HandleBothCloseFailedByTakeProfit(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        ResponseList = null;
                                    }

                                    // Simulated close: the line is flattened and its stop and
                                    // no-loss index are reset to group values. It stays enabled
                                    // and keeps its EntryPrice and LineTakeProfit.
                                    if (TestMode)
                                    {
                                        // WT is pushed 100 ms ahead, so later groups in this call
                                        // and the next calls wait, as in live mode.
                                        WT.WaitingTime = BinanceCore.CurrentTimeInMilliseconds() + 100;
                                        item2.Busy = true;

                                        LogBF =
                                            StringTable.GetString364() + item2.LineId.ToString() +
                                            StringTable.GetString365() + item1.Symbol1.ToUpper().Trim() +
                                            StringTable.GetString366() + item2.Qty1.ToString() +
                                             StringTable.GetString367() + BinanceCore.CurrentTimeInMilliseconds().ToString() +
                                                StringTable.GetString368() + item1.Symbol2.ToUpper().Trim() +
                                                StringTable.GetString369() + item2.Qty2.ToString() +
                                                StringTable.GetString370() + BinanceCore.CurrentTimeInMilliseconds().ToString() +
                                            StringTable.GetString17() + LogBF;
                                        item2.InPosition = false;
                                        item2.ActualLinePathId = 0;
                                        item2.ActualStopLoss = item1.StopLoss;
                                        // NextPriceIndex restarts at EntryPrice plus NoLossPrice,
                                        // the level the trailing step first waits for on the next
                                        // trade. With EntryPrice 10 and NoLossPrice 0.3 it becomes
                                        // 10.3.
                                        item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
                                        item2.LinePnL = 0;
                                        item2.Busy = false;
                                    }
                                }

                                //Cierre forzado por debajo de linea SL
                                if (item1.CloseAll == false & BidPriceSpread <= item2.ActualStopLoss &
                                    item1.Enable == true &
                                    item2.Enable == true &
                                    item2.InPosition == true &
                                    item2.Busy == false &
                                    item2.OpenOrderStatus1 != StringTable.GetString8() &
                                    item2.OpenOrderStatus2 != StringTable.GetString8() &
                                    item2.CloseOrderStatus1 != StringTable.GetString8() &
                                    item2.CloseOrderStatus2 != StringTable.GetString8()
                                    )
                                {
                                    // Long stop-loss close. It fires when the bid spread falls to
                                    // or below the line's current stop, which is either the group
                                    // stop or a level raised by trailing. Unlike the take-profit
                                    // block, it also requires the group to be enabled.
                                    if (!TestMode)
                                    {
                                        bool R2Sccs = false;
                                        bool R1Sccs = false;

                                        //Enviar ordenes de cierre con confirmación
                                        long CloseOrderId = BinanceCore.CurrentTimeInMilliseconds();
                                        //Control WT
                                        WT.WaitingTime = CloseOrderId + 200;
                                        // Busy is set before the await; each stop-loss handler
                                        // clears it.
                                        item2.Busy = true;
                                        item2.CloseOrderId1 = CloseOrderId;
                                        item2.CloseOrderId2 = CloseOrderId + 1;
                                        item2.CloseExpectedPrice1 = BidPriceSymbol1;
                                        item2.CloseExpectedPrice2 = AskPriceSymbol2;
                                        //Control Response
                                        int R2 = -1;
                                        int R1 = -1;
                                        List<BatchOrdersResponse> ResponseList = new List<BatchOrdersResponse>();
                                        List<JSONMarketOrderObject> BodyTry = new List<JSONMarketOrderObject>()
                                        {
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol1.ToUpper(), item2.CloseSide1.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty1),item2.CloseOrderId1.ToString(),StringTable.GetString255()),
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol2.ToUpper(), item2.CloseSide2.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty2),item2.CloseOrderId2.ToString(),StringTable.GetString255())
                                        };
                                        string TryString = JsonConvert.SerializeObject(BodyTry);
                                        try
                                        {
                                            var BatchOrderResponse = await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(TryString, MainWindow.RestClientfapiV1);
                                            ResponseList = JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(BatchOrderResponse.Content);
                                            if (ResponseList.Count() == 2)
                                            {
                                                CheckResponseTwo(ResponseList, item1, out bool Sccs1, out bool Sccs2, out int Resp1, out int Resp2);
                                                R1 = Resp1;
                                                R2 = Resp2;
                                                R1Sccs = Sccs1;
                                                R2Sccs = Sccs2;
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            R1Sccs = false;
                                            R2Sccs = false;
                                            LogBF = StringTable.GetString412() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString17() + ex.Message + StringTable.GetString17() + LogBF;
                                        }
                                        if (R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            // The stop-loss handler reads ActualLinePathId before
                                            // resetting it, and that value decides whether the
                                            // line may trade again.
                                            LogBF = HandleClosedByStopLoss(BidPriceSpread, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        if (!R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleStopLossFailureAndSuccess(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        if (!R2Sccs & R1Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleStopLossSuccessAndFailure(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        if (!R1Sccs & !R2Sccs)
                                        {
                                            LogBF = HandleStopLossBothCloseFailed(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        ResponseList = null;
                                    }

                                    // The simulated stop close mirrors the live handler's reset,
                                    // but decides re-enabling from the stop level instead of the
                                    // path step.
                                    if (TestMode)
                                    {
                                        WT.WaitingTime = BinanceCore.CurrentTimeInMilliseconds() + 100;
                                        item2.Busy = true;
                                        LogBF =
                                            StringTable.GetString374() + item2.LineId.ToString() +
                                            StringTable.GetString375() + BinanceCore.CurrentTimeInMilliseconds().ToString() +
                                            StringTable.GetString376() + BidPriceSpread.ToString() +
                                            StringTable.GetString377() + item1.Symbol1.ToUpper().Trim() +
                                            StringTable.GetString378() + item2.Qty1.ToString() +

                                                StringTable.GetString368() + item1.Symbol2.ToUpper().Trim() +
                                                StringTable.GetString379() + item2.Qty2.ToString() +

                                            StringTable.GetString17() + LogBF;

                                        item2.InPosition = false;
                                        item2.ActualLinePathId = 0;
                                        item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
                                        // A stop still below EntryPrice disables the line; a stop
                                        // trailed to EntryPrice or above keeps it enabled. This
                                        // must run before ActualStopLoss is reset below. Example:
                                        // EntryPrice 10 with the stop trailed to 10.2 leaves the
                                        // line enabled, while an untrailed group stop of 9
                                        // disables it.
                                        if (item2.ActualStopLoss < item2.EntryPrice)
                                        {
                                            item2.Enable = false;
                                        }
                                        else
                                        {
                                            item2.Enable = true;
                                        }
                                        item2.ActualStopLoss = item1.StopLoss;
                                        item2.LinePnL = 0;
                                        item2.Busy = false;
                                    }
                                }

                                //CloseAll = true
                                if (item1.CloseAll & item1.Enable & item2.Enable & item2.InPosition & item2.Busy == false
                                    & item2.OpenOrderStatus1 != StringTable.GetString8()
                                    & item2.OpenOrderStatus2 != StringTable.GetString8()
                                    & item2.CloseOrderStatus1 != StringTable.GetString8()
                                    & item2.CloseOrderStatus2 != StringTable.GetString8()
                                    )
                                {
                                    // Close-all for one open line, driven by the group flag set
                                    // from the manage request. Idle lines were disabled when the
                                    // request arrived, so only lines in position reach here. It
                                    // repeats on each tick until every open line has closed; the
                                    // end-of-group step then clears the request.
                                    if (!TestMode)
                                    {
                                        bool R2Sccs = false;
                                        bool R1Sccs = false;

                                        //Enviar ordenes de cierre con confirmación
                                        long CloseOrderId = BinanceCore.CurrentTimeInMilliseconds();
                                        //Control WT
                                        WT.WaitingTime = CloseOrderId + 200;
                                        // Busy is set before the await; each close-all handler
                                        // clears it.
                                        item2.Busy = true;
                                        item2.CloseOrderId1 = CloseOrderId;
                                        item2.CloseOrderId2 = CloseOrderId + 1;
                                        item2.CloseExpectedPrice1 = BidPriceSymbol1;
                                        item2.CloseExpectedPrice2 = AskPriceSymbol2;
                                        //Control Response
                                        int R2 = -1;
                                        int R1 = -1;
                                        List<BatchOrdersResponse> ResponseList = new List<BatchOrdersResponse>();
                                        List<JSONMarketOrderObject> BodyTry = new List<JSONMarketOrderObject>()
                                        {
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol1.ToUpper(), item2.CloseSide1.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty1),item2.CloseOrderId1.ToString(),StringTable.GetString255()),
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol2.ToUpper(), item2.CloseSide2.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty2),item2.CloseOrderId2.ToString(),StringTable.GetString255())
                                        };
                                        string TryString = JsonConvert.SerializeObject(BodyTry);
                                        try
                                        {
                                            var BatchOrderResponse = await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(TryString, MainWindow.RestClientfapiV1);
                                            ResponseList = JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(BatchOrderResponse.Content);
                                            if (ResponseList.Count() == 2)
                                            {
                                                CheckResponseTwo(ResponseList, item1, out bool Sccs1, out bool Sccs2, out int Resp1, out int Resp2);
                                                R1 = Resp1;
                                                R2 = Resp2;
                                                R1Sccs = Sccs1;
                                                R2Sccs = Sccs2;
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            R1Sccs = false;
                                            R2Sccs = false;
                                            LogBF = StringTable.GetString412() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString17() + ex.Message + StringTable.GetString17() + LogBF;
                                        }
                                        if (R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            // HandleCloseAllSuccess disables the line
                                            // unconditionally, so a line closed by the group
                                            // request stays out.
                                            LogBF = HandleCloseAllSuccess(BidPriceSpread, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        if (!R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleCloseFailureAndSuccess(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        if (!R2Sccs & R1Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleCloseSuccessAndFailure(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        if (!R1Sccs & !R2Sccs)
                                        {
                                            // When both legs fail, the handler keeps InPosition
                                            // true and marks both close statuses, so this block no
                                            // longer retries the line. With InPosition still true,
                                            // the end-of-group step does not clear the request.
                                            LogBF = HandleBothCloseFailed(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString64());
                                        }
                                        ResponseList = null;
                                    }

                                    if (TestMode)
                                    {
                                        WT.WaitingTime = BinanceCore.CurrentTimeInMilliseconds() + 100;
                                        item2.Busy = true;
                                        LogBF =
                                            StringTable.GetString382() + item2.LineId.ToString() +
                                            StringTable.GetString365() + item1.Symbol1.ToUpper().Trim() +
                                            StringTable.GetString378() + item2.Qty1.ToString() +
                                            StringTable.GetString375() + BinanceCore.CurrentTimeInMilliseconds().ToString() +

                                                StringTable.GetString368() + item1.Symbol2.ToUpper().Trim() +
                                                StringTable.GetString379() + item2.Qty2.ToString() +

                                            StringTable.GetString17() + LogBF;
                                        item2.InPosition = false;
                                        item2.ActualLinePathId = 0;
                                        item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
                                        // In test mode, a line whose stop was never trailed (still
                                        // equal to the group stop) is disabled, and a trailed line
                                        // stays enabled. Example: with a group stop of 9, a line
                                        // stop of 9 disables the line, while 10.2 keeps Enable.
                                        if (item2.ActualStopLoss == item1.StopLoss)
                                        {
                                            item2.Enable = false;
                                        }
                                        item2.ActualStopLoss = item1.StopLoss;
                                        item2.LinePnL = 0;
                                        item2.Busy = false;
                                    }
                                }

                                //GroupPnL
                                if (item2.InPosition & item2.Enable)
                                {
                                    // Long PnL marks the position at the bid spread: (bid -
                                    // EntryPrice) * LotRatio. With EntryPrice 10, a bid of 10.4
                                    // and LotRatio 100 it is 40. Flat or disabled lines contribute
                                    // zero, so a line disabled by a failed leg drops out of the
                                    // group total.
                                    item2.LinePnL = (BidPriceSpread - item2.EntryPrice) * item1.LotRatio;
                                }
                                else
                                {
                                    item2.LinePnL = 0;
                                }
                                PnL += item2.LinePnL;
                            }
                        }
                        // The short side mirrors the long logic with ask and bid swapped: entries
                        // trigger on the bid, while trailing, take-profit and stop use the ask,
                        // and levels move downward. A group whose Direction matches neither string
                        // runs no line logic and ends with a GroupPnL of zero.
                        if (item1.Direction == StringTable.GetString69())
                        {
                            //Lógica para Short
                            foreach (var item2 in item1.LineSettingsBFList)
                            {
                                //Inicio de lógica
                                //*************************************************************
                                if (item1.CloseAll == false &
                                    BidPriceSpread >= item2.EntryPrice & AskPriceSpread < item2.ActualStopLoss &
                                    System.Math.Abs(AskPriceSpread - BidPriceSpread) < item1.Slippage &
                                    item2.Enable == true & item2.InPosition == false & item2.Busy == false &
                                    item2.OpenOrderStatus1 != StringTable.GetString8() & item2.OpenOrderStatus2 != StringTable.GetString8())
                                {
                                    // Short entry window: the bid spread must lie in [EntryPrice,
                                    // EntryPrice + Slippage]. With EntryPrice 10 and Slippage 0.5
                                    // the limit is 10.5; a bid of 10.2 opens the line, while 10.7
                                    // disables it below.
                                    decimal PriceLimit = item2.EntryPrice + item1.Slippage;
                                    if (BidPriceSpread <= PriceLimit)
                                    {
                                        if (!TestMode)
                                        {
                                            bool R2Sccs = false;
                                            bool R1Sccs = false;

                                            //Enviar ordenes de apertura con confirmación
                                            long OpenOrderId = BinanceCore.CurrentTimeInMilliseconds();
                                            //Control WT
                                            WT.WaitingTime = OpenOrderId + 200;
                                            item2.Busy = true;
                                            item2.OpenOrderId1 = OpenOrderId;
                                            item2.OpenOrderId2 = OpenOrderId + 1;
                                            // A short open stores the bid of symbol 1 and the ask
                                            // of symbol 2, the reverse of the long open.
                                            item2.OpenExpectedPrice1 = BidPriceSymbol1;
                                            item2.OpenExpectedPrice2 = AskPriceSymbol2;
                                            //Control Response
                                            int R2 = -1;
                                            int R1 = -1;
                                            List<BatchOrdersResponse> ResponseList = new List<BatchOrdersResponse>();
                                            List<JSONMarketOrderObject> BodyTry = new List<JSONMarketOrderObject>()
                                            {
                                                new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol1.ToUpper(), item2.OpenSide1.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty1),item2.OpenOrderId1.ToString(),StringTable.GetString255()),
                                                new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol2.ToUpper(), item2.OpenSide2.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty2),item2.OpenOrderId2.ToString(),StringTable.GetString255())
                                            };
                                            string TryString = JsonConvert.SerializeObject(BodyTry);
                                            try
                                            {
                                                var BatchOrderResponse = await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(TryString, MainWindow.RestClientfapiV1);
                                                ResponseList = JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(BatchOrderResponse.Content);
                                                if (ResponseList.Count() == 2)
                                                {
                                                    CheckResponseTwo(ResponseList, item1, out bool Sccs1, out bool Sccs2, out int Resp1, out int Resp2);
                                                    R1 = Resp1;
                                                    R2 = Resp2;
                                                    R1Sccs = Sccs1;
                                                    R2Sccs = Sccs2;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                R1Sccs = false;
                                                R2Sccs = false;
                                                LogBF = StringTable.GetString411() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString17() + ex.Message + StringTable.GetString17() + LogBF;
                                            }

                                            if (R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                            {
                                                // Same open handlers as the long entry. For these
                                                // handlers the direction string is used only in the
                                                // log text.
                                                LogBF = HandleOrderSuccess(AskPriceSpread, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                            }
                                            if (!R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                            {
                                                LogBF = HandleOrderFailureAndSuccess(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                            }
                                            if (!R2Sccs & R1Sccs & R2 >= 0 & R1 >= 0)
                                            {
                                                LogBF = HandleOrderSuccessAndFailure(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                            }
                                            if (!R1Sccs & !R2Sccs)
                                            {
                                                LogBF = HandleDoubleFailure(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                            }
                                            ResponseList = null;

                                        }
                                        // Unlike the long test entry, the simulated short entry
                                        // re-anchors all levels on the current bid spread, much as
                                        // HandleOrderSuccess shifts levels for live fills.
                                        if (TestMode)
                                        {
                                            // The previous wait time is logged before being
                                            // replaced; the message built next is then placed in
                                            // front of it.
                                            LogBF = StringTable.GetString385() + WT.WaitingTime.ToString() + LogBF;
                                            WT.WaitingTime = BinanceCore.CurrentTimeInMilliseconds() + 100;
                                            item2.Busy = true;
                                            LogBF =
                                                StringTable.GetString386() + item2.Group.ToString() +
                                                StringTable.GetString387() + item2.LineId.ToString() +
                                                StringTable.GetString388() + BidPriceSpread.ToString() +
                                                StringTable.GetString389() + BinanceCore.CurrentTimeInMilliseconds().ToString() +

                                                StringTable.GetString365() + item1.Symbol1.ToUpper().Trim() +
                                                StringTable.GetString390() + item2.OpenSide1 +
                                                StringTable.GetString391() + item2.Qty1.ToString() +

                                                StringTable.GetString392() + item1.Symbol2.ToUpper().Trim() +
                                                StringTable.GetString393() + item2.OpenSide2 +
                                                StringTable.GetString391() + item2.Qty2.ToString() +

                                                StringTable.GetString394() + WT.WaitingTime.ToString() +
                                                StringTable.GetString17() + LogBF;

                                            // ComPen is the gap between the current bid spread and
                                            // the configured entry, and every level moves by it so
                                            // the distances are kept. Example: EntryPrice 10 and a
                                            // bid of 10.2 give ComPen 0.2, so EntryPrice becomes
                                            // 10.2 and the take-profit, next index, stop and each
                                            // path's stop and index rise by 0.2. DeltaEntryPrice
                                            // is not set, and the simulated closes do not touch
                                            // EntryPrice, so the shift stays.
                                            decimal ComPen = BidPriceSpread - item2.EntryPrice;
                                            if (ComPen != 0)
                                            {
                                                item2.EntryPrice += ComPen;
                                                item2.LineTakeProfit += ComPen;
                                                item2.NextPriceIndex += ComPen;
                                                item2.ActualStopLoss += ComPen;
                                                foreach (var Path in item2.LinePathBFList)
                                                {
                                                    Path.StopLoss += ComPen;
                                                    Path.PriceIndex += ComPen;
                                                }
                                            }

                                            // Busy is cleared in the same step, so the following
                                            // blocks may act on the line in this pass.
                                            item2.InPosition = true;
                                            item2.Busy = false;

                                        }
                                    }
                                    // As on the long side, this runs after the window check and
                                    // disables a line whose bid has moved past the limit.
                                    if (BidPriceSpread > PriceLimit)
                                    {
                                        item2.Enable = false;
                                        LogBF = StringTable.GetString395() + item2.Group.ToString() + StringTable.GetString326() + item2.LineId.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                                    }
                                }

                                // Short trailing: the ask spread must lie above LineTakeProfit and
                                // at or below NextPriceIndex.
                                if (!item1.CloseAll & AskPriceSpread > item2.LineTakeProfit & AskPriceSpread <= item2.NextPriceIndex & item2.ActualLinePathId < item2.CountLinePathId & item2.InPosition & item2.Enable & !item2.Busy)
                                {
                                    // Same rule as the long loop: it iterates CountLinePathId
                                    // entries, and the last matching path wins.
                                    for (int i = item2.CountLinePathId, a = 0; a < i; a++)
                                    {
                                        // A path matches when PriceIndex < ask <= ActivationPrice.
                                        // Example: paths (activation 9, index 8, stop 9.5) and
                                        // (activation 8, index 7, stop 8.5) with an ask of 7.8.
                                        // Only the second matches, so NextPriceIndex becomes 7 and
                                        // ActualStopLoss 8.5.
                                        if (AskPriceSpread <= item2.LinePathBFList[a].ActivationPrice & AskPriceSpread > item2.LinePathBFList[a].PriceIndex)
                                        {
                                            item2.NextPriceIndex = item2.LinePathBFList[a].PriceIndex;
                                            item2.ActualStopLoss = item2.LinePathBFList[a].StopLoss;
                                            item2.ActualLinePathId = item2.LinePathBFList[a].LinePathId;
                                            if (TestMode)
                                            {
                                                LogBF = StringTable.GetString396() + item2.Group.ToString() + StringTable.GetString326() + item2.LineId.ToString() + StringTable.GetString327() + AskPriceSpread.ToString() + StringTable.GetString357() + item2.ActualLinePathId.ToString() + StringTable.GetString332() + item2.NextPriceIndex.ToString() + StringTable.GetString333() + item2.ActualStopLoss.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                                            }
                                        }
                                    }
                                }
                                //***************************************************************
                                //Precio en Linea TP cierra posición
                                if (item1.CloseAll == false & AskPriceSpread <= item2.LineTakeProfit &
                                    item2.Enable == true & item2.InPosition == true & item2.Busy == false &
                                    item2.OpenOrderStatus1 != StringTable.GetString8() & item2.OpenOrderStatus2 != StringTable.GetString8() &
                                    item2.CloseOrderStatus1 != StringTable.GetString8() & item2.CloseOrderStatus2 != StringTable.GetString8()
                                    )
                                {
                                    // Short take-profit fires once the ask spread is at or below
                                    // LineTakeProfit; the close uses the same batch pattern and
                                    // take-profit handlers as the long side.
                                    if (!TestMode)
                                    {
                                        bool R2Sccs = false;
                                        bool R1Sccs = false;

                                        //Enviar ordenes de cierre con confirmación
                                        long CloseOrderId = BinanceCore.CurrentTimeInMilliseconds();
                                        //Control WT
                                        WT.WaitingTime = CloseOrderId + 100;
                                        item2.Busy = true;
                                        item2.CloseOrderId1 = CloseOrderId;
                                        item2.CloseOrderId2 = CloseOrderId + 1;
                                        // A short close buys leg 1 back at the ask and sells leg 2 at the bid.
                                        item2.CloseExpectedPrice1 = AskPriceSymbol1;
                                        item2.CloseExpectedPrice2 = BidPriceSymbol2;
                                        //Control Response
                                        int R2 = -1;
                                        int R1 = -1;
                                        List<BatchOrdersResponse> ResponseList = new List<BatchOrdersResponse>();
                                        List<JSONMarketOrderObject> BodyTry = new List<JSONMarketOrderObject>()
                                        {
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol1.ToUpper(), item2.CloseSide1.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty1),item2.CloseOrderId1.ToString(),StringTable.GetString255()),
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol2.ToUpper(), item2.CloseSide2.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty2),item2.CloseOrderId2.ToString(),StringTable.GetString255())
                                        };
                                        string TryString = JsonConvert.SerializeObject(BodyTry);
                                        try
                                        {
                                            var BatchOrderResponse = await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(TryString, MainWindow.RestClientfapiV1);
                                            ResponseList = JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(BatchOrderResponse.Content);
                                            if (ResponseList.Count() == 2)
                                            {
                                                CheckResponseTwo(ResponseList, item1, out bool Sccs1, out bool Sccs2, out int Resp1, out int Resp2);
                                                R1 = Resp1;
                                                R2 = Resp2;
                                                R1Sccs = Sccs1;
                                                R2Sccs = Sccs2;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            R1Sccs = false;
                                            R2Sccs = false;
                                            LogBF = StringTable.GetString413() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString17() + ex.Message + StringTable.GetString17() + LogBF;
                                        }

                                        if (R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            // The direction string decides the short reset inside
                                            // the handler (NextPriceIndex = EntryPrice -
                                            // NoLossPrice). For close handlers it is more than a
                                            // log field.
                                            LogBF = HandleClosedByTakeProfit(BidPriceSpread, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        if (!R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleCloseFailureAndSuccessByTakeProfit(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        if (!R2Sccs & R1Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleCloseSuccessAndFailureByTakeProfit(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        if (!R1Sccs & !R2Sccs)
                                        {
                                            LogBF = HandleBothCloseFailedByTakeProfit(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        ResponseList = null;

                                    }
                                    // The simulated short take-profit adds its message after the
                                    // existing log, unlike most messages. It resets the line like
                                    // the live handler, except that EntryPrice and LineTakeProfit
                                    // stay as they are.
                                    if (TestMode)
                                    {

                                        WT.WaitingTime = BinanceCore.CurrentTimeInMilliseconds() + 100;
                                        item2.Busy = true;
                                        LogBF = LogBF +
                                            StringTable.GetString399() + BinanceCore.CurrentTimeInMilliseconds().ToString() +
                                            StringTable.GetString365() + item1.Symbol1.ToUpper().Trim() +
                                            StringTable.GetString400() + item2.Qty1.ToString() +

                                             StringTable.GetString368() + item1.Symbol2.ToUpper().Trim() +
                                            StringTable.GetString401() + item2.Qty2.ToString();
                                        item2.InPosition = false;
                                        item2.ActualLinePathId = 0;
                                        item2.ActualStopLoss = item1.StopLoss;
                                        // The short no-loss index lies below entry: EntryPrice 10
                                        // and NoLossPrice 0.3 give 9.7.
                                        item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
                                        item2.LinePnL = 0;
                                        item2.Busy = false;
                                    }
                                }

                                //Cierre forzado por encima de linea SL
                                if (item1.CloseAll == false & AskPriceSpread >= item2.ActualStopLoss &
                                    item1.Enable == true & item2.Enable == true
                                    & item2.InPosition == true & item2.Busy == false &
                                    item2.OpenOrderStatus1 != StringTable.GetString8() &
                                    item2.OpenOrderStatus2 != StringTable.GetString8() &
                                    item2.CloseOrderStatus1 != StringTable.GetString8() &
                                    item2.CloseOrderStatus2 != StringTable.GetString8()
                                    )
                                {
                                    // Short stop fires when the ask spread rises to or above the
                                    // current stop. Like the long stop, it also requires the group
                                    // to be enabled.
                                    if (!TestMode)
                                    {
                                        bool R2Sccs = false;
                                        bool R1Sccs = false;

                                        //Enviar ordenes de cierre con confirmación
                                        long CloseOrderId = BinanceCore.CurrentTimeInMilliseconds();
                                        //Control WT
                                        WT.WaitingTime = CloseOrderId + 200;
                                        item2.Busy = true;
                                        item2.CloseOrderId1 = CloseOrderId;
                                        item2.CloseOrderId2 = CloseOrderId + 1;
                                        // The short stop close pairs the ask of symbol 1 with the
                                        // bid of symbol 2, the same as the take-profit close
                                        // above.
                                        item2.CloseExpectedPrice1 = AskPriceSymbol1;
                                        item2.CloseExpectedPrice2 = BidPriceSymbol2;
                                        //Control Response
                                        int R2 = -1;
                                        int R1 = -1;
                                        List<BatchOrdersResponse> ResponseList = new List<BatchOrdersResponse>();
                                        List<JSONMarketOrderObject> BodyTry = new List<JSONMarketOrderObject>()
                                        {
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol1.ToUpper(), item2.CloseSide1.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty1),item2.CloseOrderId1.ToString(),StringTable.GetString255()),
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol2.ToUpper(), item2.CloseSide2.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty2),item2.CloseOrderId2.ToString(),StringTable.GetString255())
                                        };
                                        string TryString = JsonConvert.SerializeObject(BodyTry);
                                        try
                                        {
                                            var BatchOrderResponse = await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(TryString, MainWindow.RestClientfapiV1);
                                            ResponseList = JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(BatchOrderResponse.Content);

                                            if (ResponseList.Count() == 2)
                                            {
                                                CheckResponseTwo(ResponseList, item1, out bool Sccs1, out bool Sccs2, out int Resp1, out int Resp2);
                                                R1 = Resp1;
                                                R2 = Resp2;
                                                R1Sccs = Sccs1;
                                                R2Sccs = Sccs2;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            R1Sccs = false;
                                            R2Sccs = false;
                                            LogBF = StringTable.GetString412() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString17() + ex.Message + StringTable.GetString17() + LogBF;
                                        }
                                        if (R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            // The bid spread is passed only for the handler's log
                                            // text; the direction string picks the short reset.
                                            LogBF = HandleClosedByStopLoss(BidPriceSpread, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        if (!R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleStopLossFailureAndSuccess(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        if (!R2Sccs & R1Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleStopLossSuccessAndFailure(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        if (!R1Sccs & !R2Sccs)
                                        {
                                            LogBF = HandleStopLossBothCloseFailed(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        ResponseList = null;
                                    }
                                    // Simulated short stop. Unlike the long stop, re-enabling
                                    // depends on whether the stop was trailed away from the group
                                    // stop, the same rule the close-all blocks use.
                                    if (TestMode)
                                    {
                                        WT.WaitingTime = BinanceCore.CurrentTimeInMilliseconds() + 100;
                                        item2.Busy = true;
                                        LogBF = LogBF +
                                        StringTable.GetString405() + item2.LineId.ToString() +
                                        StringTable.GetString389() + BinanceCore.CurrentTimeInMilliseconds().ToString() +
                                        StringTable.GetString406() + item1.Symbol1.ToUpper().Trim() +
                                        StringTable.GetString407() + item2.Qty1.ToString() +

                                         StringTable.GetString408() + item1.Symbol2.ToUpper().Trim() +
                                        StringTable.GetString409() + item2.Qty2.ToString();
                                        item2.InPosition = false;
                                        item2.ActualLinePathId = 0;
                                        item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
                                        if (item2.ActualStopLoss == item1.StopLoss)
                                        {
                                            item2.Enable = false;
                                        }
                                        item2.ActualStopLoss = item1.StopLoss;
                                        item2.LinePnL = 0;
                                        item2.Busy = false;
                                    }
                                }

                                //CloseAll = true
                                if (item1.CloseAll & item1.Enable & item2.Enable & item2.InPosition & item2.Busy == false &
                                    item2.OpenOrderStatus1 != StringTable.GetString8() &
                                    item2.OpenOrderStatus2 != StringTable.GetString8() &
                                    item2.CloseOrderStatus1 != StringTable.GetString8() &
                                    item2.CloseOrderStatus2 != StringTable.GetString8()
                                    )
                                {
                                    // Short close-all follows the same flow as the long one, with
                                    // the short close price pairing.
                                    if (!TestMode)
                                    {
                                        bool R2Sccs = false;
                                        bool R1Sccs = false;

                                        //Enviar ordenes de cierre con confirmación
                                        long CloseOrderId = BinanceCore.CurrentTimeInMilliseconds();
                                        //Control WT
                                        WT.WaitingTime = CloseOrderId + 200;
                                        item2.Busy = true;
                                        item2.CloseOrderId1 = CloseOrderId;
                                        item2.CloseOrderId2 = CloseOrderId + 1;
                                        item2.CloseExpectedPrice1 = AskPriceSymbol1;
                                        item2.CloseExpectedPrice2 = BidPriceSymbol2;
                                        //Control Response
                                        int R2 = -1;
                                        int R1 = -1;
                                        List<BatchOrdersResponse> ResponseList = new List<BatchOrdersResponse>();
                                        List<JSONMarketOrderObject> BodyTry = new List<JSONMarketOrderObject>()
                                        {
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol1.ToUpper(), item2.CloseSide1.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty1),item2.CloseOrderId1.ToString(),StringTable.GetString255()),
                                            new JSONMarketOrderObject(StringTable.GetString252(), item1.Symbol2.ToUpper(), item2.CloseSide2.ToUpper(),NumAuxMethods.TrimZeroFromEndToString(item2.Qty2),item2.CloseOrderId2.ToString(),StringTable.GetString255())
                                        };
                                        string TryString = JsonConvert.SerializeObject(BodyTry);
                                        try
                                        {
                                            var BatchOrderResponse = await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(TryString, MainWindow.RestClientfapiV1);
                                            ResponseList = JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(BatchOrderResponse.Content);
                                            if (ResponseList.Count() == 2)
                                            {
                                                CheckResponseTwo(ResponseList, item1, out bool Sccs1, out bool Sccs2, out int Resp1, out int Resp2);
                                                R1 = Resp1;
                                                R2 = Resp2;
                                                R1Sccs = Sccs1;
                                                R2Sccs = Sccs2;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            R1Sccs = false;
                                            R2Sccs = false;
                                            LogBF = StringTable.GetString413() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString17() + ex.Message + StringTable.GetString17() + LogBF;
                                        }
                                        if (R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleCloseAllSuccess(BidPriceSpread, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        if (!R1Sccs & R2Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleCloseFailureAndSuccess(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        if (!R2Sccs & R1Sccs & R2 >= 0 & R1 >= 0)
                                        {
                                            LogBF = HandleCloseSuccessAndFailure(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        if (!R1Sccs & !R2Sccs)
                                        {
                                            LogBF = HandleBothCloseFailed(SomeFails, LogBF, item1, item2, R1, R2, ResponseList, StringTable.GetString69());
                                        }
                                        ResponseList = null;
                                    }
                                    // Simulated close-all for a short line. As on the long side, a
                                    // line whose stop still equals the group stop is disabled.
                                    if (TestMode)
                                    {
                                        WT.WaitingTime = BinanceCore.CurrentTimeInMilliseconds() + 100;
                                        item2.Busy = true;
                                        LogBF =
                                            StringTable.GetString410() + item2.LineId.ToString() +
                                            StringTable.GetString389() + BinanceCore.CurrentTimeInMilliseconds().ToString() +
                                             StringTable.GetString406() + item1.Symbol1.ToUpper().Trim() +
                                             StringTable.GetString407() + item2.Qty1.ToString() +

                                            StringTable.GetString408() + item1.Symbol2.ToUpper().Trim() +
                                                        StringTable.GetString409() + item2.Qty2.ToString() +
                                                        StringTable.GetString17() + LogBF;
                                        item2.InPosition = false;
                                        item2.ActualLinePathId = 0;
                                        item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
                                        if (item2.ActualStopLoss == item1.StopLoss)
                                        {
                                            item2.Enable = false;
                                        }
                                        item2.ActualStopLoss = item1.StopLoss;
                                        item2.LinePnL = 0;
                                        item2.Busy = false;
                                    }
                                }

                                //GroupPnL
                                if (item2.InPosition & item2.Enable)
                                {
                                    // Short PnL marks the position at the ask spread: (EntryPrice
                                    // - ask) * LotRatio. With EntryPrice 10, an ask of 9.6 and
                                    // LotRatio 100 it is 40.
                                    item2.LinePnL = ((item2.EntryPrice - AskPriceSpread) * item1.LotRatio);
                                }
                                else
                                {
                                    item2.LinePnL = 0;
                                }
                                PnL += item2.LinePnL;
                            }
                        }
                        //Acciones finales Grupo
                        item1.GroupPnL = NumAuxMethods.TrimZeroFromEnd(System.Math.Round(PnL, 2, MidpointRounding.AwayFromZero));
                        // GroupPnL above is rounded to two places with midpoints away from zero
                        // (12.345 becomes 12.35) before zero trimming. This count only looks at
                        // InPosition, so lines disabled while still open are counted.
                        int CountLineInPosition = 0;
                        foreach (var item2 in item1.LineSettingsBFList)
                        {
                            if (item2.InPosition)
                            {
                                CountLineInPosition++;
                            }
                        }

                        // Completes a close-all once no line is in position: the manage entry's
                        // request is cleared, the group is disabled and its PnL zeroed. The
                        // group's own CloseAll flag stays set, and while it does, none of its
                        // lines can open.
                        foreach (var item2 in ManageGroupBFList)
                        {
                            if (item1.CloseAll & item2.GroupId == item1.GroupId & CountLineInPosition == 0)
                            {
                                item2.CloseAll = false;
                                item1.Enable = false;
                                item1.GroupPnL = 0;
                            }

                        }
                    }

                    //Actualizar Manage
                    foreach (var item2 in ManageGroupBFList)
                    {
                        // Runs for every group, whether or not it passed the gate, and copies the
                        // last computed GroupPnL to its manage entries.
                        if (item2.GroupId == item1.GroupId)
                        {
                            item2.PnL = NumAuxMethods.TrimZeroFromEnd(item1.GroupPnL);
                        }
                    }


                }
                // The returned text holds every message from all groups in this call, and is empty
                // if nothing happened.
                return LogBF;
            }
            return StringTable.GetString49();
        }

        /// <summary>
        /// Both legs opened. The line goes into position and, when the response carries both fill
        /// averages, all its levels shift by the gap between the real filled spread and the planned
        /// entry. The order ids and statuses from the response are stored; Direction is used only
        /// in the log message.
        /// </summary>
        private static string HandleOrderSuccess(decimal AskPriceSpread, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item2.InPosition = true;
            item2.Busy = false;

            //Adecuar precios 
            // A shift left from an earlier trade was already taken back at its close, so it is
            // dropped here; without both average prices the line opens unshifted.
            item2.DeltaEntryPrice = decimal.Zero;
            // A zero average on either leg skips the shift. The line then trades at its planned
            // levels with DeltaEntryPrice at zero.
            if (ResponseList[R1].AvgPrice != decimal.Zero & ResponseList[R2].AvgPrice != decimal.Zero)
            {
                item2.OpenAvgPrice1 = ResponseList[R1].AvgPrice;
                item2.OpenAvgPrice2 = ResponseList[R2].AvgPrice;
                // The real spread uses the group ratios: Avg1 * Ratio1 - Avg2 * Ratio2. Example:
                // averages 100 and 45 with ratios 1 and 2 give 10; with EntryPrice 9.8 the delta
                // is 0.2. EntryPrice then moves to 10, and the take-profit, next index, stop and
                // every path's stop and index rise by 0.2. Path ActivationPrice values are not
                // shifted.
                item2.RealOpenPrice = item2.OpenAvgPrice1 * item1.Ratio1 - item2.OpenAvgPrice2 * item1.Ratio2;
                item2.DeltaEntryPrice = item2.RealOpenPrice - item2.EntryPrice;
                if (item2.DeltaEntryPrice != decimal.Zero)
                {
                    item2.EntryPrice += item2.DeltaEntryPrice;
                    item2.LineTakeProfit += item2.DeltaEntryPrice;
                    item2.NextPriceIndex += item2.DeltaEntryPrice;
                    item2.ActualStopLoss += item2.DeltaEntryPrice;
                    foreach (var Path in item2.LinePathBFList)
                    {
                        Path.StopLoss += item2.DeltaEntryPrice;
                        Path.PriceIndex += item2.DeltaEntryPrice;
                    }
                }
            }

            // The indices from CheckResponseTwo, not list positions, pick each leg's entry, so ids
            // and statuses land on the right leg even when the response lists the legs in the
            // other order.
            item2.OpenAutoOrderId1 = ResponseList[R1].OrderId;
            item2.OpenAutoOrderId2 = ResponseList[R2].OrderId;
            item2.OpenOrderStatus1 = ResponseList[R1].Status;
            item2.OpenOrderStatus2 = ResponseList[R2].Status;

            LogBF = StringTable.GetString99() + Direction + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString102() + AskPriceSpread.ToString() + StringTable.GetString103() + item2.DeltaEntryPrice.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
            return LogBF;
        }
        /// <summary>
        /// Leg 1 failed while leg 2 filled. The group and line are disabled and InPosition is false
        /// although leg 2 filled. Leg 1's status becomes the StringTable.GetString8 marker, which
        /// the entry, take-profit, stop and close-all guards all test, so the line stays blocked
        /// while the marker remains. Leg 1's error code and message are kept for the log.
        /// </summary>
        private static string HandleOrderFailureAndSuccess(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.Busy = false;
            item2.InPosition = false;
            item2.OpenAvgPrice2 = ResponseList[R2].AvgPrice;
            item2.OpenAutoOrderId2 = ResponseList[R2].OrderId;
            item2.OpenOrderStatus2 = ResponseList[R2].Status;
            item2.OpenOrderStatus1 = StringTable.GetString8();

            item2.OpenCode1 = ResponseList[R1].Code;
            item2.OpenCodeMsg1 = ResponseList[R1].Msg;

            LogBF = StringTable.GetString104() + Direction + StringTable.GetString105() + item1.Symbol1 + StringTable.GetString106() + item2.Group.ToString() + StringTable.GetString107() + item2.LineId.ToString() + StringTable.GetString108() + item2.OpenCode1.ToString() + StringTable.GetString109() + item2.OpenCodeMsg1 + StringTable.GetString17() + LogBF + StringTable.GetString17();
            // Recording the fail blocks every group at the gate, in this call and later ones.
            // Nothing in this file clears the flag.
            SomeFails.Detected = true;
            return LogBF;
        }
        /// <summary>
        /// Mirror of the previous handler for a leg-2 failure: leg 1's fill is stored, and leg 2
        /// gets the failure marker and error details.
        /// </summary>
        private static string HandleOrderSuccessAndFailure(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.Busy = false;
            item2.InPosition = false;
            item2.OpenAvgPrice1 = ResponseList[R1].AvgPrice;
            item2.OpenAutoOrderId1 = ResponseList[R1].OrderId;
            item2.OpenOrderStatus1 = ResponseList[R1].Status;
            item2.OpenOrderStatus2 = StringTable.GetString8();

            item2.OpenCode2 = ResponseList[R2].Code;
            item2.OpenCodeMsg2 = ResponseList[R2].Msg;

            LogBF = StringTable.GetString104() + Direction + StringTable.GetString110() + item1.Symbol2 + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString108() + item2.OpenCode2.ToString() + StringTable.GetString111() + item2.OpenCodeMsg2 + StringTable.GetString17() + LogBF + StringTable.GetString17();

            SomeFails.Detected = true;
            return LogBF;
        }
        /// <summary>
        /// Neither leg opened: both open statuses get the failure marker and the line stays flat.
        /// Error details are read only when a two-element response was mapped. After an exception
        /// or a wrong count they keep their earlier values, which the log then repeats.
        /// </summary>
        private static string HandleDoubleFailure(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.Busy = false;
            item2.InPosition = false;
            item2.OpenOrderStatus1 = StringTable.GetString8();
            item2.OpenOrderStatus2 = StringTable.GetString8();
            // When CheckResponseTwo finds no symbol match in an entry with Code 0, both indices
            // are 0, so both legs' code and message are read from the first entry.
            if (R2 >= 0 & R1 >= 0)
            {
                item2.OpenCode1 = ResponseList[R1].Code;
                item2.OpenCodeMsg1 = ResponseList[R1].Msg;
                item2.OpenCode2 = ResponseList[R2].Code;
                item2.OpenCodeMsg2 = ResponseList[R2].Msg;
            }

            LogBF = StringTable.GetString104() + Direction + StringTable.GetString112() + item1.Symbol1 + StringTable.GetString110() + item1.Symbol2 + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString113() + item2.OpenCode1.ToString() + StringTable.GetString114() + item2.OpenCodeMsg1 + StringTable.GetString115() + item2.OpenCode2.ToString() + StringTable.GetString116() + item2.OpenCodeMsg2 + StringTable.GetString17() + LogBF + StringTable.GetString17();
            SomeFails.Detected = true;
            return LogBF;
        }
        /// <summary>
        /// Neither close leg went through. The line stays in position and both close statuses get
        /// the failure marker, so no close block retries it. Group and line are disabled, a fail is
        /// recorded, and the levels and DeltaEntryPrice are left unchanged.
        /// </summary>
        private static string HandleBothCloseFailed(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {

            item1.Enable = false;
            item2.Enable = false;
            item2.Busy = false;
            // InPosition stays true so the line is still counted as open, which also keeps a
            // pending close-all for this group from completing.
            item2.InPosition = true;
            item2.CloseOrderStatus1 = StringTable.GetString8();
            item2.CloseOrderStatus2 = StringTable.GetString8();
            if (R2 >= 0 & R1 >= 0)
            {
                item2.CloseCode1 = ResponseList[R1].Code;
                item2.CloseCodeMsg1 = ResponseList[R1].Msg;
                item2.CloseCode2 = ResponseList[R2].Code;
                item2.CloseCodeMsg2 = ResponseList[R2].Msg;
            }
            LogBF = StringTable.GetString117() + Direction + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString112() + item1.Symbol1 + StringTable.GetString118() + item2.CloseCode1.ToString() + StringTable.GetString114() + item2.CloseCodeMsg1 + StringTable.GetString119() + item1.Symbol2 + StringTable.GetString120() + item2.CloseCode2.ToString() + StringTable.GetString116() + item2.CloseCodeMsg2 + StringTable.GetString17() + LogBF + StringTable.GetString17();
            SomeFails.Detected = true;
            return LogBF;
        }
        /// <summary>
        /// Close-all where leg 1 failed and leg 2 closed. The line is marked flat and leg 2's fill
        /// is stored. Leg 1 gets the failure marker and error details, a fail is recorded, and the
        /// levels are reset to group values as after a normal close.
        /// </summary>
        private static string HandleCloseFailureAndSuccess(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.InPosition = false;
            item2.Busy = false;
            item2.CloseAutoOrderId2 = ResponseList[R2].OrderId;
            item2.CloseAvgPrice2 = ResponseList[R2].AvgPrice;
            item2.CloseOrderStatus2 = ResponseList[R2].Status;
            item2.CloseOrderStatus1 = StringTable.GetString8();
            item2.CloseCode1 = ResponseList[R1].Code;
            item2.CloseCodeMsg1 = ResponseList[R1].Msg;
            LogBF = StringTable.GetString121() + Direction + StringTable.GetString112() + item1.Symbol1 + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString108() + item2.CloseCode1.ToString() + StringTable.GetString109() + item2.CloseCodeMsg1 + StringTable.GetString17() + LogBF + StringTable.GetString17();
            SomeFails.Detected = true;
            // Undoing the entry shift puts EntryPrice and every path's stop and index back on the
            // planned levels; the take-profit, next index and stop are instead reset from group
            // values below. Example: a shift of 0.2 at entry moves EntryPrice from 10 back to 9.8.
            if (item2.DeltaEntryPrice != decimal.Zero)
            {
                item2.EntryPrice += -item2.DeltaEntryPrice;
                foreach (var Path in item2.LinePathBFList)
                {
                    Path.StopLoss += -item2.DeltaEntryPrice;
                    Path.PriceIndex += -item2.DeltaEntryPrice;
                }
            }
            // Order matters: EntryPrice must be unshifted first, because NextPriceIndex is derived
            // from it below.
            item2.ActualLinePathId = 0;
            item2.LineTakeProfit = item1.TakeProfit;
            // Only the two known direction strings set NextPriceIndex; with any other value it
            // keeps its trailed level.
            if (Direction == StringTable.GetString64())
            {
                item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
            }
            if (Direction == StringTable.GetString69())
            {
                item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
            }
            item2.ActualStopLoss = item1.StopLoss;
            item2.LinePnL = 0;
            return LogBF;
        }
        /// <summary>
        /// Mirror of the previous handler, with leg 1 closed and leg 2 failed.
        /// </summary>
        private static string HandleCloseSuccessAndFailure(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.InPosition = false;
            item2.Busy = false;
            item2.CloseAutoOrderId1 = ResponseList[R1].OrderId;
            item2.CloseAvgPrice1 = ResponseList[R1].AvgPrice;
            item2.CloseOrderStatus1 = ResponseList[R1].Status;
            item2.CloseOrderStatus2 = StringTable.GetString8();
            item2.CloseCode2 = ResponseList[R2].Code;
            item2.CloseCodeMsg2 = ResponseList[R2].Msg;
            LogBF = StringTable.GetString121() + Direction + StringTable.GetString122() + item1.Symbol2 + StringTable.GetString106() + item2.Group.ToString() + StringTable.GetString107() + item2.LineId.ToString() + StringTable.GetString108() + item2.CloseCode2.ToString() + StringTable.GetString109() + item2.CloseCodeMsg2 + StringTable.GetString17() + LogBF + StringTable.GetString17();
            SomeFails.Detected = true;
            if (item2.DeltaEntryPrice != decimal.Zero)
            {
                item2.EntryPrice += -item2.DeltaEntryPrice;
                foreach (var Path in item2.LinePathBFList)
                {
                    Path.StopLoss += -item2.DeltaEntryPrice;
                    Path.PriceIndex += -item2.DeltaEntryPrice;
                }
            }
            item2.ActualLinePathId = 0;
            item2.LineTakeProfit = item1.TakeProfit;
            if (Direction == StringTable.GetString64())
            {
                item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
            }
            if (Direction == StringTable.GetString69())
            {
                item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
            }
            item2.ActualStopLoss = item1.StopLoss;
            item2.LinePnL = 0;

            return LogBF;
        }
        /// <summary>
        /// Both legs closed by a close-all request. The line is flattened and disabled whatever its
        /// trailing state, the real close spread and its gap to the line's take-profit are
        /// recorded, and the levels are reset.
        /// </summary>
        private static string HandleCloseAllSuccess(decimal BidPriceSpread, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item2.InPosition = false;
            item2.Busy = false;
            item2.Enable = false;
            // Computed before LineTakeProfit is reset below, so the delta is measured against the
            // take-profit the line had while open, including any entry shift. Example: averages
            // 101 and 45 with ratios 1 and 2 give 11; against a take-profit of 11.5 the delta is
            // -0.5.
            item2.RealClosePrice = ResponseList[R1].AvgPrice * item1.Ratio1 - ResponseList[R2].AvgPrice * item1.Ratio2;
            item2.DeltaClosePrice = item2.RealClosePrice - item2.LineTakeProfit;
            if (item2.DeltaEntryPrice != decimal.Zero)
            {
                item2.EntryPrice += -item2.DeltaEntryPrice;
                foreach (var Path in item2.LinePathBFList)
                {
                    Path.StopLoss += -item2.DeltaEntryPrice;
                    Path.PriceIndex += -item2.DeltaEntryPrice;
                }
            }
            item2.ActualLinePathId = 0;
            item2.LineTakeProfit = item1.TakeProfit;
            item2.ActualStopLoss = item1.StopLoss;
            if (Direction == StringTable.GetString64())
            {
                item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
            }
            if (Direction == StringTable.GetString69())
            {
                item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
            }
            item2.LinePnL = 0;
            LogBF = StringTable.GetString121() + Direction + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString123() + item2.LineId.ToString() + StringTable.GetString102() + BidPriceSpread.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
            return LogBF;
        }
        /// <summary>
        /// Both take-profit close legs failed. The handling matches HandleBothCloseFailed with its
        /// own log text: the line stays in position behind the failure markers, and the group
        /// stops.
        /// </summary>
        private static string HandleBothCloseFailedByTakeProfit(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.Busy = false;
            item2.InPosition = true;
            item2.CloseOrderStatus1 = StringTable.GetString8();
            item2.CloseOrderStatus2 = StringTable.GetString8();
            if (R2 >= 0 & R1 >= 0)
            {
                item2.CloseCode1 = ResponseList[R1].Code;
                item2.CloseCodeMsg1 = ResponseList[R1].Msg;
                item2.CloseCode2 = ResponseList[R2].Code;
                item2.CloseCodeMsg2 = ResponseList[R2].Msg;
            }
            LogBF = StringTable.GetString124() + Direction + StringTable.GetString112() + item1.Symbol1 + StringTable.GetString110() + item1.Symbol2 + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString113() + item2.CloseCode1.ToString() + StringTable.GetString114() + item2.CloseCodeMsg1 + StringTable.GetString115() + item2.CloseCode2.ToString() + StringTable.GetString116() + item2.CloseCodeMsg2 + StringTable.GetString17() + LogBF + StringTable.GetString17();

            SomeFails.Detected = true;
            return LogBF;
        }
        /// <summary>
        /// Take-profit close with leg 1 closed and leg 2 failed; the state changes match
        /// HandleCloseSuccessAndFailure.
        /// </summary>
        private static string HandleCloseSuccessAndFailureByTakeProfit(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.InPosition = false;
            item2.Busy = false;
            item2.CloseAutoOrderId1 = ResponseList[R1].OrderId;
            item2.CloseAvgPrice1 = ResponseList[R1].AvgPrice;
            item2.CloseOrderStatus1 = ResponseList[R1].Status;
            item2.CloseOrderStatus2 = StringTable.GetString8();
            item2.CloseCode2 = ResponseList[R2].Code;
            item2.CloseCodeMsg2 = ResponseList[R2].Msg;
            LogBF = StringTable.GetString125() + Direction + StringTable.GetString110() + item1.Symbol2 + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString108() + item2.CloseCode2.ToString() + StringTable.GetString109() + item2.CloseCodeMsg2 + StringTable.GetString17() + LogBF + StringTable.GetString17();
            SomeFails.Detected = true;
            if (item2.DeltaEntryPrice != decimal.Zero)
            {
                item2.EntryPrice += -item2.DeltaEntryPrice;
                foreach (var Path in item2.LinePathBFList)
                {
                    Path.StopLoss += -item2.DeltaEntryPrice;
                    Path.PriceIndex += -item2.DeltaEntryPrice;
                }
            }
            item2.ActualLinePathId = 0;
            item2.LineTakeProfit = item1.TakeProfit;
            if (Direction == StringTable.GetString64())
            {
                item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
            }
            if (Direction == StringTable.GetString69())
            {
                item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
            }
            item2.ActualStopLoss = item1.StopLoss;
            item2.LinePnL = 0;
            return LogBF;
        }
        /// <summary>
        /// Take-profit close with leg 1 failed and leg 2 closed; the state changes match
        /// HandleCloseFailureAndSuccess. Its log text leaves out the direction.
        /// </summary>
        private static string HandleCloseFailureAndSuccessByTakeProfit(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.InPosition = false;
            item2.Busy = false;
            item2.CloseAutoOrderId2 = ResponseList[R2].OrderId;
            item2.CloseAvgPrice2 = ResponseList[R2].AvgPrice;
            item2.CloseOrderStatus2 = ResponseList[R2].Status;
            item2.CloseOrderStatus1 = StringTable.GetString8();
            item2.CloseCode1 = ResponseList[R1].Code;
            item2.CloseCodeMsg1 = ResponseList[R1].Msg;
            LogBF = StringTable.GetString126() + item1.Symbol1 + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString108() + item2.CloseCode1.ToString() + StringTable.GetString109() + item2.CloseCodeMsg1 + StringTable.GetString17() + LogBF + StringTable.GetString17();
            SomeFails.Detected = true;
            if (item2.DeltaEntryPrice != decimal.Zero)
            {
                item2.EntryPrice += -item2.DeltaEntryPrice;
                foreach (var Path in item2.LinePathBFList)
                {
                    Path.StopLoss += -item2.DeltaEntryPrice;
                    Path.PriceIndex += -item2.DeltaEntryPrice;
                }
            }
            item2.ActualLinePathId = 0;
            item2.LineTakeProfit = item1.TakeProfit;
            if (Direction == StringTable.GetString64())
            {
                item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
            }
            if (Direction == StringTable.GetString69())
            {
                item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
            }
            item2.ActualStopLoss = item1.StopLoss;
            item2.LinePnL = 0;

            return LogBF;
        }
        /// <summary>
        /// Both take-profit legs closed. The line becomes flat, the close prices are recorded and
        /// the levels reset; it may open again only when the group has ReEnTrailStop set.
        /// </summary>
        private static string HandleClosedByTakeProfit(decimal BidPriceSpread, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item2.InPosition = false;
            item2.Busy = false;
            // ReEnTrailStop alone decides whether the line trades again after a take-profit; the
            // path step reached plays no part here.
            if (item1.ReEnTrailStop)
            {
                item2.Enable = true;
            }
            else
            {
                item2.Enable = false;
            }
            // As in the close-all handler, RealClosePrice comes from each leg's fill, and
            // DeltaClosePrice is taken against the take-profit still in force, before the reset
            // below.
            item2.RealClosePrice = ResponseList[R1].AvgPrice * item1.Ratio1 - ResponseList[R2].AvgPrice * item1.Ratio2;
            item2.DeltaClosePrice = item2.RealClosePrice - item2.LineTakeProfit;
            if (item2.DeltaEntryPrice != decimal.Zero)
            {
                item2.EntryPrice += -item2.DeltaEntryPrice;
                foreach (var Path in item2.LinePathBFList)
                {
                    Path.StopLoss += -item2.DeltaEntryPrice;
                    Path.PriceIndex += -item2.DeltaEntryPrice;
                }
            }
            item2.ActualLinePathId = 0;
            item2.LineTakeProfit = item1.TakeProfit;
            item2.ActualStopLoss = item1.StopLoss;
            if (Direction == StringTable.GetString64())
            {
                item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
            }
            if (Direction == StringTable.GetString69())
            {
                item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
            }
            item2.LinePnL = 0;
            LogBF = StringTable.GetString125() + Direction + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString123() + item2.LineId.ToString() + StringTable.GetString102() + BidPriceSpread.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
            return LogBF;
        }
        /// <summary>
        /// Both stop-loss legs closed. With ReEnTrailStop, the line opens again only if trailing
        /// reached path step 2 or higher; steps 0 and 1, or any other value, disable it. Without
        /// ReEnTrailStop the line is always disabled, and only the log text differs by step.
        /// </summary>
        private static string HandleClosedByStopLoss(decimal PriceSpread, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item2.InPosition = false;
            item2.Busy = false;
            if (item1.ReEnTrailStop)
            {
                // ActualLinePathId must be read here, before the reset further down sets it to 0.
                // Example: with ReEnTrailStop set, a line stopped out after trailing to step 3
                // stays enabled, while one stopped at step 1 is disabled.
                if (item2.ActualLinePathId >= 2)
                {
                    item2.Enable = true;
                    LogBF = StringTable.GetString127() + Direction + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString123() + item2.LineId.ToString() + StringTable.GetString102() + PriceSpread.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                }
                else if (item2.ActualLinePathId == 1)
                {
                    item2.Enable = false;
                    LogBF = StringTable.GetString128() + Direction + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString123() + item2.LineId.ToString() + StringTable.GetString102() + PriceSpread.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                }
                else if (item2.ActualLinePathId == 0)
                {
                    item2.Enable = false;
                    LogBF = StringTable.GetString129() + Direction + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString123() + item2.LineId.ToString() + StringTable.GetString102() + PriceSpread.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                }
                else
                {
                    item2.Enable = false;
                }
            }
            else
            {
                if (item2.ActualLinePathId >= 2)
                {
                    item2.Enable = false;
                    LogBF = StringTable.GetString127() + Direction + StringTable.GetString130() + item2.Group.ToString() + StringTable.GetString123() + item2.LineId.ToString() + StringTable.GetString102() + PriceSpread.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                }
                else if (item2.ActualLinePathId == 1)
                {
                    item2.Enable = false;
                    LogBF = StringTable.GetString128() + Direction + StringTable.GetString130() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString102() + PriceSpread.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                }
                else if (item2.ActualLinePathId == 0)
                {
                    item2.Enable = false;
                    LogBF = StringTable.GetString129() + Direction + StringTable.GetString130() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString102() + PriceSpread.ToString() + StringTable.GetString17() + LogBF + StringTable.GetString17();
                }
                else
                {
                    item2.Enable = false;
                }
            }

            // Same close-price bookkeeping as the take-profit handler, measured against
            // LineTakeProfit before its reset.
            item2.RealClosePrice = ResponseList[R1].AvgPrice * item1.Ratio1 - ResponseList[R2].AvgPrice * item1.Ratio2;
            item2.DeltaClosePrice = item2.RealClosePrice - item2.LineTakeProfit;
            if (item2.DeltaEntryPrice != decimal.Zero)
            {
                item2.EntryPrice += -item2.DeltaEntryPrice;
                foreach (var Path in item2.LinePathBFList)
                {
                    Path.StopLoss += -item2.DeltaEntryPrice;
                    Path.PriceIndex += -item2.DeltaEntryPrice;
                }
            }
            item2.ActualLinePathId = 0;
            item2.LineTakeProfit = item1.TakeProfit;
            item2.ActualStopLoss = item1.StopLoss;
            if (Direction == StringTable.GetString64())
            {
                item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
            }
            if (Direction == StringTable.GetString69())
            {
                item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
            }
            item2.LinePnL = 0;
            return LogBF;
        }
        /// <summary>
        /// Stop-loss close with leg 1 failed and leg 2 closed; the state changes match
        /// HandleCloseFailureAndSuccess, with its own log text.
        /// </summary>
        private static string HandleStopLossFailureAndSuccess(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.InPosition = false;
            item2.Busy = false;
            item2.CloseAutoOrderId2 = ResponseList[R2].OrderId;
            item2.CloseAvgPrice2 = ResponseList[R2].AvgPrice;
            item2.CloseOrderStatus2 = ResponseList[R2].Status;
            item2.CloseOrderStatus1 = StringTable.GetString8();
            item2.CloseCode1 = ResponseList[R1].Code;
            item2.CloseCodeMsg1 = ResponseList[R1].Msg;
            LogBF = StringTable.GetString131() + Direction + StringTable.GetString112() + item1.Symbol1 + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString108() + item2.CloseCode1.ToString() + StringTable.GetString111() + item2.CloseCodeMsg1 + StringTable.GetString17() + LogBF + StringTable.GetString17();
            SomeFails.Detected = true;
            if (item2.DeltaEntryPrice != decimal.Zero)
            {
                item2.EntryPrice += -item2.DeltaEntryPrice;
                foreach (var Path in item2.LinePathBFList)
                {
                    Path.StopLoss += -item2.DeltaEntryPrice;
                    Path.PriceIndex += -item2.DeltaEntryPrice;
                }
            }
            item2.ActualLinePathId = 0;
            item2.LineTakeProfit = item1.TakeProfit;
            if (Direction == StringTable.GetString64())
            {
                item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
            }
            if (Direction == StringTable.GetString69())
            {
                item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
            }
            item2.ActualStopLoss = item1.StopLoss;
            item2.LinePnL = 0;

            return LogBF;
        }
        /// <summary>
        /// Stop-loss close with leg 1 closed and leg 2 failed; the state changes match
        /// HandleCloseSuccessAndFailure.
        /// </summary>
        private static string HandleStopLossSuccessAndFailure(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.InPosition = false;
            item2.Busy = false;
            item2.CloseAutoOrderId1 = ResponseList[R1].OrderId;
            item2.CloseAvgPrice1 = ResponseList[R1].AvgPrice;
            item2.CloseOrderStatus1 = ResponseList[R1].Status;
            item2.CloseOrderStatus2 = StringTable.GetString8();
            item2.CloseCode2 = ResponseList[R2].Code;
            item2.CloseCodeMsg2 = ResponseList[R2].Msg;
            LogBF = StringTable.GetString131() + Direction + StringTable.GetString119() + item1.Symbol2 + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString108() + item2.CloseCode2.ToString() + StringTable.GetString111() + item2.CloseCodeMsg2 + StringTable.GetString17() + LogBF + StringTable.GetString17();
            SomeFails.Detected = true;
            if (item2.DeltaEntryPrice != decimal.Zero)
            {
                item2.EntryPrice += -item2.DeltaEntryPrice;
                foreach (var Path in item2.LinePathBFList)
                {
                    Path.StopLoss += -item2.DeltaEntryPrice;
                    Path.PriceIndex += -item2.DeltaEntryPrice;
                }
            }
            item2.ActualLinePathId = 0;
            item2.LineTakeProfit = item1.TakeProfit;
            if (Direction == StringTable.GetString64())
            {
                item2.NextPriceIndex = item2.EntryPrice + item1.NoLossPrice;
            }
            if (Direction == StringTable.GetString69())
            {
                item2.NextPriceIndex = item2.EntryPrice - item1.NoLossPrice;
            }
            item2.ActualStopLoss = item1.StopLoss;
            item2.LinePnL = 0;
            return LogBF;
        }
        /// <summary>
        /// Both stop-loss close legs failed. The line stays in position behind the two close
        /// failure markers, and the group is disabled.
        /// </summary>
        private static string HandleStopLossBothCloseFailed(TradingFails SomeFails, string LogBF, GroupSettingsBF item1, LineSettingsBF item2, int R1, int R2, List<BatchOrdersResponse> ResponseList, string Direction)
        {
            item1.Enable = false;
            item2.Enable = false;
            item2.Busy = false;
            item2.InPosition = true;
            item2.CloseOrderStatus1 = StringTable.GetString8();
            item2.CloseOrderStatus2 = StringTable.GetString8();
            if (R2 >= 0 & R1 >= 0)
            {
                item2.CloseCode1 = ResponseList[R1].Code;
                item2.CloseCodeMsg1 = ResponseList[R1].Msg;
                item2.CloseCode2 = ResponseList[R2].Code;
                item2.CloseCodeMsg2 = ResponseList[R2].Msg;
            }
            LogBF = StringTable.GetString132() + Direction + StringTable.GetString112() + item1.Symbol1 + StringTable.GetString110() + item1.Symbol2 + StringTable.GetString100() + item2.Group.ToString() + StringTable.GetString101() + item2.LineId.ToString() + StringTable.GetString113() + item2.CloseCode1.ToString() + StringTable.GetString114() + item2.CloseCodeMsg1 + StringTable.GetString115() + item2.CloseCode2.ToString() + StringTable.GetString116() + item2.CloseCodeMsg2 + StringTable.GetString17() + LogBF + StringTable.GetString17();

            SomeFails.Detected = true;
            return LogBF;
        }


        /// <summary>
        /// Maps the two entries of a batch response to the group's legs by symbol. R1 and R2 are
        /// the indices of leg 1 and leg 2, and Sccs1/Sccs2 tell whether each entry carried the
        /// expected symbol. The caller must pass exactly two entries, and ActiveGroup's symbols
        /// must be non-null. Both indices start at 0, so any case the branches do not assign ends
        /// with both flags false and both indices 0.
        /// </summary>
        public static void CheckResponseTwo(List<BatchOrdersResponse> ResponseList, GroupSettingsBF ActiveGroup, out bool Sccs1, out bool Sccs2, out int R1, out int R2)
        {
            Sccs1 = false;
            Sccs2 = false;
            R1 = 0;
            R2 = 0;
            // The first entry is matched case-insensitively. The second entry's symbol is compared
            // as returned against the upper-cased group symbol, so it matches only when it is
            // already upper case.
            if (!string.IsNullOrWhiteSpace(ResponseList[0].Symbol) && ResponseList[0].Symbol.ToUpper() == ActiveGroup.Symbol1.ToUpper())
            {
                R1 = 0;
                Sccs1 = true;
                // Leg 1 came first, so the second entry is leg 2 when its symbol matches. Example:
                // symbols [Symbol1, Symbol2] give R1 0 and R2 1, both successful.
                if (!string.IsNullOrWhiteSpace(ResponseList[1].Symbol) && ResponseList[1].Symbol == ActiveGroup.Symbol2.ToUpper())
                {
                    R2 = 1;
                    Sccs2 = true;
                }
                else
                {
                    // If the second entry is an error (non-zero Code or no symbol), leg 2 points
                    // at it and is marked failed. If it has some other symbol and Code 0, R2 stays
                    // 0 with Sccs2 false, so both indices point at the first entry.
                    if (ResponseList[1].Code != 0 || string.IsNullOrWhiteSpace(ResponseList[1].Symbol))
                    {
                        R2 = 1;
                        Sccs2 = false;
                    }
                }
            }
            else
            {
                // The legs came back in reverse order, so the first entry is leg 2. Example:
                // [Symbol2, Symbol1] give R2 0 and R1 1, both successful.
                if (!string.IsNullOrWhiteSpace(ResponseList[0].Symbol) && ResponseList[0].Symbol.ToUpper() == ActiveGroup.Symbol2.ToUpper())
                {
                    R2 = 0;
                    Sccs2 = true;
                    // The second entry must be leg 1 here; if it is an error instead, R1 points at
                    // it as a failure.
                    if (!string.IsNullOrWhiteSpace(ResponseList[1].Symbol) && ResponseList[1].Symbol == ActiveGroup.Symbol1.ToUpper())
                    {
                        R1 = 1;
                        Sccs1 = true;
                    }
                    else
                    {
                        if (ResponseList[1].Code != 0 || string.IsNullOrWhiteSpace(ResponseList[1].Symbol))
                        {
                            R1 = 1;
                            Sccs1 = false;
                        }
                    }
                }
                else
                {
                    // The first entry matches neither symbol. It counts as a failed leg only with
                    // a non-zero Code or no symbol; otherwise nothing changes, and the defaults
                    // (both indices 0, both failed) are returned.
                    if (ResponseList[0].Code != 0 || string.IsNullOrWhiteSpace(ResponseList[0].Symbol))
                    {
                        // The first entry failed and the second is leg 1. Example: [error,
                        // Symbol1] give R1 1 with Sccs1 true, and R2 0 with Sccs2 false.
                        if (!string.IsNullOrWhiteSpace(ResponseList[1].Symbol) && ResponseList[1].Symbol == ActiveGroup.Symbol1.ToUpper())
                        {
                            R1 = 1;
                            Sccs1 = true;
                            R2 = 0;
                            Sccs2 = false;
                        }
                        else
                        {
                            // The second entry is leg 2, so the failed first entry is assigned to
                            // leg 1.
                            if (!string.IsNullOrWhiteSpace(ResponseList[1].Symbol) && ResponseList[1].Symbol == ActiveGroup.Symbol2.ToUpper())
                            {
                                R1 = 0;
                                Sccs1 = false;
                                R2 = 1;
                                Sccs2 = true;
                            }
                            else
                            {
                                // Both entries are errors: leg 1 takes index 0 and leg 2 index 1,
                                // both failed, which sends the caller to a double-failure handler
                                // that reads each error.
                                if (ResponseList[1].Code != 0 || string.IsNullOrWhiteSpace(ResponseList[1].Symbol))
                                {
                                    R1 = 0;
                                    Sccs1 = false;
                                    R2 = 1;
                                    Sccs2 = false;
                                }
                            }
                        }
                    }

                }
            }
        }

    }
}
