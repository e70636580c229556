/*
 * Brings enabled futures rows to the requested leverage and the table's target margin type,
 * sending at most one change request per call. A scan picks the first enabled row that needs
 * either change. The request result updates that row in FuturesSettingsList, and any error is
 * prepended to ResultCheckAccountSettings with the row's symbol. A pass that tries a request
 * returns early. ChangeLeverageTimer is closed and StopActionsToChangAccountSettings lowered only
 * when no enabled row needs anything.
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
        private async void BFChangeLeverageAndMarginTypeBFcommand()
        {
            // errSymbol and errSymbol2 hold the row picked for the leverage and margin requests;
            // the flags live outside the loop, but the loop stops as soon as either is set.
            var errSymbol = string.Empty;
            var errSymbol2 = string.Empty;
            var isLeverage = false;
            var isMarginType = false;

            foreach (var futuresSetting in FuturesSettingsList)
            {
                if (futuresSetting.EnableSwitchBF == false) continue;

                //资产设置中的杠杆是否修改
                if (NewLeveregeBF > 0 && NewLeveregeBF <= 20 && futuresSetting.Leverage != NewLeveregeBF)
                {
                    // Only NewLeveregeBF from 1 to 20 can select a row; with 0 or 25, leverage
                    // never triggers a request and only margin type can.
                    errSymbol = futuresSetting.Symbol;
                    isLeverage = true;
                }

                //资产设置中的保证金模式是否修改
                if (futuresSetting.MarginType.ToLower() != StringTable.GetString247())
                {
                    // The row's margin type is lowercased before comparison with the table target,
                    // so a value differing only in case does not count as a change.
                    errSymbol2 = futuresSetting.Symbol;
                    isMarginType = true;
                }

                // Outcomes: both changes keep the row enabled and stop the scan, so this call
                // sends only leverage and a later call can still pick the row for margin type.
                // Margin type alone or leverage alone disables the row and stops. Neither moves on
                // to the next row.
                if (isLeverage && isMarginType) futuresSetting.EnableSwitchBF = true;

                if (!isLeverage && isMarginType) futuresSetting.EnableSwitchBF = false;

                if (isMarginType) break;

                if (isLeverage && !isMarginType)
                {
                    futuresSetting.EnableSwitchBF = false;
                    break;
                }
            }

            // 修改合约杠杆
            if (isLeverage)
            {
                try
                {
                    // On success, the row whose symbol matches the response gets the leverage the
                    // response reports, not NewLeveregeBF.
                    var result = await BinanceCore.ChangeLeverageBFforClientAsync(
                        errSymbol,
                        NewLeveregeBF,
                        RestClientfapiV1);


                    if (result.IsSuccessful)
                    {
                        var leverageSuccess =
                            JsonConvert.DeserializeObject<ChangeLeverageResponseBF>(result.Content);

                        foreach (var futuresSetting in FuturesSettingsList)
                        {
                            if (futuresSetting.Symbol != leverageSuccess.Symbol) continue;
                            futuresSetting.Leverage = leverageSuccess.Leverage;
                            break;
                        }
                    }
                    else
                    {
                        // A failed body is read as an error object whose Msg is prepended after
                        // the symbol; a thrown exception is reported the same way.
                        var errCodes = JsonConvert.DeserializeObject<ErrorCodesBF>(result.Content);
                        ResultCheckAccountSettings.ResultMessage = errSymbol + StringTable.GetString48() + errCodes.Msg
                                                                        + StringTable.GetString17() + ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                    }
                }
                catch (Exception e)
                {
                    ResultCheckAccountSettings.ResultMessage = errSymbol + StringTable.GetString48() + e.Message
                                                                    + StringTable.GetString17() + ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                }
            }

            // 修改合约保证金类型
            if (isMarginType && !isLeverage)
            {
                // Sent only when leverage is not pending, so a row needing both changes is handled
                // over separate calls.
                try
                {
                    var result = await BinanceCore.ChangeMarginTypeBFforClientAsync(
                        errSymbol2,
                        StringTable.GetString265(),
                        RestClientfapiV1);


                    if (result.IsSuccessful)
                    {
                        // The parsed response is not used; on success the row is marked with the
                        // table target, so the scan no longer picks it for margin type.
                        JsonConvert.DeserializeObject<ChangeMarginTypeResponseBF>(result.Content);

                        foreach (var futuresSetting in FuturesSettingsList)
                        {
                            if (futuresSetting.Symbol != errSymbol2) continue;
                            futuresSetting.MarginType = StringTable.GetString247();
                            break;
                        }
                    }
                    else
                    {
                        var errCodes = JsonConvert.DeserializeObject<ErrorCodesBF>(result.Content);
                        ResultCheckAccountSettings.ResultMessage = errSymbol2 + StringTable.GetString48() + errCodes.Msg
                                                                   + StringTable.GetString17() + ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                    }
                }
                catch (Exception e)
                {
                    ResultCheckAccountSettings.ResultMessage = errSymbol2 + StringTable.GetString48() + e.Message
                                                               + StringTable.GetString17() + ResultCheckAccountSettings.ResultMessage + StringTable.GetString17();
                }
            }

            // Any pass that selected a row returns here, whatever the request outcome, leaving
            // ChangeLeverageTimer open and the flag unchanged.
            if (isLeverage) return;
            if (isMarginType) return;

            ChangeLeverageTimer.Close();
            StopActionsToChangAccountSettings = false;
        }
    }
}
