/*
 * Checks one entry of UnpairedMistakeList, a two-leg order record, against the order lists
 * returned for each leg's symbol. The entry at the changed index is tested against six status
 * combinations in a fixed order: open leg 1 filled only, open leg 2 filled only, both open legs
 * filled, and then the same three for the close legs. For each combination,
 * CheckAllOrderBFV1forClientAsync fetches the orders for the symbol and they are matched by client
 * order id. The matching line in ActiveGroupSettingsBFList is then marked in or out of position
 * and released, and the entry is removed; a failed query leaves the entry in place. Progress and
 * errors are added in front of ResultTxt.ResultMessage, and Fails.Detected is cleared once the
 * list becomes empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Microsoft.Win32;
using TradeTable.Models;
using Microsoft.Identity.Client;
using RestSharp;
using Newtonsoft.Json;
using WebSocketSharp;
using ContentType = System.Net.Mime.ContentType;
using System.Net.Http;
using WebSocket = WebSocketSharp.WebSocket;
using System.Security.Cryptography;
using TradeTable.Binance;
using static TradeTable.Binance.BinanceCore;
using File = System.IO.File;

namespace TradeTable
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Only NewIndex is read from the event arguments. Every block below reads, updates and
        /// removes the entry at that index. The blocks run one after another, so up to six exchange
        /// queries are awaited in a single call, each in sequence.
        /// </summary>
        private async void CheckUnpairedMistakeOrders(ListChangedEventArgs changeArgs)
        {
            // After any block removes the entry, NewIndex can equal the list's Count. That is why
            // each later block tests NewIndex < UnpairedMistakeList.Count before it indexes the
            // list.
            int NewIndex = changeArgs.NewIndex;

            // Case one: open leg 1 reports "FILLED" and open leg 2 does not. The comparison is C#
            // string equality, which is ordinal and case-sensitive, so "filled" or a null status
            // does not count as filled. Only leg 1's symbol is queried.
            if (UnpairedMistakeList[NewIndex].OpenOrderStatus1 == "FILLED" && UnpairedMistakeList[NewIndex].OpenOrderStatus2 != "FILLED")
            {
                // FlagCheckFill stays true unless the query fails or throws. FlagCheckBuy becomes
                // true only when an exchange order with leg 1's client id is found. Together they
                // select at most one of the two outcomes below.
                bool FlagCheckFill = true;
                bool FlagCheckBuy = false;
                // The list starts empty, so the copy loop below finds nothing if the query never
                // assigns it.
                List<CheckOrderBF> CheckAllFutOrders = new List<CheckOrderBF>();
                try
                {
                    // The symbol is upper-cased before the query, so "btcusdt" is sent as
                    // "BTCUSDT". The shared RestClientfapiV1 client carries the request.
                    var ResponseAll = await BinanceCore.CheckAllOrderBFV1forClientAsync(UnpairedMistakeList[NewIndex].Symbol1.ToUpper(), RestClientfapiV1);
                    // An unsuccessful response that throws nothing is handled like a thrown query,
                    // so it is never taken for an order the exchange did not see.
                    if (ResponseAll.IsSuccessful)
                    {
                        // If the body deserializes to null, the Count access throws and the catch
                        // below handles it as a failed query.
                        CheckAllFutOrders = JsonConvert.DeserializeObject<List<CheckOrderBF>>(ResponseAll.Content);
                        if (CheckAllFutOrders.Count > 0)
                        {
                            foreach (var check_order in CheckAllFutOrders)
                            {
                                // Orders are matched by the string form of the stored id; for
                                // example, OpenOrderId1 42 matches ClientOrderId "42". The loop
                                // does not stop at the first hit, so each duplicate match sets the
                                // flag again and writes its own log line.
                                if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].OpenOrderId1.ToString()) //ID заявки 1
                                {
                                    FlagCheckBuy = true;
                                    // Each log update puts the new text first and adds a newline
                                    // at the end. With an old log of "A", the result is "Order 42
                                    // FILLED\nA\n", so the newest message is always on top.
                                    ResultTxt.ResultMessage = $"Order {check_order.ClientOrderId.ToString()} {check_order.Status.ToString()}" + "\n" + ResultTxt.ResultMessage + "\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failed query marks the entry with CheckOrder false. Neither outcome
                        // below runs, so the entry stays in the list for a later check.
                        FlagCheckFill = false;
                        UnpairedMistakeList[NewIndex].CheckOrder = false;
                    }
                }
                catch (Exception ex)
                {
                    // Same effect as an unsuccessful response, but the log also gets leg 1's id
                    // and the full exception text.
                    FlagCheckFill = false;
                    UnpairedMistakeList[NewIndex].CheckOrder = false;
                    ResultTxt.ResultMessage = "Ошибка: Нет связи! Счёт не выделен " + UnpairedMistakeList[NewIndex].OpenOrderId1.ToString() + "; Exception: " + ex.ToString() + "\n" + ResultTxt.ResultMessage + "\n";
                }
                // Found outcome: leg 1 really is on the exchange. It also needs at least one
                // active group; with no groups, a good query still changes nothing and the entry
                // is kept.
                if (FlagCheckBuy && FlagCheckFill && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    foreach (var itemGroup in ActiveGroupSettingsBFList)
                    {
                        // Lines are found by GroupId and then LineId. Every group and line with
                        // matching ids is updated, not only the first one.
                        if ((itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId) && (itemGroup.LineSettingsBFList.Count() > 0))
                        {
                            foreach (var itemLine in itemGroup.LineSettingsBFList)
                            {
                                if ((itemLine.LineId == UnpairedMistakeList[NewIndex].LineId) && (CheckAllFutOrders.Count() > 0))
                                {
                                    // The exchange's numeric OrderId and current Status are copied
                                    // onto the line. If several orders share the client id, the
                                    // last one in the response wins. The copied status can differ
                                    // from "FILLED".
                                    foreach (var check_order in CheckAllFutOrders)
                                    {
                                        if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].OpenOrderId1.ToString())
                                        {
                                            itemLine.OpenAutoOrderId1 = check_order.OrderId;
                                            itemLine.OpenOrderStatus1 = check_order.Status;
                                        }
                                    }
                                    // Both legs' open error codes and messages are cleared. The
                                    // line is then left in position but neither busy nor enabled.
                                    itemLine.OpenCode1 = 0;
                                    itemLine.OpenCodeMsg1 = string.Empty;
                                    itemLine.OpenCode2 = 0;
                                    itemLine.OpenCodeMsg2 = string.Empty;
                                    itemLine.InPosition = true;
                                    itemLine.Busy = false;
                                    itemLine.Enable = false;
                                }
                            }
                        }
                    }
                    // Removal happens after the line update, and it happens even if no line
                    // matched. Fails.Detected is reset only when this removal empties the list.
                    UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                    if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                }
                // Not-found outcome: the query succeeded but leg 1's order is not among the
                // symbol's orders. It excludes the found outcome because FlagCheckBuy is either
                // true or false.
                if (!FlagCheckBuy && FlagCheckFill && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    // The close target combines the other leg with leg 1's side. For example, with
                    // Symbol2 "ETHUSDT", OpenSide1 "BUY" and Qty2 3, the entry gets ETHUSDT, BUY
                    // and 3. These are written to the entry just before it is removed.
                    UnpairedMistakeList[NewIndex].SymbolToClose = UnpairedMistakeList[NewIndex].Symbol2;
                    UnpairedMistakeList[NewIndex].SideToClose = UnpairedMistakeList[NewIndex].OpenSide1;
                    UnpairedMistakeList[NewIndex].QtyToClose = UnpairedMistakeList[NewIndex].Qty2;

                    foreach (var itemGroup in ActiveGroupSettingsBFList)
                    {
                        if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId)
                        {
                            foreach (var itemLine in itemGroup.LineSettingsBFList)
                            {
                                if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                {
                                    // All open-side tracking for both legs is reset to zero or
                                    // empty, and the line is marked out of position.
                                    itemLine.OpenAutoOrderId1 = 0;
                                    itemLine.OpenOrderStatus1 = string.Empty;
                                    itemLine.OpenAutoOrderId2 = 0;
                                    itemLine.OpenOrderStatus2 = string.Empty;
                                    itemLine.OpenCode1 = 0;
                                    itemLine.OpenCodeMsg1 = string.Empty;
                                    itemLine.OpenCode2 = 0;
                                    itemLine.OpenCodeMsg2 = string.Empty;
                                    itemLine.InPosition = false;
                                    itemLine.Busy = false;
                                    itemLine.Enable = false;
                                }
                            }
                        }
                    }
                    // The entry is removed here as well. After that, NewIndex may be past the end,
                    // which the next block's bound check handles.
                    UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                    if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                }
                CheckAllFutOrders = null;
            }

            // Case two mirrors case one for leg 2: Symbol2 is queried and OpenOrderId2 is matched.
            // The bound check skips this block if case one removed the last entry.
            if (NewIndex < UnpairedMistakeList.Count && UnpairedMistakeList[NewIndex].OpenOrderStatus2 == "FILLED" && UnpairedMistakeList[NewIndex].OpenOrderStatus1 != "FILLED")
            {
                bool FlagCheckFill = true;
                bool FlagCheckSell = false;
                List<CheckOrderBF> CheckAllFutOrders = new List<CheckOrderBF>();
                try
                {
                    // The same query is used, now for leg 2's symbol in upper case.
                    var ResponseAll = await BinanceCore.CheckAllOrderBFV1forClientAsync(UnpairedMistakeList[NewIndex].Symbol2.ToUpper(), RestClientfapiV1);
                    if (ResponseAll.IsSuccessful)
                    {
                        CheckAllFutOrders = JsonConvert.DeserializeObject<List<CheckOrderBF>>(ResponseAll.Content);
                        if (CheckAllFutOrders.Count > 0)
                        {
                            foreach (var check_order in CheckAllFutOrders)
                            {
                                // Leg 2's client id is compared in string form. Each match sets
                                // FlagCheckSell and logs the order's status.
                                if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].OpenOrderId2.ToString())
                                {
                                    FlagCheckSell = true;
                                    ResultTxt.ResultMessage = $"Order {check_order.ClientOrderId.ToString()} {check_order.Status.ToString()}" + "\n" + ResultTxt.ResultMessage + "\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Unlike case one, a failed query here leaves the entry's CheckOrder flag
                        // unchanged. It only blocks both outcomes.
                        FlagCheckFill = false;
                    }
                }
                catch (Exception ex)
                {
                    FlagCheckFill = false;
                    // The exception is logged with leg 2's id. The entry is kept because
                    // FlagCheckFill is now false.
                    ResultTxt.ResultMessage = "Ошибка: Нет связи! Счёт не выделен " + UnpairedMistakeList[NewIndex].OpenOrderId2.ToString() + "; Exception: " + ex.ToString() + "\n" + ResultTxt.ResultMessage + "\n";
                }
                // Found outcome for leg 2: its exchange id and status go into OpenAutoOrderId2 and
                // OpenOrderStatus2. The line is marked in position, not busy, and not enabled.
                if (FlagCheckSell && FlagCheckFill && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    foreach (var itemGroup in ActiveGroupSettingsBFList)
                    {
                        if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                        {
                            foreach (var itemLine in itemGroup.LineSettingsBFList)
                            {
                                if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                {
                                    // If no order matches here, the line keeps its previous leg 2
                                    // id and status, but codes and flags are still reset below.
                                    foreach (var check_order in CheckAllFutOrders)
                                    {
                                        if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].OpenOrderId2.ToString())
                                        {
                                            itemLine.OpenAutoOrderId2 = check_order.OrderId;
                                            itemLine.OpenOrderStatus2 = check_order.Status;
                                        }
                                    }
                                    itemLine.OpenCode1 = 0;
                                    itemLine.OpenCodeMsg1 = string.Empty;
                                    itemLine.OpenCode2 = 0;
                                    itemLine.OpenCodeMsg2 = string.Empty;
                                    itemLine.InPosition = true;
                                    itemLine.Busy = false;
                                    itemLine.Enable = false;
                                }
                            }
                        }
                    }
                    // The entry is removed once its line has been updated. The list emptying
                    // clears Fails.Detected.
                    UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                    if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                }
                // Not-found outcome for leg 2. It is the mirror of case one's not-found branch.
                if (!FlagCheckSell && FlagCheckFill && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    // The close target takes leg 1's symbol and quantity with leg 2's side. For
                    // example, Symbol1 "BTCUSDT", OpenSide2 "SELL" and Qty1 0.5 give BTCUSDT, SELL
                    // and 0.5.
                    UnpairedMistakeList[NewIndex].SymbolToClose = UnpairedMistakeList[NewIndex].Symbol1;
                    UnpairedMistakeList[NewIndex].SideToClose = UnpairedMistakeList[NewIndex].OpenSide2;
                    UnpairedMistakeList[NewIndex].QtyToClose = UnpairedMistakeList[NewIndex].Qty1;

                    foreach (var itemGroup in ActiveGroupSettingsBFList)
                    {
                        if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                        {
                            foreach (var itemLine in itemGroup.LineSettingsBFList)
                            {
                                if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                {
                                    // The same full reset of open-side fields is applied as in
                                    // case one, and InPosition ends false.
                                    itemLine.OpenAutoOrderId1 = 0;
                                    itemLine.OpenOrderStatus1 = string.Empty;
                                    itemLine.OpenAutoOrderId2 = 0;
                                    itemLine.OpenOrderStatus2 = string.Empty;
                                    itemLine.OpenCode1 = 0;
                                    itemLine.OpenCodeMsg1 = string.Empty;
                                    itemLine.OpenCode2 = 0;
                                    itemLine.OpenCodeMsg2 = string.Empty;
                                    itemLine.InPosition = false;
                                    itemLine.Busy = false;
                                    itemLine.Enable = false;
                                }
                            }
                        }
                    }
                    UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                    if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                }
                CheckAllFutOrders = null;
            }

            // Case three: both open legs report "FILLED". Each leg's symbol is queried on its own.
            // Neither failure here changes CheckOrder on the entry.
            if (NewIndex < UnpairedMistakeList.Count && UnpairedMistakeList[NewIndex].OpenOrderStatus1 == "FILLED" && UnpairedMistakeList[NewIndex].OpenOrderStatus2 == "FILLED")
            {
                // Each leg has its own pair of flags. A failure in the first query therefore does
                // not hide the result of the second, and the decision below can see both.
                bool FlagCheckFill1 = true;
                bool FlagCheckBuy = false;
                bool FlagCheckFill2 = true;
                bool FlagCheckSell = false;
                List<CheckOrderBF> CheckAllFutOrdersBuy = new List<CheckOrderBF>();
                List<CheckOrderBF> CheckAllFutOrdersSell = new List<CheckOrderBF>();
                // The queries sit in separate try blocks. A throw for leg 1 still lets the query
                // for leg 2 run.
                try
                {
                    // Leg 1's orders are fetched by Symbol1 and kept in CheckAllFutOrdersBuy. The
                    // found branch reads that list again later.
                    var ResponseAllBuy = await BinanceCore.CheckAllOrderBFV1forClientAsync(UnpairedMistakeList[NewIndex].Symbol1.ToUpper(), RestClientfapiV1);
                    if (ResponseAllBuy.IsSuccessful)
                    {
                        CheckAllFutOrdersBuy = JsonConvert.DeserializeObject<List<CheckOrderBF>>(ResponseAllBuy.Content);
                        if (CheckAllFutOrdersBuy.Count > 0)
                        {
                            foreach (var check_order in CheckAllFutOrdersBuy)
                            {
                                if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].OpenOrderId1.ToString()) //ID заявки 1
                                {
                                    FlagCheckBuy = true;
                                    ResultTxt.ResultMessage = $"Order {check_order.ClientOrderId.ToString()} {check_order.Status.ToString()}" + "\n" + ResultTxt.ResultMessage + "\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        FlagCheckFill1 = false;
                    }
                }
                catch (Exception ex)
                {
                    FlagCheckFill1 = false;
                    // Only leg 1's id appears in this message. FlagCheckFill1 false blocks every
                    // outcome below.
                    ResultTxt.ResultMessage = "Ошибка: Нет связи! Счёт не выделен " + UnpairedMistakeList[NewIndex].OpenOrderId1.ToString() + "; Exception: " + ex.ToString() + "\n" + ResultTxt.ResultMessage + "\n";
                }
                try
                {
                    // Leg 2's orders are fetched by Symbol2 into CheckAllFutOrdersSell, whatever
                    // happened to the first query.
                    var ResponseAllSell = await BinanceCore.CheckAllOrderBFV1forClientAsync(UnpairedMistakeList[NewIndex].Symbol2.ToUpper(), RestClientfapiV1);
                    if (ResponseAllSell.IsSuccessful)
                    {
                        CheckAllFutOrdersSell = JsonConvert.DeserializeObject<List<CheckOrderBF>>(ResponseAllSell.Content);
                        if (CheckAllFutOrdersSell.Count > 0)
                        {
                            foreach (var check_order in CheckAllFutOrdersSell)
                            {
                                if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].OpenOrderId2.ToString())
                                {
                                    FlagCheckSell = true;
                                    ResultTxt.ResultMessage = $"Order {check_order.ClientOrderId.ToString()} {check_order.Status.ToString()}" + "\n" + ResultTxt.ResultMessage + "\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        FlagCheckFill2 = false;
                    }
                }
                catch (Exception ex)
                {
                    FlagCheckFill2 = false;
                    // The failure of leg 2's query is logged with OpenOrderId2. FlagCheckFill2
                    // false keeps the entry in the list.
                    ResultTxt.ResultMessage = "Ошибка: Нет связи! Счёт не выделен " + UnpairedMistakeList[NewIndex].OpenOrderId2.ToString() + "; Exception: " + ex.ToString() + "\n" + ResultTxt.ResultMessage + "\n";
                }
                // Outcomes are decided only if both queries succeeded. The four
                // branches cover every combination of found and not found, so at most one of them
                // removes the entry.
                if (FlagCheckFill1 && FlagCheckFill2 && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    // Both legs were found: each leg's exchange id and status are copied from its
                    // own list, and the line is marked in position.
                    if (FlagCheckBuy && FlagCheckSell)
                    {
                        foreach (var itemGroup in ActiveGroupSettingsBFList)
                        {
                            if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                            {
                                foreach (var itemLine in itemGroup.LineSettingsBFList)
                                {
                                    if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                    {
                                        // The last order matching OpenOrderId1 sets leg 1's
                                        // automatic id and status. The loop after it does the same
                                        // for leg 2 from the other list.
                                        foreach (var check_order in CheckAllFutOrdersBuy)
                                        {
                                            if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].OpenOrderId1.ToString())
                                            {
                                                itemLine.OpenAutoOrderId1 = check_order.OrderId;
                                                itemLine.OpenOrderStatus1 = check_order.Status;
                                            }
                                        }
                                        foreach (var check_order in CheckAllFutOrdersSell)
                                        {
                                            if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].OpenOrderId2.ToString())
                                            {
                                                itemLine.OpenAutoOrderId2 = check_order.OrderId;
                                                itemLine.OpenOrderStatus2 = check_order.Status;
                                            }
                                        }
                                        itemLine.OpenCode1 = 0;
                                        itemLine.OpenCodeMsg1 = string.Empty;
                                        itemLine.OpenCode2 = 0;
                                        itemLine.OpenCodeMsg2 = string.Empty;
                                        itemLine.InPosition = true;
                                        itemLine.Busy = false;
                                        itemLine.Enable = false;
                                    }
                                }
                            }
                        }
                        UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                        if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                    }
                    // Only leg 2 exists on the exchange. As in case one's not-found branch, the
                    // close target is Symbol2 with OpenSide1 and Qty2, and the line goes out of
                    // position.
                    if (!FlagCheckBuy && FlagCheckSell)
                    {
                        UnpairedMistakeList[NewIndex].SymbolToClose = UnpairedMistakeList[NewIndex].Symbol2;
                        UnpairedMistakeList[NewIndex].SideToClose = UnpairedMistakeList[NewIndex].OpenSide1;
                        UnpairedMistakeList[NewIndex].QtyToClose = UnpairedMistakeList[NewIndex].Qty2;

                        foreach (var itemGroup in ActiveGroupSettingsBFList)
                        {
                            if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                            {
                                foreach (var itemLine in itemGroup.LineSettingsBFList)
                                {
                                    if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                    {
                                        itemLine.OpenAutoOrderId1 = 0;
                                        itemLine.OpenOrderStatus1 = string.Empty;
                                        itemLine.OpenAutoOrderId2 = 0;
                                        itemLine.OpenOrderStatus2 = string.Empty;
                                        itemLine.OpenCode1 = 0;
                                        itemLine.OpenCodeMsg1 = string.Empty;
                                        itemLine.OpenCode2 = 0;
                                        itemLine.OpenCodeMsg2 = string.Empty;
                                        itemLine.InPosition = false;
                                        itemLine.Busy = false;
                                        itemLine.Enable = false;
                                    }
                                }
                            }
                        }
                        UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                        if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                    }
                    // Only leg 1 exists. The close target is Symbol1 with OpenSide2 and Qty1. This
                    // branch has no line-count check, but an empty line list just matches nothing.
                    if (FlagCheckBuy && !FlagCheckSell)
                    {
                        UnpairedMistakeList[NewIndex].SymbolToClose = UnpairedMistakeList[NewIndex].Symbol1;
                        UnpairedMistakeList[NewIndex].SideToClose = UnpairedMistakeList[NewIndex].OpenSide2;
                        UnpairedMistakeList[NewIndex].QtyToClose = UnpairedMistakeList[NewIndex].Qty1;

                        foreach (var itemGroup in ActiveGroupSettingsBFList)
                        {
                            if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId)
                            {
                                foreach (var itemLine in itemGroup.LineSettingsBFList)
                                {
                                    if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                    {
                                        itemLine.OpenAutoOrderId1 = 0;
                                        itemLine.OpenOrderStatus1 = string.Empty;
                                        itemLine.OpenAutoOrderId2 = 0;
                                        itemLine.OpenOrderStatus2 = string.Empty;
                                        itemLine.OpenCode1 = 0;
                                        itemLine.OpenCodeMsg1 = string.Empty;
                                        itemLine.OpenCode2 = 0;
                                        itemLine.OpenCodeMsg2 = string.Empty;
                                        itemLine.InPosition = false;
                                        itemLine.Busy = false;
                                        itemLine.Enable = false;
                                    }
                                }
                            }
                        }
                        UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                        if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                    }
                    // Neither open order exists on the exchange. Among the open-side branches,
                    // only this one also clears OpenOrderId1, OpenOrderId2 and both expected
                    // prices, and it is the only one that logs the disabled message.
                    if (!FlagCheckBuy && !FlagCheckSell)
                    {
                        foreach (var itemGroup in ActiveGroupSettingsBFList)
                        {
                            if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                            {
                                foreach (var itemLine in itemGroup.LineSettingsBFList)
                                {
                                    if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                    {
                                        itemLine.OpenOrderId1 = 0;
                                        itemLine.OpenOrderId2 = 0;
                                        itemLine.OpenExpectedPrice1 = decimal.Zero;
                                        itemLine.OpenExpectedPrice2 = decimal.Zero;
                                        itemLine.OpenOrderStatus1 = string.Empty;
                                        itemLine.OpenOrderStatus2 = string.Empty;
                                        itemLine.OpenCode1 = 0;
                                        itemLine.OpenCode2 = 0;
                                        itemLine.OpenCodeMsg1 = string.Empty;
                                        itemLine.OpenCodeMsg2 = string.Empty;
                                        itemLine.InPosition = false;
                                        itemLine.Busy = false;
                                        itemLine.Enable = false;
                                    }
                                }
                            }
                        }
                        UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                        if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                        // The message is added after the removal, so the entry is already gone
                        // when it is logged.
                        ResultTxt.ResultMessage = "Отключен: Ошибка выставления ордеров" + "\n" + ResultTxt.ResultMessage + "\n";
                    }
                }
                // If either query failed, no outcome above ran and the entry stays for a later
                // check. This message is then added in front of the log.
                if (!FlagCheckFill1 || !FlagCheckFill2)
                {
                    // The localized text is placed directly in front of the old log without the
                    // "\n" separator that the other messages use.
                    ResultTxt.ResultMessage = Localization.StringTable.GetString459() + ResultTxt.ResultMessage + "\n";
                }
                CheckAllFutOrdersBuy = null;
                CheckAllFutOrdersSell = null;
            }

            // Close-side cases run only when neither open status is "FILLED". Case four: close leg
            // 1 reports "FILLED" and close leg 2 does not. Symbol1 is queried and CloseOrderId1 is
            // matched.
            if (NewIndex < UnpairedMistakeList.Count && UnpairedMistakeList[NewIndex].OpenOrderStatus1 != "FILLED" && UnpairedMistakeList[NewIndex].OpenOrderStatus2 != "FILLED" && UnpairedMistakeList[NewIndex].CloseOrderStatus1 == "FILLED" && UnpairedMistakeList[NewIndex].CloseOrderStatus2 != "FILLED")
            {
                bool FlagCheckFill = true;
                bool FlagCheckBuy = false;
                List<CheckOrderBF> CheckAllFutOrders = new List<CheckOrderBF>();
                try
                {
                    var ResponseAll = await BinanceCore.CheckAllOrderBFV1forClientAsync(UnpairedMistakeList[NewIndex].Symbol1.ToUpper(), RestClientfapiV1);
                    if (ResponseAll.IsSuccessful)
                    {
                        CheckAllFutOrders = JsonConvert.DeserializeObject<List<CheckOrderBF>>(ResponseAll.Content);
                        if (CheckAllFutOrders.Count > 0)
                        {
                            foreach (var check_order in CheckAllFutOrders)
                            {
                                // The stored close id is matched by its string form, the same way
                                // as the open ids. Every match logs one line.
                                if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].CloseOrderId1.ToString()) //ID заявки 1
                                {
                                    FlagCheckBuy = true;
                                    ResultTxt.ResultMessage = $"Order {check_order.ClientOrderId.ToString()} {check_order.Status.ToString()}" + "\n" + ResultTxt.ResultMessage + "\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        FlagCheckFill = false;
                        // As in case one, a failed close query clears CheckOrder on the entry and
                        // keeps it in the list.
                        UnpairedMistakeList[NewIndex].CheckOrder = false;
                    }
                }
                catch (Exception ex)
                {
                    FlagCheckFill = false;
                    UnpairedMistakeList[NewIndex].CheckOrder = false;
                    ResultTxt.ResultMessage = "Ошибка: Нет связи! Счёт не выделен " + UnpairedMistakeList[NewIndex].CloseOrderId1.ToString() + "; Exception: " + ex.ToString() + "\n" + ResultTxt.ResultMessage + "\n";
                }
                // Close leg 1 is confirmed. Its exchange id and status go into CloseAutoOrderId1
                // and CloseOrderStatus1, and the close codes are cleared.
                if (FlagCheckBuy && FlagCheckFill && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    foreach (var itemGroup in ActiveGroupSettingsBFList)
                    {
                        if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                        {
                            foreach (var itemLine in itemGroup.LineSettingsBFList)
                            {
                                if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                {
                                    foreach (var check_order in CheckAllFutOrders)
                                    {
                                        if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].CloseOrderId1.ToString())
                                        {
                                            itemLine.CloseAutoOrderId1 = check_order.OrderId;
                                            itemLine.CloseOrderStatus1 = check_order.Status;
                                        }
                                    }
                                    itemLine.CloseCode1 = 0;
                                    itemLine.CloseCodeMsg1 = string.Empty;
                                    itemLine.CloseCode2 = 0;
                                    itemLine.CloseCodeMsg2 = string.Empty;
                                    // After a confirmed close, the line is marked out of position,
                                    // not busy, and not enabled.
                                    itemLine.InPosition = false;
                                    itemLine.Busy = false;
                                    itemLine.Enable = false;
                                }
                            }
                        }
                    }
                    // The entry is removed. The next block's bound check protects the index
                    // against this.
                    UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                    if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                }
                // Close leg 1's order is missing on the exchange. Only close-side fields are
                // reset; the open-side fields on the line are left as they were.
                if (!FlagCheckBuy && FlagCheckFill && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    // The close target is Symbol2 with OpenSide1 and Qty2, the same mapping used
                    // by the open-side not-found branches for leg 1.
                    UnpairedMistakeList[NewIndex].SymbolToClose = UnpairedMistakeList[NewIndex].Symbol2;
                    UnpairedMistakeList[NewIndex].SideToClose = UnpairedMistakeList[NewIndex].OpenSide1;
                    UnpairedMistakeList[NewIndex].QtyToClose = UnpairedMistakeList[NewIndex].Qty2;

                    foreach (var itemGroup in ActiveGroupSettingsBFList)
                    {
                        if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                        {
                            foreach (var itemLine in itemGroup.LineSettingsBFList)
                            {
                                if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                {
                                    itemLine.CloseAutoOrderId1 = 0;
                                    itemLine.CloseOrderStatus1 = string.Empty;
                                    itemLine.CloseAutoOrderId2 = 0;
                                    itemLine.CloseOrderStatus2 = string.Empty;
                                    itemLine.CloseCode1 = 0;
                                    itemLine.CloseCodeMsg1 = string.Empty;
                                    itemLine.CloseCode2 = 0;
                                    itemLine.CloseCodeMsg2 = string.Empty;
                                    itemLine.InPosition = false;
                                    itemLine.Busy = false;
                                    itemLine.Enable = false;
                                }
                            }
                        }
                    }
                    UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                    if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                }
                CheckAllFutOrders = null;
            }

            // Case five mirrors case four for close leg 2: Symbol2 is queried and CloseOrderId2 is
            // matched. A failure does not touch CheckOrder.
            if (NewIndex < UnpairedMistakeList.Count && UnpairedMistakeList[NewIndex].OpenOrderStatus1 != "FILLED" && UnpairedMistakeList[NewIndex].OpenOrderStatus2 != "FILLED" && UnpairedMistakeList[NewIndex].CloseOrderStatus1 != "FILLED" && UnpairedMistakeList[NewIndex].CloseOrderStatus2 == "FILLED")
            {
                bool FlagCheckFill = true;
                bool FlagCheckSell = false;
                List<CheckOrderBF> CheckAllFutOrders = new List<CheckOrderBF>();
                try
                {
                    var ResponseAll = await BinanceCore.CheckAllOrderBFV1forClientAsync(UnpairedMistakeList[NewIndex].Symbol2.ToUpper(), RestClientfapiV1);
                    if (ResponseAll.IsSuccessful)
                    {
                        CheckAllFutOrders = JsonConvert.DeserializeObject<List<CheckOrderBF>>(ResponseAll.Content);
                        if (CheckAllFutOrders.Count > 0)
                        {
                            foreach (var check_order in CheckAllFutOrders)
                            {
                                if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].CloseOrderId2.ToString())
                                {
                                    FlagCheckSell = true;
                                    ResultTxt.ResultMessage = $"Order {check_order.ClientOrderId.ToString()} {check_order.Status.ToString()}" + "\n" + ResultTxt.ResultMessage + "\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        FlagCheckFill = false;
                    }
                }
                catch (Exception ex)
                {
                    FlagCheckFill = false;
                    ResultTxt.ResultMessage = "Ошибка: Нет связи! Счёт не выделен " + UnpairedMistakeList[NewIndex].CloseOrderId2.ToString() + "; Exception: " + ex.ToString() + "\n" + ResultTxt.ResultMessage + "\n";
                }
                // Close leg 2 is confirmed. Its exchange id and status go into CloseAutoOrderId2
                // and CloseOrderStatus2, and the line ends out of position.
                if (FlagCheckSell && FlagCheckFill && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    foreach (var itemGroup in ActiveGroupSettingsBFList)
                    {
                        if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                        {
                            foreach (var itemLine in itemGroup.LineSettingsBFList)
                            {
                                if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                {
                                    foreach (var check_order in CheckAllFutOrders)
                                    {
                                        if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].CloseOrderId2.ToString())
                                        {
                                            itemLine.CloseAutoOrderId2 = check_order.OrderId;
                                            itemLine.CloseOrderStatus2 = check_order.Status;
                                        }
                                    }
                                    itemLine.CloseCode1 = 0;
                                    itemLine.CloseCodeMsg1 = string.Empty;
                                    itemLine.CloseCode2 = 0;
                                    itemLine.CloseCodeMsg2 = string.Empty;
                                    itemLine.InPosition = false;
                                    itemLine.Busy = false;
                                    itemLine.Enable = false;
                                }
                            }
                        }
                    }
                    UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                    if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                }
                // Close leg 2's order is missing. The close target is Symbol1 with OpenSide2 and
                // Qty1, and the close-side fields are reset.
                if (!FlagCheckSell && FlagCheckFill && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    UnpairedMistakeList[NewIndex].SymbolToClose = UnpairedMistakeList[NewIndex].Symbol1;
                    UnpairedMistakeList[NewIndex].SideToClose = UnpairedMistakeList[NewIndex].OpenSide2;
                    UnpairedMistakeList[NewIndex].QtyToClose = UnpairedMistakeList[NewIndex].Qty1;

                    foreach (var itemGroup in ActiveGroupSettingsBFList)
                    {
                        if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                        {
                            foreach (var itemLine in itemGroup.LineSettingsBFList)
                            {
                                if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                {
                                    itemLine.CloseAutoOrderId1 = 0;
                                    itemLine.CloseOrderStatus1 = string.Empty;
                                    itemLine.CloseAutoOrderId2 = 0;
                                    itemLine.CloseOrderStatus2 = string.Empty;
                                    itemLine.CloseCode1 = 0;
                                    itemLine.CloseCodeMsg1 = string.Empty;
                                    itemLine.CloseCode2 = 0;
                                    itemLine.CloseCodeMsg2 = string.Empty;
                                    itemLine.InPosition = false;
                                    itemLine.Busy = false;
                                    itemLine.Enable = false;
                                }
                            }
                        }
                    }
                    UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                    if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                }
                CheckAllFutOrders = null;
            }

            // Case six: both close legs report "FILLED". There are two independent queries with
            // separate flags, as in case three.
            if (NewIndex < UnpairedMistakeList.Count && UnpairedMistakeList[NewIndex].OpenOrderStatus1 != "FILLED" && UnpairedMistakeList[NewIndex].OpenOrderStatus2 != "FILLED" && UnpairedMistakeList[NewIndex].CloseOrderStatus1 == "FILLED" && UnpairedMistakeList[NewIndex].CloseOrderStatus2 == "FILLED")
            {
                bool FlagCheckFill1 = true;
                bool FlagCheckBuy = false;
                bool FlagCheckFill2 = true;
                bool FlagCheckSell = false;
                List<CheckOrderBF> CheckAllFutOrdersBuy = new List<CheckOrderBF>();
                List<CheckOrderBF> CheckAllFutOrdersSell = new List<CheckOrderBF>();
                try
                {
                    // Close leg 1's orders come from Symbol1 and are kept in CheckAllFutOrdersBuy
                    // for the copy step below.
                    var ResponseAllBuy = await BinanceCore.CheckAllOrderBFV1forClientAsync(UnpairedMistakeList[NewIndex].Symbol1.ToUpper(), RestClientfapiV1);
                    if (ResponseAllBuy.IsSuccessful)
                    {
                        CheckAllFutOrdersBuy = JsonConvert.DeserializeObject<List<CheckOrderBF>>(ResponseAllBuy.Content);
                        if (CheckAllFutOrdersBuy.Count > 0)
                        {
                            foreach (var check_order in CheckAllFutOrdersBuy)
                            {
                                if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].CloseOrderId1.ToString()) //ID заявки 1
                                {
                                    FlagCheckBuy = true;
                                    ResultTxt.ResultMessage = $"Order {check_order.ClientOrderId.ToString()} {check_order.Status.ToString()}" + "\n" + ResultTxt.ResultMessage + "\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        FlagCheckFill1 = false;
                    }
                }
                catch (Exception ex)
                {
                    FlagCheckFill1 = false;
                    ResultTxt.ResultMessage = "Ошибка: Нет связи! Счёт не выделен " + UnpairedMistakeList[NewIndex].CloseOrderId1.ToString() + "; Exception: " + ex.ToString() + "\n" + ResultTxt.ResultMessage + "\n";
                }
                try
                {
                    // Close leg 2's orders are fetched by Symbol2 into CheckAllFutOrdersSell. This
                    // runs even if the first query failed.
                    var ResponseAllSell = await BinanceCore.CheckAllOrderBFV1forClientAsync(UnpairedMistakeList[NewIndex].Symbol2.ToUpper(), RestClientfapiV1);
                    if (ResponseAllSell.IsSuccessful)
                    {
                        CheckAllFutOrdersSell = JsonConvert.DeserializeObject<List<CheckOrderBF>>(ResponseAllSell.Content);
                        if (CheckAllFutOrdersSell.Count > 0)
                        {
                            foreach (var check_order in CheckAllFutOrdersSell)
                            {
                                if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].CloseOrderId2.ToString())
                                {
                                    FlagCheckSell = true;
                                    ResultTxt.ResultMessage = $"Order {check_order.ClientOrderId.ToString()} {check_order.Status.ToString()}" + "\n" + ResultTxt.ResultMessage + "\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        FlagCheckFill2 = false;
                    }
                }
                catch (Exception ex)
                {
                    FlagCheckFill2 = false;
                    ResultTxt.ResultMessage = "Ошибка: Нет связи! Счёт не выделен " + UnpairedMistakeList[NewIndex].CloseOrderId2.ToString() + "; Exception: " + ex.ToString() + "\n" + ResultTxt.ResultMessage + "\n";
                }
                // As in the open case, an outcome is chosen only if both queries succeeded.
                // Exactly one of the four found and not-found branches runs.
                if (FlagCheckFill1 && FlagCheckFill2 && (ActiveGroupSettingsBFList.Count() > 0))
                {
                    // Both close orders were found. Each leg's exchange id and status are copied
                    // from its own list, and the line ends out of position.
                    if (FlagCheckBuy && FlagCheckSell)
                    {
                        foreach (var itemGroup in ActiveGroupSettingsBFList)
                        {
                            if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                            {
                                foreach (var itemLine in itemGroup.LineSettingsBFList)
                                {
                                    if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                    {
                                        foreach (var check_order in CheckAllFutOrdersBuy)
                                        {
                                            if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].CloseOrderId1.ToString())
                                            {
                                                itemLine.CloseAutoOrderId1 = check_order.OrderId;
                                                itemLine.CloseOrderStatus1 = check_order.Status;
                                            }
                                        }
                                        foreach (var check_order in CheckAllFutOrdersSell)
                                        {
                                            if (check_order.ClientOrderId == UnpairedMistakeList[NewIndex].CloseOrderId2.ToString())
                                            {
                                                itemLine.CloseAutoOrderId2 = check_order.OrderId;
                                                itemLine.CloseOrderStatus2 = check_order.Status;
                                            }
                                        }
                                        itemLine.CloseCode1 = 0;
                                        itemLine.CloseCodeMsg1 = string.Empty;
                                        itemLine.CloseCode2 = 0;
                                        itemLine.CloseCodeMsg2 = string.Empty;
                                        itemLine.InPosition = false;
                                        itemLine.Busy = false;
                                        itemLine.Enable = false;
                                    }
                                }
                            }
                        }
                        UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                        if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                    }
                    // Only close leg 2 exists. The close target is Symbol2 with OpenSide1 and
                    // Qty2, and all close-side fields are cleared.
                    if (!FlagCheckBuy && FlagCheckSell)
                    {
                        UnpairedMistakeList[NewIndex].SymbolToClose = UnpairedMistakeList[NewIndex].Symbol2;
                        UnpairedMistakeList[NewIndex].SideToClose = UnpairedMistakeList[NewIndex].OpenSide1;
                        UnpairedMistakeList[NewIndex].QtyToClose = UnpairedMistakeList[NewIndex].Qty2;

                        foreach (var itemGroup in ActiveGroupSettingsBFList)
                        {
                            if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                            {
                                foreach (var itemLine in itemGroup.LineSettingsBFList)
                                {
                                    if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                    {
                                        itemLine.CloseAutoOrderId1 = 0;
                                        itemLine.CloseAutoOrderId2 = 0;
                                        itemLine.CloseOrderStatus1 = string.Empty;
                                        itemLine.CloseOrderStatus2 = string.Empty;
                                        itemLine.CloseCode1 = 0;
                                        itemLine.CloseCodeMsg1 = string.Empty; 
                                        itemLine.CloseCode2 = 0;
                                        itemLine.CloseCodeMsg2 = string.Empty; 
                                        itemLine.InPosition = false;
                                        itemLine.Busy = false;
                                        itemLine.Enable = false;
                                    }
                                }
                            }
                        }
                        UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                        if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                    }
                    // Only close leg 1 exists. For example, Symbol1 "BTCUSDT", OpenSide2 "SELL"
                    // and Qty1 2 give a close target of BTCUSDT, SELL and 2. The close-side fields
                    // are then cleared.
                    if (FlagCheckBuy && !FlagCheckSell)
                    {
                        UnpairedMistakeList[NewIndex].SymbolToClose = UnpairedMistakeList[NewIndex].Symbol1;
                        UnpairedMistakeList[NewIndex].SideToClose = UnpairedMistakeList[NewIndex].OpenSide2;
                        UnpairedMistakeList[NewIndex].QtyToClose = UnpairedMistakeList[NewIndex].Qty1;

                        foreach (var itemGroup in ActiveGroupSettingsBFList)
                        {
                            if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                            {
                                foreach (var itemLine in itemGroup.LineSettingsBFList)
                                {
                                    if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                    {
                                        itemLine.CloseAutoOrderId1 = 0;
                                        itemLine.CloseAutoOrderId2 = 0;
                                        itemLine.CloseOrderStatus1 = string.Empty;
                                        itemLine.CloseOrderStatus2 = string.Empty;
                                        itemLine.CloseCode1 = 0;
                                        itemLine.CloseCodeMsg1 = string.Empty;
                                        itemLine.CloseCode2 = 0;
                                        itemLine.CloseCodeMsg2 = string.Empty;
                                        itemLine.InPosition = false;
                                        itemLine.Busy = false;
                                        itemLine.Enable = false;
                                    }
                                }
                            }
                        }
                        UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                        if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                    }
                    // Neither close order is on the exchange, so the position is taken as still
                    // open. Close-side fields are cleared, and unlike every other branch the line
                    // is set back to InPosition true and Enable true.
                    if (!FlagCheckBuy && !FlagCheckSell)
                    {
                        foreach (var itemGroup in ActiveGroupSettingsBFList)
                        {
                            if (itemGroup.GroupId == UnpairedMistakeList[NewIndex].GroupId && (itemGroup.LineSettingsBFList.Count() > 0))
                            {
                                foreach (var itemLine in itemGroup.LineSettingsBFList)
                                {
                                    if (itemLine.LineId == UnpairedMistakeList[NewIndex].LineId)
                                    {
                                        itemLine.CloseOrderId1 = 0;
                                        itemLine.CloseOrderId2 = 0;
                                        itemLine.CloseExpectedPrice1 = decimal.Zero;
                                        itemLine.CloseExpectedPrice2 = decimal.Zero;
                                        itemLine.CloseOrderStatus1 = string.Empty;
                                        itemLine.CloseOrderStatus2 = string.Empty;
                                        itemLine.CloseCode1 = 0;
                                        itemLine.CloseCode2 = 0;
                                        itemLine.CloseCodeMsg1 = string.Empty;
                                        itemLine.CloseCodeMsg2 = string.Empty;
                                        itemLine.InPosition = true;
                                        itemLine.Busy = false;
                                        itemLine.Enable = true;
                                    }
                                }
                            }
                        }
                        UnpairedMistakeList.Remove(UnpairedMistakeList[NewIndex]);
                        if (UnpairedMistakeList.Count == 0) Fails.Detected = false;
                        // The same disabled message as case three is logged after the entry is
                        // removed.
                        ResultTxt.ResultMessage = "Отключен: Ошибка выставления ордеров" + "\n" + ResultTxt.ResultMessage + "\n";
                    }
                }
                // Either close query failed, so the entry is kept and only this message is logged.
                if (!FlagCheckFill1 || !FlagCheckFill2)
                {
                    // Added in front of the log with no separator, exactly as in case three.
                    ResultTxt.ResultMessage = Localization.StringTable.GetString459() + ResultTxt.ResultMessage + "\n";
                }
                CheckAllFutOrdersBuy = null;
                CheckAllFutOrdersSell = null;
            }
        }

    }
}
