/*
 * These MainWindow members write status text into the window's text blocks, turn exchange account
 * snapshots into display rows, and keep the list of unpaired order errors. The asset and position
 * lists are rebuilt by clearing them and refilling them from the snapshot passed in, keeping only
 * rows with a nonzero balance or amount. Six near-identical methods add an UnpairedMistake that
 * copies the group's two symbols and one line's open or close order fields; they differ only in
 * which leg also gets its auto order id and average price. ClearResolvedMistake works the other
 * way: it resets the line named by an entry in UnpairedMistakeList, removes that entry, and lowers
 * Fails.Detected once the list is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Timers;
using TradeTable.Binance;
using WebSocketSharp;
using Microsoft.Identity.Client;
using System.Net.Http.Headers;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.CodeDom.Compiler;
using TradeTable.Models;
using Newtonsoft.Json.Linq;
using System.Security.Policy;
using Localization;

namespace TradeTable
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shows local time in the current culture's long time format, so the text's layout depends
        /// on the machine's regional settings.
        /// </summary>
        private void UpdateClock()
        {
            ClockText.Text = DateTime.Now.ToLongTimeString();
        }
        /// <summary>
        /// Builds the text by putting a fixed prefix string before the current local date and time,
        /// formatted by the current culture.
        /// </summary>
        private void UpdateBalanceText()
        {
            BalanceTimeText.Text = StringTable.GetString52() + DateTime.Now.ToString();
        }

        /// <summary>
        /// The three multi-assets mode methods write to OrderStatusText, while the position mode
        /// methods below write to MainStatusText, so the two states show on separate lines.
        /// </summary>
        private void ShowMultiAssetsModeOn()
        {
            OrderStatusText.Text = StringTable.GetString53();
        }
        private void ShowMultiAssetsModeOff()
        {
            OrderStatusText.Text = StringTable.GetString54();
        }
        private void ShowMultiAssetsModeError()
        {
            OrderStatusText.Text = StringTable.GetString55();
        }
        private void ShowPositionModeDual()
        {
            MainStatusText.Text = StringTable.GetString56();
        }
        private void ShowPositionModeOneWay()
        {
            MainStatusText.Text = StringTable.GetString57();
        }
        /// <summary>
        /// This shows the same string as ShowMultiAssetsModeError, but on the position mode status
        /// line.
        /// </summary>
        private void ShowPositionModeError()
        {
            MainStatusText.Text = StringTable.GetString55();
        }

        /// <summary>
        /// Maps a position to a new settings row: Isolated true gives string 248 as the margin
        /// type, false gives string 247. Num is always 0, both BF flags are false, and Symbol and
        /// Leverage are copied unchanged.
        /// </summary>
        private static FuturesSettings CreateFuturesSettings(Position position)
        {
            return new FuturesSettings
            {
                Num = 0,
                Symbol = position.Symbol,
                MarginType = position.Isolated ? StringTable.GetString248() : StringTable.GetString247(),
                Leverage = position.Leverage,
                EnableSwitchBF = false,
                AllSelectedBF = false
            };
        }

        private static string GetSymbol(FuturesSettings settings)
        {
            return settings.Symbol;
        }

        /// <summary>
        /// Clears AssetBFList before refilling it, so the list always shows only the latest
        /// snapshot and nothing from earlier calls. An account with no assets leaves the list
        /// empty.
        /// </summary>
        private void RefreshAssetList(AccountInfoBFV2 accountInfo)
        {
            AssetBFList.Clear();
            foreach (Asset asset in accountInfo.Assets)
            {
                // Assets whose wallet balance is exactly zero are skipped, even when their other
                // amounts, such as unrealized profit, are not zero.
                if (asset.WalletBalance != decimal.Zero)
                {
                    // Each money amount is rounded to two decimals with ties away from zero, so
                    // 12.345 becomes 12.35 and -12.345 becomes -12.35. MarginAvailable and
                    // UpdateTime are copied without change.
                    AssetBFList.Add(new AssetBF
                    {
                        AssetName = asset.AssetName,
                        WalletBalance = Math.Round(asset.WalletBalance, 2, MidpointRounding.AwayFromZero),
                        UnRealizedProfit = Math.Round(asset.UnrealizedProfit, 2, MidpointRounding.AwayFromZero),
                        MarginBalance = Math.Round(asset.MarginBalance, 2, MidpointRounding.AwayFromZero),
                        MaintMargin = Math.Round(asset.MaintMargin, 2, MidpointRounding.AwayFromZero),
                        InitialMargin = Math.Round(asset.InitialMargin, 2, MidpointRounding.AwayFromZero),
                        PositionInitialMargin = Math.Round(asset.PositionInitialMargin, 2, MidpointRounding.AwayFromZero),
                        OpenOrderInitialMargin = Math.Round(asset.OpenOrderInitialMargin, 2, MidpointRounding.AwayFromZero),
                        CrossWalletBalance = Math.Round(asset.CrossWalletBalance, 2, MidpointRounding.AwayFromZero),
                        CrossUnPnl = Math.Round(asset.CrossUnPnl, 2, MidpointRounding.AwayFromZero),
                        AvailableBalance = Math.Round(asset.AvailableBalance, 2, MidpointRounding.AwayFromZero),
                        MaxWithdrawAmount = Math.Round(asset.MaxWithdrawAmount, 2, MidpointRounding.AwayFromZero),
                        MarginAvailable = asset.MarginAvailable,
                        UpdateTime = asset.UpdateTime
                    });
                }
            }
        }

        /// <summary>
        /// Clears PositionsOneWayBFList first, so an empty input list leaves it empty. Calling
        /// Count() on a null list throws. Unlike the asset rows, the position values here are
        /// copied without rounding.
        /// </summary>
        private void RebuildPositionList(List<PositionInfoBFV2> positions)
        {
            PositionsOneWayBFList.Clear();
            if (positions.Count() > 0)
            {
                foreach (PositionInfoBFV2 position in positions)
                {
                    // Only a zero amount is filtered out. Negative amounts are kept, so positions
                    // on both sides appear, each with its own PositionSide.
                    if (position.PositionAmt != decimal.Zero)
                    {
                        PositionsOneWayBFList.Add(new PositionsOneWayBF
                        {
                            Symbol = position.Symbol,
                            EntryPrice = position.EntryPrice,
                            PositionSide = position.PositionSide,
                            IsAutoAddMargin = position.IsAutoAddMargin,
                            IsolatedMargin = position.IsolatedMargin,
                            Leverage = position.Leverage,
                            PositionAmt = position.PositionAmt,
                            LiquidationPrice = position.LiquidationPrice,
                            MarginType = position.MarginType,
                            MarkPrice = position.MarkPrice,
                            MaxNotionalValue = position.MaxNotionalValue,
                            UnRealizedProfit = position.UnRealizedProfit,
                            UpdateTime = position.UpdateTime
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Open-side entry where leg 2 also carries its auto order id and average fill price, while
        /// leg 1 carries only its expected price. The group supplies both symbols and the line
        /// supplies everything else. Close-side fields stay at their defaults.
        /// </summary>
        private void AddOpenMistakeWithAutoSecond(GroupSettingsBF groupSettings, LineSettingsBF lineSettings)
        {
            UnpairedMistakeList.Add(new UnpairedMistake
            {
                GroupId = lineSettings.Group,
                LineId = lineSettings.LineId,
                Symbol1 = groupSettings.Symbol1,
                Qty1 = lineSettings.Qty1,
                OpenOrderId1 = lineSettings.OpenOrderId1,
                OpenSide1 = lineSettings.OpenSide1,
                OpenExpectedPrice1 = lineSettings.OpenExpectedPrice1,
                OpenOrderStatus1 = lineSettings.OpenOrderStatus1,
                OpenCode1 = lineSettings.OpenCode1,
                OpenCodeMsg1 = lineSettings.OpenCodeMsg1,
                Symbol2 = groupSettings.Symbol2,
                Qty2 = lineSettings.Qty2,
                OpenOrderId2 = lineSettings.OpenOrderId2,
                OpenAutoOrderId2 = lineSettings.OpenAutoOrderId2,
                OpenSide2 = lineSettings.OpenSide2,
                OpenExpectedPrice2 = lineSettings.OpenExpectedPrice2,
                OpenAvgPrice2 = lineSettings.OpenAvgPrice2,
                OpenOrderStatus2 = lineSettings.OpenOrderStatus2,
                OpenCode2 = lineSettings.OpenCode2,
                OpenCodeMsg2 = lineSettings.OpenCodeMsg2
            });
        }

        /// <summary>
        /// Mirror of AddOpenMistakeWithAutoSecond: here leg 1 gets OpenAutoOrderId1 and
        /// OpenAvgPrice1, and leg 2 carries only its plain order id and expected price.
        /// </summary>
        private void AddOpenMistakeWithAutoFirst(GroupSettingsBF groupSettings, LineSettingsBF lineSettings)
        {
            UnpairedMistakeList.Add(new UnpairedMistake
            {
                GroupId = lineSettings.Group,
                LineId = lineSettings.LineId,
                Symbol1 = groupSettings.Symbol1,
                Qty1 = lineSettings.Qty1,
                OpenOrderId1 = lineSettings.OpenOrderId1,
                OpenAutoOrderId1 = lineSettings.OpenAutoOrderId1,
                OpenSide1 = lineSettings.OpenSide1,
                OpenExpectedPrice1 = lineSettings.OpenExpectedPrice1,
                OpenAvgPrice1 = lineSettings.OpenAvgPrice1,
                OpenOrderStatus1 = lineSettings.OpenOrderStatus1,
                OpenCode1 = lineSettings.OpenCode1,
                OpenCodeMsg1 = lineSettings.OpenCodeMsg1,
                Symbol2 = groupSettings.Symbol2,
                Qty2 = lineSettings.Qty2,
                OpenOrderId2 = lineSettings.OpenOrderId2,
                OpenSide2 = lineSettings.OpenSide2,
                OpenExpectedPrice2 = lineSettings.OpenExpectedPrice2,
                OpenOrderStatus2 = lineSettings.OpenOrderStatus2,
                OpenCode2 = lineSettings.OpenCode2,
                OpenCodeMsg2 = lineSettings.OpenCodeMsg2
            });
        }

        /// <summary>
        /// Open-side entry with neither leg's auto order id or average price. It copies only the
        /// order id, side, expected price, status and code or message for each leg.
        /// </summary>
        private void AddOpenMistakeSimple(GroupSettingsBF groupSettings, LineSettingsBF lineSettings)
        {
            UnpairedMistakeList.Add(new UnpairedMistake
            {
                GroupId = lineSettings.Group,
                LineId = lineSettings.LineId,
                Symbol1 = groupSettings.Symbol1,
                Qty1 = lineSettings.Qty1,
                OpenOrderId1 = lineSettings.OpenOrderId1,
                OpenSide1 = lineSettings.OpenSide1,
                OpenExpectedPrice1 = lineSettings.OpenExpectedPrice1,
                OpenOrderStatus1 = lineSettings.OpenOrderStatus1,
                OpenCode1 = lineSettings.OpenCode1,
                OpenCodeMsg1 = lineSettings.OpenCodeMsg1,
                Symbol2 = groupSettings.Symbol2,
                Qty2 = lineSettings.Qty2,
                OpenOrderId2 = lineSettings.OpenOrderId2,
                OpenSide2 = lineSettings.OpenSide2,
                OpenExpectedPrice2 = lineSettings.OpenExpectedPrice2,
                OpenOrderStatus2 = lineSettings.OpenOrderStatus2,
                OpenCode2 = lineSettings.OpenCode2,
                OpenCodeMsg2 = lineSettings.OpenCodeMsg2
            });
        }

        /// <summary>
        /// Close-side counterpart of AddOpenMistakeWithAutoSecond: leg 2 adds CloseAutoOrderId2 and
        /// CloseAvgPrice2. The open-side fields of the new entry stay at their defaults.
        /// </summary>
        private void AddCloseMistakeWithAutoSecond(GroupSettingsBF groupSettings, LineSettingsBF lineSettings)
        {
            UnpairedMistakeList.Add(new UnpairedMistake
            {
                GroupId = lineSettings.Group,
                LineId = lineSettings.LineId,
                Symbol1 = groupSettings.Symbol1,
                Qty1 = lineSettings.Qty1,
                CloseOrderId1 = lineSettings.CloseOrderId1,
                CloseSide1 = lineSettings.CloseSide1,
                CloseExpectedPrice1 = lineSettings.CloseExpectedPrice1,
                CloseOrderStatus1 = lineSettings.CloseOrderStatus1,
                CloseCode1 = lineSettings.CloseCode1,
                CloseCodeMsg1 = lineSettings.CloseCodeMsg1,
                Symbol2 = groupSettings.Symbol2,
                Qty2 = lineSettings.Qty2,
                CloseOrderId2 = lineSettings.CloseOrderId2,
                CloseAutoOrderId2 = lineSettings.CloseAutoOrderId2,
                CloseSide2 = lineSettings.CloseSide2,
                CloseExpectedPrice2 = lineSettings.CloseExpectedPrice2,
                CloseAvgPrice2 = lineSettings.CloseAvgPrice2,
                CloseOrderStatus2 = lineSettings.CloseOrderStatus2,
                CloseCode2 = lineSettings.CloseCode2,
                CloseCodeMsg2 = lineSettings.CloseCodeMsg2
            });
        }

        /// <summary>
        /// Close-side entry where leg 1 carries the auto order id and average price, and leg 2
        /// carries only its plain order fields.
        /// </summary>
        private void AddCloseMistakeWithAutoFirst(GroupSettingsBF groupSettings, LineSettingsBF lineSettings)
        {
            UnpairedMistakeList.Add(new UnpairedMistake
            {
                GroupId = lineSettings.Group,
                LineId = lineSettings.LineId,
                Symbol1 = groupSettings.Symbol1,
                Qty1 = lineSettings.Qty1,
                CloseOrderId1 = lineSettings.CloseOrderId1,
                CloseAutoOrderId1 = lineSettings.CloseAutoOrderId1,
                CloseSide1 = lineSettings.CloseSide1,
                CloseExpectedPrice1 = lineSettings.CloseExpectedPrice1,
                CloseAvgPrice1 = lineSettings.CloseAvgPrice1,
                CloseOrderStatus1 = lineSettings.CloseOrderStatus1,
                CloseCode1 = lineSettings.CloseCode1,
                CloseCodeMsg1 = lineSettings.CloseCodeMsg1,
                Symbol2 = groupSettings.Symbol2,
                Qty2 = lineSettings.Qty2,
                CloseOrderId2 = lineSettings.CloseOrderId2,
                CloseSide2 = lineSettings.CloseSide2,
                CloseExpectedPrice2 = lineSettings.CloseExpectedPrice2,
                CloseOrderStatus2 = lineSettings.CloseOrderStatus2,
                CloseCode2 = lineSettings.CloseCode2,
                CloseCodeMsg2 = lineSettings.CloseCodeMsg2
            });
        }

        /// <summary>
        /// Close-side entry with no auto order ids or average prices on either leg.
        /// </summary>
        private void AddCloseMistakeSimple(GroupSettingsBF groupSettings, LineSettingsBF lineSettings)
        {
            UnpairedMistakeList.Add(new UnpairedMistake
            {
                GroupId = lineSettings.Group,
                LineId = lineSettings.LineId,
                Symbol1 = groupSettings.Symbol1,
                Qty1 = lineSettings.Qty1,
                CloseOrderId1 = lineSettings.CloseOrderId1,
                CloseSide1 = lineSettings.CloseSide1,
                CloseExpectedPrice1 = lineSettings.CloseExpectedPrice1,
                CloseOrderStatus1 = lineSettings.CloseOrderStatus1,
                CloseCode1 = lineSettings.CloseCode1,
                CloseCodeMsg1 = lineSettings.CloseCodeMsg1,
                Symbol2 = groupSettings.Symbol2,
                Qty2 = lineSettings.Qty2,
                CloseOrderId2 = lineSettings.CloseOrderId2,
                CloseSide2 = lineSettings.CloseSide2,
                CloseExpectedPrice2 = lineSettings.CloseExpectedPrice2,
                CloseOrderStatus2 = lineSettings.CloseOrderStatus2,
                CloseCode2 = lineSettings.CloseCode2,
                CloseCodeMsg2 = lineSettings.CloseCodeMsg2
            });
        }

        /// <summary>
        /// changeArgs.NewIndex must point at an existing entry in UnpairedMistakeList, because that
        /// entry is read by index in the loop and then removed. When ActiveGroupSettingsBFList is
        /// empty, the whole body is skipped, so the entry stays in the list and Fails.Detected is
        /// unchanged.
        /// </summary>
        private void ClearResolvedMistake(ListChangedEventArgs changeArgs)
        {
            if (ActiveGroupSettingsBFList.Count() > 0)
            {
                foreach (GroupSettingsBF groupSettings in ActiveGroupSettingsBFList)
                {
                    // A group is searched only when its GroupId matches the entry's and it has at
                    // least one line. The entry is looked up again by index on every pass.
                    if (groupSettings.GroupId == UnpairedMistakeList[changeArgs.NewIndex].GroupId && groupSettings.LineSettingsBFList.Count() > 0)
                    {
                        foreach (LineSettingsBF lineSettings in groupSettings.LineSettingsBFList)
                        {
                            // Every line in a matching group whose LineId matches is reset, not
                            // just the first one. If GroupId and LineId together match no line,
                            // the entry is still removed below.
                            if (lineSettings.LineId == UnpairedMistakeList[changeArgs.NewIndex].LineId)
                            {
                                // Zeroes the codes and empties the messages for both legs on both
                                // the open and close side, whichever of them the entry recorded.
                                // This stops the line from still showing the old error.
                                lineSettings.OpenCode1 = 0;
                                lineSettings.OpenCodeMsg1 = string.Empty;
                                lineSettings.OpenCode2 = 0;
                                lineSettings.OpenCodeMsg2 = string.Empty;
                                lineSettings.CloseCode1 = 0;
                                lineSettings.CloseCodeMsg1 = string.Empty;
                                lineSettings.CloseCode2 = 0;
                                lineSettings.CloseCodeMsg2 = string.Empty;
                                // Also marks the line as out of position, not busy and disabled,
                                // so it stays idle until it is enabled again.
                                lineSettings.InPosition = false;
                                lineSettings.Busy = false;
                                lineSettings.Enable = false;
                            }
                        }
                    }
                }
                // Removal happens after the loops, because each loop pass still reads the entry at
                // NewIndex. Removing it earlier would shift the indexes, and later passes would
                // compare against the wrong entry or fail.
                UnpairedMistakeList.Remove(UnpairedMistakeList[changeArgs.NewIndex]);
                // Fails.Detected is lowered only when this removal leaves no unpaired entries at
                // all. While any entry remains, the flag keeps its current value.
                if (UnpairedMistakeList.Count == 0)
                {
                    Fails.Detected = false;
                }
            }
        }
    }
}
