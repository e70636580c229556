/*
 * Refreshes futures account balances and open positions over REST, places market orders, and signs
 * the user in through MSAL before loading their session. The account poll runs from a timer and
 * only proceeds once Waiting.WaitingTime has passed; it then pushes rebuilt rows into the bound
 * lists on the dispatcher thread and prepends error text to the result messages. Sign-in starts
 * from the window event, which loads the stored visitors and then gets a token. The signed-in
 * username is compared with the decrypted visitor names to set needsInteractive, the profile is
 * fetched with the token, and only then is LoadUserSessionAsync called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RestSharp;
using TradeTable.Binance;
using TradeTable.Services;
using Newtonsoft.Json;
using TradeTable.Models;
using Microsoft.Identity;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Windows.Media.Effects;
using WebSocketSharp;
using System.Windows.Documents;
using System.Net.NetworkInformation;
using System.Security.Permissions;

using System.Net.Http.Headers;

using Localization;

namespace TradeTable
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private sealed partial class AsyncOrderClosing
        {
            /// <summary>
            /// Closes the UnpairedMistakeList entry at ChangeArgs.NewIndex with one market order
            /// built from its symbol, side and quantity. Every outcome prepends a line to
            /// ResultCheckAccountSettings.ResultMessage, so the newest result reads first.
            /// </summary>
            internal async Task CloseOrderAsync()
            {
                // The current millisecond timestamp doubles as the client order id.
                long orderId = BinanceCore.CurrentTimeInMilliseconds();
                // The id is stored on the entry before the request, so the entry keeps it whether
                // the order succeeds, is rejected or throws.
                Owner.UnpairedMistakeList[ChangeArgs.NewIndex].OrderIdToClose = orderId;
                try
                {
                    // Symbol and side are upper-cased before sending; the fapi v1 client is used
                    // for order placement.
                    RestResponse response = await BinanceCore.PostMarketNewOrderBFforClientAsync(
                        Owner.UnpairedMistakeList[ChangeArgs.NewIndex].SymbolToClose.ToUpper(),
                        Owner.UnpairedMistakeList[ChangeArgs.NewIndex].SideToClose.ToUpper(),
                        Owner.UnpairedMistakeList[ChangeArgs.NewIndex].QtyToClose.ToString(),
                        orderId.ToString(),
                        RestClientfapiV1);
                    if (response.IsSuccessful)
                    {
                        Owner.ResultCheckAccountSettings.ResultMessage = StringTable.GetString460() + Owner.ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                    }
                    else
                    {
                        // A rejected order puts the raw response body into the message, followed
                        // by a separator and the earlier text.
                        Owner.ResultCheckAccountSettings.ResultMessage = StringTable.GetString461() + response.Content + StringTable.GetString17() + Owner.ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                    }
                }
                catch (Exception ex)
                {
                    // A thrown request is reported like a rejection, with the exception message in
                    // place of the response body.
                    Owner.ResultCheckAccountSettings.ResultMessage = StringTable.GetString461() + ex.Message + StringTable.GetString17() + Owner.ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                }
            }
        }

        /// <summary>
        /// Timer callback. It polls only when the clock reading is positive, Waiting exists, and
        /// its WaitingTime is set and already past; otherwise it re-arms the timer and returns.
        /// Example: with WaitingTime 1000 and now 1200 it polls; with now 900 it takes the else
        /// branch.
        /// </summary>
        private async void OnAccInfoTimerBFElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            long now = BinanceCore.CurrentTimeInMilliseconds();
            if (now > 0L && Waiting != null && Waiting.WaitingTime > 0L && now > Waiting.WaitingTime)
            {
                // The gate is moved 300 ms ahead before the awaits, so a tick that fires while the
                // requests are in flight falls into the re-arm branch instead of starting a second
                // poll.
                Waiting.WaitingTime = BinanceCore.CurrentTimeInMilliseconds() + 300L;
                // The two flags are kept separately so the clock update below runs only when both
                // the account and the position requests succeeded.
                bool accountLoaded = false;
                bool positionsLoaded = false;

                try
                {
                    RestResponse response = await BinanceCore.AccountInfoBFV2forClientAsync(RestClientfapiV2);
                    // Success needs both an HTTP success and a marker string in the body; a
                    // successful response without the marker is logged with ErrorMessage, which
                    // string.Concat treats as empty if null.
                    if (response.IsSuccessful && response.Content.Contains(StringTable.GetString249()))
                    {
                        accountLoaded = true;
                        AccountInfoBFV2 accountInfo = JsonConvert.DeserializeObject<AccountInfoBFV2>(response.Content);
                        // A null or empty asset array leaves AssetBFList as it was instead of
                        // clearing it.
                        if (accountInfo.Assets != null && accountInfo.Assets.Count() > 0)
                        {
                            // The list is changed on the dispatcher thread; the call is not
                            // awaited, so the position request starts without waiting for the UI
                            // update.
                            Dispatcher.InvokeAsync(() =>
                            {
                                AssetBFList.Clear();
                                foreach (var asset in accountInfo.Assets)
                                {
                                    // Zero-balance assets are dropped. Money fields are rounded to
                                    // two places away from zero, so 12.345 becomes 12.35 and
                                    // -0.005 becomes -0.01.
                                    if (asset.WalletBalance != decimal.Zero)
                                    {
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
                            });
                        }
                    }
                    else
                    {
                        ResultTxt.ResultMessage = string.Concat(StringTable.GetString250(), response.ErrorMessage, StringTable.GetString17(), ResultTxt.ResultMessage);
                    }
                }
                catch (Exception ex)
                {
                    ResultTxt.ResultMessage = string.Concat(StringTable.GetString250(), ex.Message, StringTable.GetString17(), ResultTxt.ResultMessage);
                }

                try
                {
                    RestResponse response = await BinanceCore.GetPositionInfoBFV2forClientAsync(RestClientfapiV2);
                    if (response.IsSuccessful)
                    {
                        positionsLoaded = true;
                        List<PositionInfoBFV2> positions = JsonConvert.DeserializeObject<List<PositionInfoBFV2>>(response.Content);
                        Dispatcher.InvokeAsync(() =>
                        {
                            // Unlike the asset list, the position list is cleared on every
                            // successful response, even an empty one; only rows with a non-zero
                            // PositionAmt are added back.
                            PositionsOneWayBFList.Clear();
                            if (positions.Count() > 0)
                            {
                                foreach (PositionInfoBFV2 position in positions)
                                {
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
                        });
                    }
                    else
                    {
                        // A failed position response is recorded in ResultCheckAccountSettings
                        // with a trailing separator, while a thrown request below goes to
                        // ResultTxt.
                        ResultCheckAccountSettings.ResultMessage = string.Concat(StringTable.GetString251(), response.ErrorMessage, StringTable.GetString17(), ResultCheckAccountSettings.ResultMessage, StringTable.GetString17());
                    }
                }
                catch (Exception ex)
                {
                    ResultTxt.ResultMessage = string.Concat(StringTable.GetString251(), ex.Message, StringTable.GetString17(), ResultTxt.ResultMessage);
                }

                // The non-short-circuit & gives the same result as && here, because both flags are
                // already plain booleans.
                if (accountLoaded & positionsLoaded)
                {
                    Dispatcher.InvokeAsync(new Action(UpdateClock));
                }
                // The timer is closed after one poll attempt whatever the outcome; within this
                // handler only the deferred branch below re-arms it.
                AccInfoTimerBF.Close();
            }
            else
            {
                // Not yet due or no wait time set: the timer is re-armed with 120 and nothing is
                // requested.
                SetAccInfoTimerBF(120);
            }
        }

        /// <summary>
        /// Sends two market orders of 0.3 each as one batch request. It shows the symbol, side,
        /// filled quantity and client id of the first two response entries, in request order, in
        /// NoteBox.
        /// </summary>
        private async void PlaceTestBatchOrders()
        {
            decimal firstQty = 0.3m;
            decimal secondQty = 0.3m;
            long firstOrderId = BinanceCore.CurrentTimeInMilliseconds();
            // The second id is one more than the first, so the two client order ids in the batch
            // differ.
            long secondOrderId = firstOrderId + 1L;
            string batchOrders = JsonConvert.SerializeObject(new List<JSONMarketOrderObject>
            {
                new JSONMarketOrderObject(StringTable.GetString252(), StringTable.GetString253(), StringTable.GetString254(), NumAuxMethods.TrimZeroFromEndToString(firstQty), firstOrderId.ToString(), StringTable.GetString255()),
                new JSONMarketOrderObject(StringTable.GetString252(), StringTable.GetString256(), StringTable.GetString257(), NumAuxMethods.TrimZeroFromEndToString(secondQty), secondOrderId.ToString(), StringTable.GetString255())
            });
            try
            {
                RestResponse response = await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(batchOrders, RestClientfapiV1);
                if (response.IsSuccessful)
                {
                    List<BatchOrdersResponse> orders = JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(response.Content);
                    NoteBox.Text = StringTable.GetString258() + orders[0].Symbol + StringTable.GetString259() + orders[0].Side + StringTable.GetString260() + orders[0].CumQty.ToString() + StringTable.GetString261() + orders[0].ClientOrderId
                        + StringTable.GetString262() + orders[1].Symbol + StringTable.GetString259() + orders[1].Side + StringTable.GetString260() + orders[1].CumQty.ToString() + StringTable.GetString261() + orders[1].ClientOrderId + StringTable.GetString17();
                }
                else
                {
                    // A rejected batch shows the raw response body in NoteBox.
                    NoteBox.Text = StringTable.GetString263() + response.Content + StringTable.GetString17();
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including deserialization or indexing failures on the response, go
                // to a message box rather than NoteBox.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Gets a token, first silently with the first cached account and then interactively with
        /// an account picker. It fails quietly when no token results, otherwise fetches the profile
        /// and hands the visitor check result to LoadUserSessionAsync.
        /// </summary>
        private async Task ConnectAccountAsync()
        {
            bool needsInteractive = true;
            // Cleared first so that a failed or cancelled attempt leaves null for the check after
            // the try blocks.
            authResult = null;
            IPublicClientApplication clientApp = App.PublicClientApp;
            MinQtyBox.Text = string.Empty;
            IEnumerable<IAccount> accounts = await clientApp.GetAccountsAsync();
            IAccount firstAccount = accounts.FirstOrDefault();
            try
            {
                // When silent acquisition needs user interaction, MSAL throws
                // MsalUiRequiredException, which leads into the interactive path.
                authResult = await clientApp.AcquireTokenSilent(authScopes, firstAccount).ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                try
                {
                    // Cancelling or failing the interactive sign-in throws MsalException; it is
                    // swallowed here and authResult stays null.
                    authResult = await clientApp.AcquireTokenInteractive(authScopes)
                        .WithAccount(accounts.FirstOrDefault())
                        .WithPrompt(Prompt.SelectAccount)
                        .ExecuteAsync();
                }
                catch (MsalException)
                {
                }
            }
            catch (Exception)
            {
                // Any other failure in the silent attempt ends the connection attempt without
                // loading the user's data.
                return;
            }

            // No token from either path: the method returns before anything about the user is
            // shown or loaded.
            if (authResult == null)
            {
                return;
            }
            ShowAuthResult(authResult);

            // needsInteractive ends up false only when some visitor matches; the loop breaks on
            // the first match. Example: with visitors [A, B] and user B, the first pass sets true
            // and the second sets false and breaks. Null or empty visitors give true.
            if (visitors != null && visitors.Count > 0)
            {
                foreach (Visitor visitor in visitors)
                {
                    // Each stored name is decrypted with the RSA key container before comparison;
                    // string == is ordinal and case-sensitive.
                    if (RSADecryptStrToStr(visitorKeyContainerName, visitor.Name) == authResult.Account.Username)
                    {
                        needsInteractive = false;
                        break;
                    }
                    needsInteractive = true;
                }
            }
            else
            {
                needsInteractive = true;
            }

            bool tokenSucceeded = true;
            try
            {
                // A failure here is shown to the user, and the user's data is not loaded.
                profileJson = await GetHttpContentWithToken(endpointUrl, authResult.AccessToken);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Concat(StringTable.GetString264(), ex.Message));
                tokenSucceeded = false;
            }

            if (tokenSucceeded)
            {
                // Reached only when the profile fetch did not throw; the visitor match result
                // decides how the session is loaded.
                await LoadUserSessionAsync(needsInteractive);
            }
        }

        /// <summary>
        /// Loads the stored visitors and connects. Any exception from loading, deserializing or
        /// connecting closes the window.
        /// </summary>
        private async void OnWindowEvent(object sender, EventArgs e)
        {
            try
            {
                string storedVisitors = await fileIOService.LoadVisitorsAsync();
                // Blank storage becomes an empty list. A stored JSON null deserializes to null,
                // which the visitor check in ConnectAccountAsync also accepts.
                visitors = string.IsNullOrWhiteSpace(storedVisitors) ? new List<Visitor>() : JsonConvert.DeserializeObject<List<Visitor>>(storedVisitors);
                await ConnectAccountAsync();
            }
            catch
            {
                Close();
            }
        }
    }
}
