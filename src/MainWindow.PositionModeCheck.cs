/*
 * Reads whether the account uses dual-side positions and mirrors it in the checkbox and mode
 * display through synchronous Dispatcher.Invoke calls. A failed response shows the error display
 * and leaves the checkbox unchanged. A caught exception also unchecks it, and both failure paths
 * prepend the error to ResultCheckAccountSettings. CheckPositionModeTimer is then closed; unlike
 * the multi-assets check, StopActionsToChangAccountSettings is left as it is.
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
        private async void BFCheckPositionModeBFcommand()
        {
            try
            {
                var result =
                    await BinanceCore.GetPositioModeBFV1forClientAsync(RestClientfapiV1);

                if (result.IsSuccessful)
                {
                    var resultPosition =
                        JsonConvert.DeserializeObject<GetPositionModeBFV1>(result.Content);
                    if (resultPosition.DualSidePosition)
                        Dispatcher.Invoke(() => { ckbPostionModeSwitchBF.IsChecked = true; ShowPositionModeDual(); });
                    else
                        Dispatcher.Invoke(() => { ckbPostionModeSwitchBF.IsChecked = false; ShowPositionModeOneWay(); });
                }
                else
                {
                    Dispatcher.Invoke(() => { ShowPositionModeError(); });
                    ResultCheckAccountSettings.ResultMessage = result.ErrorMessage + StringTable.GetString17()
                                                                                   + ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                }
            }
            catch (Exception e)
            {
                Dispatcher.Invoke(() => { ckbPostionModeSwitchBF.IsChecked = false; ShowPositionModeError(); });

                ResultCheckAccountSettings.ResultMessage = e.Message + StringTable.GetString17()
                                                                     + ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
            }

            CheckPositionModeTimer.Close();
        }
    }
}
