/*
 * Switches account modes over REST, checks clock drift against the server, signs out, saves state
 * when the window closes, and runs manual test routines. The two mode-change methods share the
 * StopActionsToChangAccountSettings flag, so only one change request is in flight at a time, and
 * failures are prepended to ResultCheckAccountSettings.ResultMessage. Logout_Click and
 * Window_Closing both write encrypted lists with the AES key and IV. Logout_Click sets
 * listsSavedOnSignOut, which Window_Closing reads to skip repeating those saves. Window_Closing
 * releases AES only after every save that needs it has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Localization;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using RestSharp;
using TradeTable.Binance;
using TradeTable.Models;
using TradeTable.Services;
using WebSocketSharp;

namespace TradeTable
{
    public partial class MainWindow : Window
    {

        #region AccountNStratUserControl_Event

        /// <summary>
        /// Requests the position mode change with false as its first argument. The status text also
        /// acts as a done marker: once a success writes StringTable.GetString57() into it, the
        /// guard below turns later calls into no-ops.
        /// </summary>
        private async void ChangePositionModeBF()
        {
            if (string.IsNullOrWhiteSpace(this.MainStatusText.Text) == false && this.MainStatusText.Text != StringTable.GetString57())
            {
                // The flag blocks a second change from starting while this one is awaited; the
                // multi-assets method shares it. Both the normal path and the catch path reset it,
                // so it cannot stay set after a failed call.
                if (StopActionsToChangAccountSettings == false)
                {
                    StopActionsToChangAccountSettings = true;
                    try
                    {
                        RestResponse ChangePositionModeBFResponse =
                            await BinanceCore.ChangePositionModeBFforClientAsync(false, RestClientfapiV1);

                        if (ChangePositionModeBFResponse.IsSuccessful)
                        {
                            this.MainStatusText.Text = StringTable.GetString57();
                        }
                        else
                        {
                            // Adds the newest error in front of the older text, with a separator
                            // after each part. Repeated failures therefore stack up with the
                            // latest first.
                            ResultCheckAccountSettings.ResultMessage = ChangePositionModeBFResponse.Content + StringTable.GetString17() +
                                                                ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                        }

                        StopActionsToChangAccountSettings = false;
                    }
                    catch (Exception ex)
                    {
                        ResultCheckAccountSettings.ResultMessage = ex.Message + StringTable.GetString17() +
                                                            ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                        StopActionsToChangAccountSettings = false;
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as ChangePositionModeBF, but for the multi-assets mode. Its guard and done
        /// marker are OrderStatusText and StringTable.GetString54().
        /// </summary>
        private async void ChangeMultiAssetsModeBF()
        {
            if (string.IsNullOrWhiteSpace(this.OrderStatusText.Text) == false && this.OrderStatusText.Text != StringTable.GetString54())
            {
                if (StopActionsToChangAccountSettings == false)
                {
                    StopActionsToChangAccountSettings = true;
                    try
                    {
                        RestResponse ChangeMultiAssetsModeBFResponse =
                            await BinanceCore.ChangeMultiAssetsModeBFforClientAsync(false, RestClientfapiV1);

                        if (ChangeMultiAssetsModeBFResponse.IsSuccessful)
                        {
                            // The content is parsed here but the result is not kept. A body that
                            // cannot be parsed throws into the catch below, so the status text is
                            // not updated.
                            JsonConvert.DeserializeObject<ChangeMultiAssetsModeBF>(ChangeMultiAssetsModeBFResponse.Content);
                            
                            this.OrderStatusText.Text = StringTable.GetString54();
                        }
                        else
                        {
                            ResultCheckAccountSettings.ResultMessage = ChangeMultiAssetsModeBFResponse.Content + StringTable.GetString17()
                                            + ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                        }

                        StopActionsToChangAccountSettings = false;
                    }
                    catch (Exception ex)
                    {
                        ResultCheckAccountSettings.ResultMessage = ex.Message + StringTable.GetString17() +
                                                            ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                        StopActionsToChangAccountSettings = false;
                    }
                }
            }
        }

        /// <summary>
        /// Measures how far the local clock is from the server clock. It runs only when both stored
        /// keys equal StringTable.GetString38().
        /// </summary>
        private async void CheckServerTimeBF()
        {
            if (LastBinancePublicKey == StringTable.GetString38() && LastBinanceSecretKey == StringTable.GetString38())
            {
                // The local time is read before the request goes out, so the measured difference
                // also includes the time the request takes to travel.
                long LocalCurrentTimeInMilliseconds = BinanceCore.CurrentTimeInMilliseconds();
                try
                {
                    RestResponse ServerTimeBFV1Response = await BinanceCore.ServerTimeBFV1forClientAsync(RestClientfapiV1);
                    if (ServerTimeBFV1Response.IsSuccessful)
                    {
                        ServerTimeBFV1 ServerTimeBFV1result = JsonConvert.DeserializeObject<ServerTimeBFV1>(ServerTimeBFV1Response.Content);
                        // The absolute value makes a local clock that runs ahead count the same as
                        // one that runs behind. For example, server 1000500 and local 1000000 give
                        // a delta of 500; server 1000000 and local 1002000 give 2000.
                        long delta = Math.Abs(ServerTimeBFV1result.ServerTime - LocalCurrentTimeInMilliseconds);
                        LoginTitleText.Text = delta.ToString() + StringTable.GetString314();
                        // A delta of 1900 or less selects the first label. With the values above,
                        // 500 selects StringTable.GetString315() and 2000 selects
                        // StringTable.GetString316().
                        if (delta <= 1900)
                        {
                            LoginUserLabel.Text = StringTable.GetString315();
                        }
                        else
                        {
                            LoginUserLabel.Text = StringTable.GetString316();
                        }
                    }
                    else
                    {
                        // A response that is not successful writes fixed texts to both fields
                        // instead of a delta.
                        LoginTitleText.Text = StringTable.GetString49();
                        LoginUserLabel.Text = StringTable.GetString55();
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(StringTable.GetString266() + ex.Message + StringTable.GetString317());
                }
            }
        }
        
        #endregion AccountNStratUserControl_Event

        /// <summary>
        /// Signs out only the first cached account; an MsalException from the removal step is
        /// shown, leaving the UI and saved data as they were.
        /// </summary>
        private async void Logout_Click(object sender, RoutedEventArgs e)
        {
            // Removal is attempted only when at least one account is cached. With no cached
            // account the method does nothing and the UI is left as it was.
            IEnumerable<IAccount> accounts = await App.PublicClientApp.GetAccountsAsync();
            if (accounts.Any())
            {
                try
                {
                    await App.PublicClientApp.RemoveAsync(accounts.FirstOrDefault());
                    NoteBox.Text = StringTable.GetString311();
                    MenuExitItem.Visibility = Visibility.Visible;
                    MenuAboutItem.Visibility = Visibility.Collapsed;
                    // After this point sign-out is treated as done on screen. The file saves below
                    // run even if some of them fail, and each failure is shown on its own.
                    IsSignedIn = false;
                    if (WsSeveralFut != null && WsSeveralFut.IsAlive)
                    {
                        WsSeveralFut.Close();
                    }
                    ConnectMenuItem.IsChecked = false;
                    ConnectMenuItem.Visibility = Visibility.Collapsed;
                    PanelStatus.Visibility = Visibility.Collapsed;
                    SettingsTabItem.Visibility = Visibility.Collapsed;
                    BottomPanel.Visibility = Visibility.Collapsed;

                    // The credentials are saved first and do not depend on AES. A failure here is
                    // shown and does not stop the list saves.
                    string SetBFJson = JsonConvert.SerializeObject(ApiCredentials);
                    try
                    {
                        await fileIOService.SaveDataSetBFAsync(SetBFJson);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }

                    // Both lists are encrypted with the current AES key and IV; without an AES
                    // instance nothing is written and listsSavedOnSignOut stays false.
                    if (AES != null)
                    {
                        try
                        {
                            fileIOService.SaveDataCryptoCoinSpreadListEncrypt(CryptoCoinSpreadList, AES.Key, AES.IV);
                            // The flag is set right after the first list is written. Once that
                            // save succeeds, Window_Closing skips all three list saves, even if a
                            // later save in this block failed.
                            listsSavedOnSignOut = true;
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }

                        try
                        {
                            fileIOService.SaveDataActiveGroupSettingsBFListEncrypt(ActiveGroupSettingsBFList, AES.Key, AES.IV);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }

                        try
                        {
                            fileIOService.SaveTestDataListEncrypt(TestDataList, AES.Key, AES.IV);
                            await fileIOService.SaveUnpairedMistakeListEncryptAsync(UnpairedMistakeList, AES.Key, AES.IV);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    }
                }
                catch (MsalException ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Releases the REST clients, then runs any list saves still pending, closes the sockets
        /// and timers, saves the credentials, and finally wipes and disposes AES.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Both clients are disposed before anything else, so no code later in this handler may
            // send REST requests.
            RestClientfapiV1.Dispose();
            RestClientfapiV2.Dispose();

            // The lists are saved here only when sign-out did not already save them, which avoids
            // writing the same files twice.
            if (AES != null && !listsSavedOnSignOut)
            {
                try
                {
                    fileIOService.SaveDataCryptoCoinSpreadListEncrypt(CryptoCoinSpreadList, AES.Key, AES.IV);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }

                try
                {
                    fileIOService.SaveDataActiveGroupSettingsBFListEncrypt(ActiveGroupSettingsBFList, AES.Key, AES.IV);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }

                try
                {
                    // This is the synchronous save; the one on the next line is asynchronous and
                    // is waited on instead.
                    fileIOService.SaveTestDataListEncrypt(TestDataList, AES.Key, AES.IV);
                    // Run off the UI thread and waited for, so the save ends before the window
                    // closes and its continuation cannot wait on the blocked dispatcher.
                    Task.Run(() => fileIOService.SaveUnpairedMistakeListEncryptAsync(UnpairedMistakeList, AES.Key, AES.IV)).Wait();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }

            if (WsSeveralFut != null && WsSeveralFut.IsAlive)
            {
                WsSeveralFut.Close();
            }

            // Timers and sockets are closed only if they were created; the sockets are also
            // checked for being alive. This prevents a null dereference or a second close during
            // shutdown.
            if (ListenKeyTimerBF != null)
            {
                ListenKeyTimerBF.Close();
            }

            if (AccInfoTimerBF != null)
            {
                AccInfoTimerBF.Close();
            }

            if (WsUserDataBF != null && WsUserDataBF.IsAlive)
            {
                WsUserDataBF.Close();
            }

            // Unlike in Logout_Click, the credentials are serialized here only when the object
            // exists.
            if (ApiCredentials != null)
            {
                string SetBFJson = JsonConvert.SerializeObject(ApiCredentials);
                try
                {
                    // Waited for off the UI thread like the save above, so the handler does not
                    // return and let the window close before the credentials are written.
                    Task.Run(() => fileIOService.SaveDataSetBFAsync(SetBFJson)).Wait();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }

            if (AES != null)
            {
                // AES is released last because every encrypted save above reads AES.Key and
                // AES.IV. Moving this block earlier would break those saves.
                AES.Clear();
                AES.Dispose();
            }
        }

        #region UTCheck

        /// <summary>
        /// Sends two market orders in one batch request and writes a summary of both results to
        /// NoteBox.
        /// </summary>
        private async void PostMarketBatchTestExAsync()
        {
            // Both orders use the same fixed quantity. Each quantity is turned into text by
            // NumAuxMethods.TrimZeroFromEndToString before serialization.
            decimal firstQty = 0.3M;
            decimal secondQty = 0.3M;
            // The client order ids come from the current millisecond time, and the second id is
            // that value plus one. For example, 1700000000000 and 1700000000001 keep the two
            // orders distinct within the batch.
            long firstOrderId = BinanceCore.CurrentTimeInMilliseconds();
            long secondOrderId = firstOrderId + 1;

            var JSONMarketOrderObjectList = new List<JSONMarketOrderObject>
            {
                #region 1Order

                new JSONMarketOrderObject
                (
                    type: StringTable.GetString252(),
                    symbol: StringTable.GetString253(),
                    side: StringTable.GetString257(),
                    quantity: NumAuxMethods.TrimZeroFromEndToString(firstQty),
                    newClientOrderId: firstOrderId.ToString(),
                    newOrderRespType: StringTable.GetString255()
                ),

                #endregion 1Order

                #region 2Order

                new JSONMarketOrderObject
                (
                    type: StringTable.GetString252(),
                    symbol: StringTable.GetString256(),
                    side: StringTable.GetString254(),
                    quantity: NumAuxMethods.TrimZeroFromEndToString(secondQty),
                    newClientOrderId: secondOrderId.ToString(),
                    newOrderRespType: StringTable.GetString255()
                ),

                #endregion 2Order
            };

            // The whole list is serialized into one JSON array, which is passed as a single
            // argument of the batch call.
            var JSONMarketOrders = JsonConvert.SerializeObject(JSONMarketOrderObjectList);

            try
            {
                RestResponse BatchOrdersResponse =
                    await BinanceCore.PostMarketNewBatchOrdersBFforClientAsync(JSONMarketOrders, RestClientfapiV1);

                if (BatchOrdersResponse.IsSuccessful)
                {

                    // The summary reads elements 0 and 1 of the response. If the list has fewer
                    // than two entries, the index throws and the catch below shows the message.
                    List<BatchOrdersResponse> BatchOrdersResponseResult =
                        JsonConvert.DeserializeObject<List<BatchOrdersResponse>>(BatchOrdersResponse.Content);

                    NoteBox.Text = StringTable.GetString309() + BatchOrdersResponseResult[0].Symbol + StringTable.GetString259() + BatchOrdersResponseResult[0].Side +
                        StringTable.GetString260() + BatchOrdersResponseResult[0].CumQty.ToString() + StringTable.GetString261() + BatchOrdersResponseResult[0].ClientOrderId + StringTable.GetString262() +
                        BatchOrdersResponseResult[1].Symbol + StringTable.GetString259() + BatchOrdersResponseResult[1].Side +
                        StringTable.GetString260() + BatchOrdersResponseResult[1].CumQty.ToString() + StringTable.GetString261() + BatchOrdersResponseResult[1].ClientOrderId + StringTable.GetString17();
                }
                else
                {
                    // On failure the raw response content is shown instead of the parsed fields.
                    NoteBox.Text = StringTable.GetString310() + BatchOrdersResponse.Content + StringTable.GetString17();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Replays each recorded TestData entry through the pair-trading group check, in list
        /// order. It uses each entry's ask and bid prices and zero for the four trailing decimal
        /// arguments.
        /// </summary>
        private async void RunTestData()
        {
            foreach (TestData el in TestDataList)
            {

                // Each check is awaited before the next entry starts, so the checks never overlap.
                // They all use the same group, manage, Fails and Waiting collections.
                string ResultCheckInPair =
                    await PairTradingBFService.CheckActiveGroupAsync(ActiveGroupSettingsBFList,
                        ManageGroupBFList,
                        Fails,
                        Waiting,
                        StringTable.GetString312(), StringTable.GetString313(), el.AskPrice, el.BidPrice,
                        decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero);
                    
                // Adds each result in front of the existing NoteBox text, so the newest line
                // appears at the top.
                NoteBox.Text = el.Num.ToString() + StringTable.GetString48() + el.BidPrice.ToString() 
                                           + StringTable.GetString48() + ResultCheckInPair.ToString() + StringTable.GetString17() + NoteBox.Text;

                // Blocks synchronously for about 100 ms after each entry before the loop moves on.
                Task.Delay(100).Wait();
            }
        }

        #endregion
    }
}
