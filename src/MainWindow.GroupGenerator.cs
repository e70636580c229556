/*
 * Turns the pair-group form on this window into a new group of grid lines. The click handler
 * parses and range-checks every field and collects error texts. It refuses a group id already used
 * by an active or test group, and any symbol absent from FuturesSettingsList. When all fields pass
 * and the stored keys match, it reads ticker prices, derives a fee from them, and checks order
 * sizes, slippage, step and the price order for the chosen direction. On success it fills the
 * NewGroup field with evenly spaced lines, each carrying a ladder of stop paths, and appends the
 * group to TestGroupSettingsBFList and its lines to GenLineSettingBFList.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Localization;
using Newtonsoft.Json;
using RestSharp;
using TradeTable.Binance;
using TradeTable.Models;
using TradeTable.Services;

namespace TradeTable
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each check sets its own flag and appends its own error text, so one click reports every
        /// bad field at once rather than stopping at the first. All feedback goes into
        /// ResultGen.ResultMessage, newest text first.
        /// </summary>
        private async void btSaveGroup_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first so every message prepended below builds on text from this click only.
            ResultGen.ResultMessage = string.Empty;
            // Prices and fee stay 0 unless the ticker fetch below finds both symbols; the notional
            // and fee checks depend on that.
            decimal price1 = 0;
            decimal price2 = 0;
            decimal fee = 0;
            // Master flag: set once all field flags hold, then cleared by any later price, size,
            // spacing or direction check that fails. Only a true value at the end builds the
            // group.
            bool blAllGood = false;

            bool blGroupIdGood = false;
            bool blSymbol1Good = false;
            bool blSymbol2Good = false;
            bool blRatio1Good = false;
            bool blRatio2Good = false;
            bool blLotRatioGood = false;
            bool blDirectionGood = false;
            bool blTakeProfitGood = false;
            bool blStartPriceGood = false;
            bool blEndPriceGood = false;
            bool blStopLossGood = false;
            bool blLineCountGood = false;
            bool blLeverageGood = false;
            bool blStepPriceGood = false;
            bool blNoLossPriceGood = false;
            bool blSlippageGood = false;

            // Parsed values are kept apart from their flags, so a failed parse leaves the default
            // in place; they are only used once blAllGood is true.
            int intGroupId = 0;

            string strSymbol1 = string.Empty;
            string strSymbol2 = string.Empty;
            decimal decRatio1 = 0;
            decimal decRatio2 = 0;
            decimal decLotRatio = 0;
            string strDirection = string.Empty;
            decimal decTakeProfit = 0;
            decimal decStartPrice = 0;
            decimal decEndPrice = 0;
            decimal decStopLoss = 0;
            int intLineCount = 0;
            int intLeverage = 0;
            decimal decStepPrice = 0;
            decimal decNoLossPrice = 0;
            decimal decSlippage = 0;

            // Accumulates the text of every failing field check, in the order the checks run.
            string strError = string.Empty;
            // The group id is read from LineSymbol1Box and must be a whole number from 1 to 10. No
            // sign is allowed by these styles, so "-3" fails to parse rather than failing the
            // range test.
            if (int.TryParse(LineSymbol1Box.Text, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite,
                System.Globalization.CultureInfo.InvariantCulture, out int intGroupIdOut) && intGroupIdOut > 0 && intGroupIdOut <= 10)
            {
                // Used as a flag: it holds GetString270 once the id is found in either list, and
                // is compared with that same string below.
                string strGroupIdTaken = string.Empty;

                // Duplicate ids are searched first among active groups, then among groups in test;
                // the first match stops the search.
                if (ActiveGroupSettingsBFList != null && ActiveGroupSettingsBFList.Count > 0)
                {
                    foreach (GroupSettingsBF groupSettings in ActiveGroupSettingsBFList)
                    {
                        if (groupSettings.GroupId == intGroupIdOut)
                        {
                            strGroupIdTaken = StringTable.GetString270();
                            strError += StringTable.GetString271();
                            break;
                        }
                    }
                }

                // Skipped when the active list already matched, so the taken-id error is appended
                // only once per click.
                if (strGroupIdTaken != StringTable.GetString270() && TestGroupSettingsBFList != null && TestGroupSettingsBFList.Count > 0)
                {
                    foreach (GroupSettingsBF groupSettings in TestGroupSettingsBFList)
                    {
                        if (groupSettings.GroupId == intGroupIdOut)
                        {
                            strError += StringTable.GetString271();
                            strGroupIdTaken = StringTable.GetString270();
                            break;
                        }
                    }
                }

                // The id is accepted only when neither list holds it; null or empty lists let any
                // id from 1 to 10 pass.
                if (strGroupIdTaken != StringTable.GetString270())
                {
                    blGroupIdGood = true;
                    intGroupId = intGroupIdOut;
                }
            }
            else
            {
                // Reached for unparsable, zero, negative or above-10 input.
                strError += StringTable.GetString272();
            }

            // Both symbols are taken only when both boxes are filled; if either is blank, both
            // stay empty and both symbol checks below fail.
            if (!string.IsNullOrWhiteSpace(LineQty1Box.Text) && !string.IsNullOrWhiteSpace(LineSymbol2Box.Text))
            {
                // Trimmed and lowercased so the comparison with FuturesSettingsList ignores case
                // and stray spaces; this lowercase form is also what the group stores.
                strSymbol1 = LineQty1Box.Text.Trim().ToLower();
                strSymbol2 = LineSymbol2Box.Text.Trim().ToLower();
            }

            // Each known futures symbol is compared with both entries; with a null or empty list
            // neither symbol can pass.
            if (FuturesSettingsList != null && FuturesSettingsList.Count > 0)
            {
                foreach (var item in FuturesSettingsList)
                {
                    if (!string.IsNullOrWhiteSpace(strSymbol1) && strSymbol1 == item.Symbol.ToLower())
                    {
                        blSymbol1Good = true;
                    }

                    if (!string.IsNullOrWhiteSpace(strSymbol2) && strSymbol2 == item.Symbol.ToLower())
                    {
                        blSymbol2Good = true;
                    }
                }
            }

            // Each symbol not found adds its own error text.
            if (!blSymbol1Good)
            {
                strError += StringTable.GetString273();
            }

            if (!blSymbol2Good)
            {
                strError += StringTable.GetString274();
            }

            // Ratios and lot ratio must be strictly positive. The style allows a decimal point but
            // no sign, exponent or thousands separator, and the invariant culture makes only "." a
            // decimal point: "0.5" passes, while "0,5" and "1,000" fail.
            if (decimal.TryParse(LineQty2Box.Text, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowDecimalPoint,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decRatio1Out) && decRatio1Out > 0)
            {
                decRatio1 = decRatio1Out;
                blRatio1Good = true;
            }
            else
            {
                strError += StringTable.GetString275();
            }

            // Ratio2 is read from LineOpenPriceBox and, like Ratio1, must be above zero.
            if (decimal.TryParse(LineOpenPriceBox.Text, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowDecimalPoint,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decRatio2Out) && decRatio2Out > 0)
            {
                decRatio2 = decRatio2Out;
                blRatio2Good = true;
            }
            else
            {
                strError += StringTable.GetString276();
            }

            // The lot ratio scales both quantities, the notional sizes, and each line's expected
            // loss, profit and margin.
            if (decimal.TryParse(LineClosePriceBox.Text, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowDecimalPoint,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decLotRatioOut) && decLotRatioOut > 0)
            {
                decLotRatio = decLotRatioOut;
                blLotRatioGood = true;
            }
            else
            {
                strError += StringTable.GetString277();
            }

            // The direction must match one of the two table strings exactly; all later branching
            // compares against these same two strings.
            if (ComboBoxLineSide.Text == StringTable.GetString64() || ComboBoxLineSide.Text == StringTable.GetString69())
            {
                blDirectionGood = true;
                strDirection = ComboBoxLineSide.Text;
            }
            else
            {
                strError += StringTable.GetString278();
            }

            // Price levels use NumberStyles.Float, which also allows a leading sign and an
            // exponent, so negative levels and forms like "1e-3" parse. The spread these levels
            // are compared with can itself be below zero.
            if (decimal.TryParse(TakeProfitBox.Text, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decTakeProfitOut))
            {
                decTakeProfit = decTakeProfitOut;
                blTakeProfitGood = true;
            }
            else
            {
                strError += StringTable.GetString279();
            }

            // StopLossBox feeds the start price, which becomes the first line's entry level.
            if (decimal.TryParse(StopLossBox.Text, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decStartPriceOut))
            {
                decStartPrice = decStartPriceOut;
                blStartPriceGood = true;
            }
            else
            {
                strError += StringTable.GetString280();
            }

            // TextBoxLinePathC feeds the end price, the last line's entry when more than one line
            // is built.
            if (decimal.TryParse(TextBoxLinePathC.Text, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decEndPriceOut))
            {
                decEndPrice = decEndPriceOut;
                blEndPriceGood = true;
            }
            else
            {
                strError += StringTable.GetString281();
            }

            // TextBoxLinePathD feeds the group stop loss, which is copied unchanged to every line.
            if (decimal.TryParse(TextBoxLinePathD.Text, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decStopLossOut))
            {
                decStopLoss = decStopLossOut;
                blStopLossGood = true;
            }
            else
            {
                strError += StringTable.GetString282();
            }

            // These integers accept no sign, so negative input fails to parse. A line count of zero
            // still passes; a leverage of zero is rejected, since each line's margin divides by it.
            if (int.TryParse(StepBox.Text, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite,
                System.Globalization.CultureInfo.InvariantCulture, out int intLineCountOut))
            {
                intLineCount = intLineCountOut;
                blLineCountGood = true;
            }
            else
            {
                strError += StringTable.GetString283();
            }

            if (int.TryParse(MaxLossBox.Text, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite,
                System.Globalization.CultureInfo.InvariantCulture, out int intLeverageOut) && intLeverageOut > 0)
            {
                intLeverage = intLeverageOut;
                blLeverageGood = true;
            }
            else
            {
                strError += StringTable.GetString284();
            }

            // Step, no-loss and slippage accept no sign, so negative input is rejected here. Zero
            // is accepted for no-loss and slippage; a step of zero is rejected, since the line's
            // path count divides by it.
            if (decimal.TryParse(RetryBox.Text, System.Globalization.NumberStyles.AllowLeadingWhite |
                System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowDecimalPoint,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decStepPriceOut) && decStepPriceOut > 0)
            {
                decStepPrice = decStepPriceOut;
                blStepPriceGood = true;
            }
            else
            {
                strError += StringTable.GetString285();
            }

            if (decimal.TryParse(CooldownBox.Text, System.Globalization.NumberStyles.AllowLeadingWhite |
                System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowDecimalPoint,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decNoLossPriceOut))
            {
                decNoLossPrice = decNoLossPriceOut;
                blNoLossPriceGood = true;
            }
            else
            {
                strError += StringTable.GetString286();
            }

            // Slippage is only a floor at this point; once a fee is known it may be raised below.
            if (decimal.TryParse(FeeBox.Text, System.Globalization.NumberStyles.AllowLeadingWhite |
                System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowDecimalPoint,
                System.Globalization.CultureInfo.InvariantCulture, out decimal decSlippageOut))
            {
                decSlippage = decSlippageOut;
                blSlippageGood = true;
            }
            else
            {
                strError += StringTable.GetString287();
            }

            // Field errors are wrapped between GetString288 and GetString17 ahead of the current
            // message, which is still empty from the reset at the start.
            if (!string.IsNullOrWhiteSpace(strError))
            {
                ResultGen.ResultMessage = StringTable.GetString288() + strError + StringTable.GetString17() + ResultGen.ResultMessage;
            }

            // All sixteen field flags must be true for the price and consistency checks to run.
            if (blGroupIdGood & blSymbol1Good & blSymbol2Good & blRatio1Good & blRatio2Good & blLotRatioGood & blDirectionGood &
                blTakeProfitGood & blStartPriceGood & blEndPriceGood & blStopLossGood & blLineCountGood & blLeverageGood &
                blStepPriceGood & blNoLossPriceGood & blSlippageGood)
            {
                blAllGood = true;
            }

            // The price fetch runs only when all fields passed and both stored keys equal the same
            // table string. Otherwise price1, price2 and fee stay 0, so the notional check below
            // fails and no group is built.
            if (blAllGood && LastBinancePublicKey == StringTable.GetString38() && LastBinanceSecretKey == StringTable.GetString38())
            {
                try
                {
                    // Requests the full price ticker list through RestClientfapiV1 and awaits it.
                    // An unsuccessful response clears blAllGood.
                    RestResponse response = await BinanceCore.GetSymbolPriceTickerListBFforClientAsync(RestClientfapiV1);
                    if (response.IsSuccessful)
                    {
                        // The content is parsed as a list of SymbolPriceTickerBF. An empty list
                        // skips the loop and leaves both prices 0 with blAllGood still true, so
                        // the notional check below rejects the group.
                        List<SymbolPriceTickerBF> tickerList = JsonConvert.DeserializeObject<List<SymbolPriceTickerBF>>(response.Content);
                        if (tickerList.Count > 0)
                        {
                            foreach (var ticker in tickerList)
                            {
                                // Symbols are compared in upper case because the stored ones were
                                // lowercased. If several tickers match, the last one's price is
                                // kept.
                                if (ticker.Symbol.ToUpper() == strSymbol1.ToUpper())
                                {
                                    price1 = ticker.Price;
                                }

                                if (ticker.Symbol.ToUpper() == strSymbol2.ToUpper())
                                {
                                    price2 = ticker.Price;
                                }
                            }

                            // The fee is 0.08% of the two prices added, with no ratio applied:
                            // prices 100 and 50 give (100 + 50) * 0.0008 = 0.12, the figure used
                            // in the examples below.
                            if (price1 > 0 && price2 > 0)
                            {
                                fee = (price1 + price2) * 0.0008M;
                            }
                            else
                            {
                                // A symbol missing from the ticker list replaces the whole message
                                // with the price error, dropping any earlier text.
                                blAllGood = false;
                                ResultGen.ResultMessage = StringTable.GetString289();
                            }
                        }
                    }
                    else
                    {
                        blAllGood = false;
                        ResultGen.ResultMessage = StringTable.GetString289();
                    }
                }
                catch (Exception ex)
                {
                    // The exception text is prepended, but blAllGood is left as it was. Any price
                    // not read before the failure stays 0, and the notional checks below decide
                    // with whatever was read.
                    ResultGen.ResultMessage = StringTable.GetString290() + ex.Message + StringTable.GetString17() + ResultGen.ResultMessage + StringTable.GetString17();
                }
            }

            // Size, spacing and direction checks follow. Each failing check prepends its own
            // message, so all failures are reported together.
            if (blAllGood)
            {
                // Notional of each leg for one line: price times its ratio times the lot ratio.
                // With price1 100, ratio1 1 and lot ratio 0.15, notional1 is 15.
                decimal notional1 = price1 * decRatio1 * decLotRatio;
                decimal notional2 = price2 * decRatio2 * decLotRatio;
                // The spread is the pair's combined value per unit of lot: 100 * 1 - 50 * 2 gives
                // 0. This is the figure checked against the take-profit and start levels below.
                decimal spread = price1 * decRatio1 - price2 * decRatio2;

                // A leg at or below 10 rejects the group. The message lists both notionals with
                // "," turned into ".", so the text reads the same under any culture.
                if (notional1 <= 10 || notional2 <= 10)
                {
                    ResultGen.ResultMessage = StringTable.GetString291() + strSymbol1 + StringTable.GetString292() + notional1.ToString().Replace(',', '.') +
                        StringTable.GetString293() + strSymbol2 + StringTable.GetString292() + notional2.ToString().Replace(',', '.') + StringTable.GetString294() + ResultGen.ResultMessage;
                    blAllGood = false;
                }

                // A leg between 10 and 20 is allowed with only a warning: notionals of 15 and 25
                // add this message but keep blAllGood true.
                if (notional1 < 20 || notional2 < 20)
                {
                    // This guard stops a second message for legs already rejected above.
                    if (notional1 > 10 && notional2 > 10)
                    {
                        ResultGen.ResultMessage = StringTable.GetString291() + strSymbol1 + StringTable.GetString292() + notional1.ToString().Replace(',', '.') +
                            StringTable.GetString293() + strSymbol2 + StringTable.GetString292() + notional2.ToString().Replace(',', '.') + StringTable.GetString293() + ResultGen.ResultMessage;
                    }
                }

                // When both legs are at or above 20, the check adds only an informational line
                // with the two sizes.
                if (notional1 >= 20 && notional2 >= 20)
                {
                    ResultGen.ResultMessage = StringTable.GetString17() + strSymbol1 + StringTable.GetString292() + notional1.ToString().Replace(',', '.') +
                        StringTable.GetString293() + strSymbol2 + StringTable.GetString292() + notional2.ToString().Replace(',', '.') + StringTable.GetString293() + ResultGen.ResultMessage;
                }

                // Too small a slippage is raised, not rejected. With fee 0.12, anything under
                // 0.132 becomes 0.18. The raised value is what the spread checks and the saved
                // group use.
                if (fee > 0 && decSlippage < fee * 1.1M)
                {
                    ResultGen.ResultMessage = StringTable.GetString295() + ResultGen.ResultMessage;
                    decSlippage = fee * 1.5M;
                }

                // No-loss distance must be above 1.5 fees, so the first trailing stop at entry
                // plus fee sits below its activation. With fee 0.12 it must exceed 0.18.
                if (fee > 0 && decNoLossPrice <= fee * 1.5M)
                {
                    ResultGen.ResultMessage = StringTable.GetString296() + ResultGen.ResultMessage;
                    blAllGood = false;
                }

                // A positive step up to one fee (0.12 in the example) is rejected.
                if (fee > 0 && decStepPrice > 0 && decStepPrice <= fee)
                {
                    ResultGen.ResultMessage = StringTable.GetString297() + ResultGen.ResultMessage;
                    blAllGood = false;
                }

                // For direction GetString64 the levels must fall in the order take profit > start
                // >= end > stop loss, for example 20 > 10 >= 6 > 5; a start equal to the end is
                // allowed.
                if (strDirection == StringTable.GetString64())
                {
                    if (!(decTakeProfit > decStartPrice) || !(decStartPrice >= decEndPrice) || !(decEndPrice > decStopLoss))
                    {
                        ResultGen.ResultMessage = StringTable.GetString298() + ResultGen.ResultMessage;
                        blAllGood = false;
                    }
                    else
                    {
                        // The current spread must lie below the take profit: with take profit 20,
                        // a spread of 20 or more rejects.
                        if (spread >= decTakeProfit)
                        {
                            ResultGen.ResultMessage = StringTable.GetString299() + spread.ToString().Replace(',', '.') + StringTable.GetString293() + ResultGen.ResultMessage;
                            blAllGood = false;
                        }

                        // The start must lie below the current spread plus slippage: with spread
                        // 10.1 and slippage 0.18, a start of 10.28 or above rejects.
                        if (decStartPrice >= spread + decSlippage)
                        {
                            ResultGen.ResultMessage = StringTable.GetString300() + (spread + decSlippage).ToString().Replace(',', '.') + StringTable.GetString293() + ResultGen.ResultMessage;
                            blAllGood = false;
                        }
                    }
                }

                if (strDirection == StringTable.GetString69())
                {
                    // Direction GetString69 mirrors the order: take profit < start <= end < stop
                    // loss, for example 5 < 6 <= 10 < 20.
                    if (!(decTakeProfit < decStartPrice) || !(decStartPrice <= decEndPrice) || !(decEndPrice < decStopLoss))
                    {
                        ResultGen.ResultMessage = StringTable.GetString298() + ResultGen.ResultMessage;
                        blAllGood = false;
                    }
                    else
                    {
                        // Here the current spread must lie above the take profit instead.
                        if (spread <= decTakeProfit)
                        {
                            ResultGen.ResultMessage = StringTable.GetString301() + spread.ToString().Replace(',', '.') + StringTable.GetString293() + ResultGen.ResultMessage;
                            blAllGood = false;
                        }

                        // The start must lie above spread minus slippage: spread 10.1 and slippage
                        // 0.18 reject a start of 9.92 or below.
                        if (decStartPrice <= spread - decSlippage)
                        {
                            ResultGen.ResultMessage = StringTable.GetString302() + (spread - decSlippage).ToString().Replace(',', '.') + StringTable.GetString293() + ResultGen.ResultMessage;
                            blAllGood = false;
                        }
                    }
                }
            }

            // Reached only when every check has passed; the NewGroup field is overwritten on each
            // successful click.
            if (blAllGood)
            {
                NewGroup = new GroupSettingsBF();
                NewGroup.GroupId = intGroupId;
                NewGroup.Direction = strDirection;
                NewGroup.Symbol1 = strSymbol1;
                NewGroup.Symbol2 = strSymbol2;
                // Ratios and price levels pass through TrimZeroFromEnd before storage, while
                // LotRatio, Fee and Slippage are stored as computed.
                NewGroup.Ratio1 = NumAuxMethods.TrimZeroFromEnd(decRatio1);
                NewGroup.Ratio2 = NumAuxMethods.TrimZeroFromEnd(decRatio2);
                NewGroup.TakeProfit = NumAuxMethods.TrimZeroFromEnd(decTakeProfit);
                NewGroup.StartPrice = NumAuxMethods.TrimZeroFromEnd(decStartPrice);
                NewGroup.EndPrice = NumAuxMethods.TrimZeroFromEnd(decEndPrice);
                NewGroup.StopLoss = NumAuxMethods.TrimZeroFromEnd(decStopLoss);
                NewGroup.LineСount = intLineCount;
                NewGroup.LotRatio = decLotRatio;
                NewGroup.Leverage = intLeverage;
                NewGroup.Fee = fee;
                NewGroup.StepPrice = NumAuxMethods.TrimZeroFromEnd(decStepPrice);
                NewGroup.NoLossPrice = NumAuxMethods.TrimZeroFromEnd(decNoLossPrice);
                NewGroup.Slippage = decSlippage;
                NewGroup.GroupPnL = NumAuxMethods.TrimZeroFromEnd(0.0M);
                // A new group starts disabled, out of test mode, and with neither the close-all
                // nor the re-entry flag set.
                NewGroup.Enable = false;
                NewGroup.TestMode = false;
                NewGroup.CloseAll = false;
                NewGroup.ReEnTrailStop = false;
                NewGroup.LineSettingsBFList = new List<LineSettingsBF>();

                // Direction GetString64 places lines from the start price downward to the end
                // price.
                if (NewGroup.Direction == StringTable.GetString64())
                {
                    // With more than one line, the gap is divided by the count minus one so the
                    // last line lands exactly on the end price: start 10, end 6 and 5 lines give a
                    // gap of 1 and entries 10, 9, 8, 7, 6. A single line divides by 1 and sits at
                    // the start price.
                    int lastLineOffset = 1;
                    if (NewGroup.LineСount == 1)
                    {
                        lastLineOffset = 0;
                    }

                    // Math.Abs keeps the gap positive. A line count of 0 divides by -1 here
                    // without error, and the loop below then builds no lines.
                    var linePriceDistance = Math.Abs((NewGroup.StartPrice - NewGroup.EndPrice) / (NewGroup.LineСount - lastLineOffset));

                    for (int i = 0; i < NewGroup.LineСount; i++)
                    {
                        // Every line gets the same quantities, take profit and stop loss; only
                        // LineId and entry price differ. Symbol 1 and symbol 2 open on opposite
                        // sides (GetString254 and GetString257), and each closes on the side it
                        // did not open with.
                        NewGroup.LineSettingsBFList.Add(new LineSettingsBF
                        {
                            LineId = i + 1,
                            Group = NewGroup.GroupId,
                            Qty1 = NumAuxMethods.TrimZeroFromEnd(NewGroup.Ratio1 * NewGroup.LotRatio),
                            Qty2 = NumAuxMethods.TrimZeroFromEnd(NewGroup.Ratio2 * NewGroup.LotRatio),
                            EntryPrice = NumAuxMethods.TrimZeroFromEnd(NewGroup.StartPrice - linePriceDistance * i),
                            LineTakeProfit = NumAuxMethods.TrimZeroFromEnd(NewGroup.TakeProfit),
                            ActualStopLoss = NumAuxMethods.TrimZeroFromEnd(NewGroup.StopLoss),
                            ActualLinePathId = 0,
                            InPosition = false,
                            Busy = false,
                            Enable = true,
                            OpenSide1 = StringTable.GetString254(),
                            OpenSide2 = StringTable.GetString257(),
                            CloseSide1 = StringTable.GetString257(),
                            CloseSide2 = StringTable.GetString254(),
                            LinePnL = NumAuxMethods.TrimZeroFromEnd(0.0M),
                            LinePathBFList = new List<LinePathBF>()
                        });
                        // The next price index starts at the activation level: the entry plus the
                        // no-loss distance.
                        NewGroup.LineSettingsBFList[i].NextPriceIndex = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice + NewGroup.NoLossPrice);
                        // Counts the stop paths that fit between the activation level and the take
                        // profit, including the first. Entry 10, no-loss 0.5, take profit 20 and
                        // step 1 give (int)(1 + 9.5) = 10; the cast drops the fraction. A step of
                        // zero is rejected earlier, and a count of zero or less builds no paths.
                        NewGroup.LineSettingsBFList[i].CountLinePathId = (int)(1 + (NewGroup.LineSettingsBFList[i].LineTakeProfit -
                            NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.NoLossPrice) / NewGroup.StepPrice);
                        // Expected loss is negative here because the stop lies below the entry:
                        // stop 5, entry 10 and lot ratio 0.1 give -0.5. Profit uses the take
                        // profit the same way: (20 - 10) * 0.1 = 1.
                        NewGroup.LineSettingsBFList[i].LineExpectedLoss = NumAuxMethods.TrimZeroFromEnd((NewGroup.LineSettingsBFList[i].ActualStopLoss - NewGroup.LineSettingsBFList[i].EntryPrice) * NewGroup.LotRatio);
                        NewGroup.LineSettingsBFList[i].LineExpectedProfit = NumAuxMethods.TrimZeroFromEnd((NewGroup.LineSettingsBFList[i].LineTakeProfit - NewGroup.LineSettingsBFList[i].EntryPrice) * NewGroup.LotRatio);
                        if (price1 > 0 && price2 > 0)
                        {
                            // Margin is identical for every line because it uses no per-line
                            // price: (100 * 1 + 50 * 2) * 0.1 / 10 = 2.00, rounded to two decimals
                            // with midpoints away from zero. Zero leverage is rejected earlier.
                            NewGroup.LineSettingsBFList[i].LineMargin = Math.Round(((price1 * NewGroup.Ratio1) + (price2 * NewGroup.Ratio2)) * NewGroup.LotRatio / NewGroup.Leverage, 2, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            NewGroup.LineSettingsBFList[i].LineMargin = 0.0M;
                        }

                        // Paths form a chain: each path's activation equals the previous path's
                        // price index, and its stop equals the previous path's activation. With
                        // entry 10, no-loss 0.5, step 1 and fee 0.12, path 1 activates at 10.5
                        // with stop 10.12 and index 11.5; path 2 activates at 11.5 with stop 10.5
                        // and index 12.5.
                        for (int j = 1; j <= NewGroup.LineSettingsBFList[i].CountLinePathId; j++)
                        {
                            if (j == 1)
                            {
                                // The first path's stop is one fee above entry rather than a step
                                // level, which keeps it below this path's activation as the
                                // no-loss check requires.
                                NewGroup.LineSettingsBFList[i].LinePathBFList.Add(new LinePathBF()
                                {
                                    LinePathId = 1,
                                    PriceIndex = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice + NewGroup.NoLossPrice + NewGroup.StepPrice),
                                    StopLoss = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice + NewGroup.Fee),
                                    ActivationPrice = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice + NewGroup.NoLossPrice),
                                });
                            }

                            if (j > 1)
                            {
                                // Later paths lag by one step: path j stops at the activation of
                                // path j - 1. For example, path 3 stops at 11.5, activates at 12.5
                                // and has index 13.5.
                                NewGroup.LineSettingsBFList[i].LinePathBFList.Add(new LinePathBF()
                                {
                                    LinePathId = j,
                                    PriceIndex = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice + NewGroup.NoLossPrice + NewGroup.StepPrice * j),
                                    StopLoss = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice + NewGroup.NoLossPrice + NewGroup.StepPrice * (j - 2)),
                                    ActivationPrice = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice + NewGroup.NoLossPrice + NewGroup.StepPrice * (j - 1)),
                                });
                            }
                        }
                    }

                    // Group totals sum the unrounded line values and round once at the end to two
                    // decimals, midpoints away from zero.
                    decimal ExpectedLossFinal = 0;
                    decimal ExpectedProfitFinal = 0;
                    decimal MarginTradeFinal = 0;
                    for (int i = 0; i < NewGroup.LineСount; i++)
                    {
                        ExpectedLossFinal += NewGroup.LineSettingsBFList[i].LineExpectedLoss;
                        ExpectedProfitFinal += NewGroup.LineSettingsBFList[i].LineExpectedProfit;
                        MarginTradeFinal += NewGroup.LineSettingsBFList[i].LineMargin;
                    }

                    NewGroup.ExpectedLoss = Math.Round(ExpectedLossFinal, 2, MidpointRounding.AwayFromZero);
                    NewGroup.ExpectedProfit = Math.Round(ExpectedProfitFinal, 2, MidpointRounding.AwayFromZero);
                    NewGroup.MarginTrade = Math.Round(MarginTradeFinal, 2, MidpointRounding.AwayFromZero);
                }

                // Direction GetString69 mirrors the above, placing lines from the start price
                // upward: start 6, end 10 and 5 lines give entries 6, 7, 8, 9, 10.
                if (NewGroup.Direction == StringTable.GetString69())
                {
                    int lastLineOffset = 1;
                    if (NewGroup.LineСount == 1)
                    {
                        lastLineOffset = 0;
                    }

                    var linePriceDistance = Math.Abs((NewGroup.EndPrice - NewGroup.StartPrice) / (NewGroup.LineСount - lastLineOffset));

                    for (int i = 0; i < NewGroup.LineСount; i++)
                    {
                        // Sides are swapped relative to the other direction: symbol 1 opens with
                        // GetString257 and symbol 2 with GetString254.
                        NewGroup.LineSettingsBFList.Add(new LineSettingsBF
                        {
                            LineId = i + 1,
                            Group = NewGroup.GroupId,
                            Qty1 = NumAuxMethods.TrimZeroFromEnd(NewGroup.Ratio1 * NewGroup.LotRatio),
                            Qty2 = NumAuxMethods.TrimZeroFromEnd(NewGroup.Ratio2 * NewGroup.LotRatio),
                            EntryPrice = NumAuxMethods.TrimZeroFromEnd(NumAuxMethods.TrimZeroFromEnd(NewGroup.StartPrice + linePriceDistance * i)),
                            LineTakeProfit = NumAuxMethods.TrimZeroFromEnd(NewGroup.TakeProfit),
                            ActualStopLoss = NumAuxMethods.TrimZeroFromEnd(NewGroup.StopLoss),
                            ActualLinePathId = 0,
                            InPosition = false,
                            Busy = false,
                            Enable = true,
                            OpenSide1 = StringTable.GetString257(),
                            OpenSide2 = StringTable.GetString254(),
                            CloseSide1 = StringTable.GetString254(),
                            CloseSide2 = StringTable.GetString257(),
                            LinePnL = NumAuxMethods.TrimZeroFromEnd(0.0M),
                            LinePathBFList = new List<LinePathBF>()
                        });
                        // Activation and path levels are subtracted from the entry, so the ladder
                        // runs downward toward the take profit.
                        NewGroup.LineSettingsBFList[i].NextPriceIndex = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.NoLossPrice);
                        // Path count mirrors the other direction: entry 10, no-loss 0.5, take
                        // profit 5 and step 1 give (int)(1 + 4.5) = 5.
                        NewGroup.LineSettingsBFList[i].CountLinePathId = (int)(1 + (NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.NoLossPrice - NewGroup.LineSettingsBFList[i].LineTakeProfit
                            ) / NewGroup.StepPrice);
                        // Loss is negative because the stop lies above the entry: (10 - 20) * 0.1
                        // = -1. Profit is (10 - 5) * 0.1 = 0.5.
                        NewGroup.LineSettingsBFList[i].LineExpectedLoss = NumAuxMethods.TrimZeroFromEnd((NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.LineSettingsBFList[i].ActualStopLoss) * NewGroup.LotRatio);
                        NewGroup.LineSettingsBFList[i].LineExpectedProfit = NumAuxMethods.TrimZeroFromEnd((NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.LineSettingsBFList[i].LineTakeProfit) * NewGroup.LotRatio);
                        if (price1 > 0 && price2 > 0)
                        {
                            NewGroup.LineSettingsBFList[i].LineMargin = Math.Round(((price1 * NewGroup.Ratio1) + (price2 * NewGroup.Ratio2)) * NewGroup.LotRatio / NewGroup.Leverage, 2, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            NewGroup.LineSettingsBFList[i].LineMargin = 0.0M;
                        }

                        for (int j = 1; j <= NewGroup.LineSettingsBFList[i].CountLinePathId; j++)
                        {
                            if (j == 1)
                            {
                                // With entry 10, no-loss 0.5, step 1 and fee 0.12, the first path
                                // activates at 9.5 with stop 9.88 and index 8.5.
                                NewGroup.LineSettingsBFList[i].LinePathBFList.Add(new LinePathBF()
                                {
                                    LinePathId = 1,
                                    PriceIndex = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.NoLossPrice - NewGroup.StepPrice),
                                    StopLoss = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.Fee),
                                    ActivationPrice = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.NoLossPrice),
                                });
                            }

                            if (j > 1)
                            {
                                // Path j stops at the activation of path j - 1: path 2 activates
                                // at 8.5 with stop 9.5 and index 7.5.
                                NewGroup.LineSettingsBFList[i].LinePathBFList.Add(new LinePathBF()
                                {
                                    LinePathId = j,
                                    PriceIndex = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.NoLossPrice - NewGroup.StepPrice * j),
                                    StopLoss = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.NoLossPrice - NewGroup.StepPrice * (j - 2)),
                                    ActivationPrice = NumAuxMethods.TrimZeroFromEnd(NewGroup.LineSettingsBFList[i].EntryPrice - NewGroup.NoLossPrice - NewGroup.StepPrice * (j - 1)),
                                });
                            }
                        }
                    }

                    decimal ExpectedLossFinal = 0;
                    decimal ExpectedProfitFinal = 0;
                    decimal MarginTradeFinal = 0;
                    for (int i = 0; i < NewGroup.LineСount; i++)
                    {
                        ExpectedLossFinal += NewGroup.LineSettingsBFList[i].LineExpectedLoss;
                        ExpectedProfitFinal += NewGroup.LineSettingsBFList[i].LineExpectedProfit;
                        MarginTradeFinal += NewGroup.LineSettingsBFList[i].LineMargin;
                    }

                    NewGroup.ExpectedLoss = Math.Round(ExpectedLossFinal, 2, MidpointRounding.AwayFromZero);
                    NewGroup.ExpectedProfit = Math.Round(ExpectedProfitFinal, 2, MidpointRounding.AwayFromZero);
                    NewGroup.MarginTrade = Math.Round(MarginTradeFinal, 2, MidpointRounding.AwayFromZero);
                }

                // Adding the group to the test list makes a later click with the same id fail the
                // duplicate search above. Its lines are also appended one by one to
                // GenLineSettingBFList.
                TestGroupSettingsBFList.Add(NewGroup);

                foreach (var line in NewGroup.LineSettingsBFList)
                {
                    GenLineSettingBFList.Add(line);
                }
            }
        }
    }
}
