/*
 * Reads the account's multi-assets margin setting and mirrors it in the checkbox and mode display.
 * The UI updates run synchronously through Dispatcher.Invoke. A failed response shows the error
 * display but leaves the checkbox as it was. A caught exception also unchecks it, and both failure
 * paths prepend the error to ResultCheckAccountSettings. After success, failure or a caught
 * exception, CheckMultiAssetModeTimer is closed and StopActionsToChangAccountSettings lowered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Localization;
using Newtonsoft.Json;
using TradeTable.Binance;

namespace TradeTable
{
    public partial class MainWindow
    {
        private async void BFCheckMultiAssetModeBFcommand()
        {
            try
            {
                var result =
                    await BinanceCore.GetMultiAssetsModeBFV1forClientAsync(RestClientfapiV1);

                if (result.IsSuccessful)
                {
                    var resultMultiAsset =
                        JsonConvert.DeserializeObject<GetMultiAssetsModeBFV1>(result.Content);

                    // Invoke waits for the UI thread, so the checkbox and display are set before
                    // the timer is closed below.
                    if (resultMultiAsset.MultiAssetsMargin)
                        Dispatcher.Invoke(() => { ckbAssetModeSwitchBF.IsChecked = true; ShowMultiAssetsModeOn(); });
                    else
                        Dispatcher.Invoke(() => { ckbAssetModeSwitchBF.IsChecked = false; ShowMultiAssetsModeOff(); });
                }
                else
                {
                    Dispatcher.Invoke(() => { ShowMultiAssetsModeError(); });
                    ResultCheckAccountSettings.ResultMessage = result.ErrorMessage + StringTable.GetString17()
                                                                                   + ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                }
            }
            catch (Exception e)
            {
                Dispatcher.Invoke(() => { ckbAssetModeSwitchBF.IsChecked = false; ShowMultiAssetsModeError(); });

                ResultCheckAccountSettings.ResultMessage = e.Message + StringTable.GetString17()
                                                                     + ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
            }

            CheckMultiAssetModeTimer.Close();

            StopActionsToChangAccountSettings = false;
        }
    }
}
