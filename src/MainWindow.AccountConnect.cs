/*
 * Connects the window to the futures account and rebuilds the account-related UI from the
 * response. The account request either yields parsed info, which fills the labels, rebuilds
 * FuturesSettingsList and saves encrypted credential fields, or it yields null, which resets the
 * labels and credentials to failure values. Follow-up work runs only when both keys and both
 * labels equal the value the success branch writes. That work loads position info for the leverage
 * view, opens a listen key and starts the two mode-check timers. StopActionsToChangAccountSettings
 * is raised for the run and lowered at its end. Errors go to message boxes or are prepended to
 * result messages, so the newest reads first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Localization;
using Newtonsoft.Json;
using TradeTable.Binance;
using TradeTable.Models;

namespace TradeTable
{
    public partial class MainWindow
    {
        /// <summary>
        /// The result reflects only whether account info was parsed; position info and listen key
        /// failures are reported in messages but never turn a true result false.
        /// </summary>
        private async Task<bool> ConnectToAccountBFcommand()
        {
            // Raised before any await so BFFuturesDataGridOnLoading returns early instead of
            // starting a second connection while this one is waiting on the network.
            StopActionsToChangAccountSettings = true;
            var result = false;
            AccountInfoBFV2 accountInfo = null;
            // 获取账户
            try
            {
                // A response counts only when it succeeded and its content contains the table
                // marker string; anything else leaves accountInfo null and takes the failure
                // branch below.
                var accountInfoResult =
                    await BinanceCore.AccountInfoBFV2forClientAsync(RestClientfapiV2);
                if (accountInfoResult.IsSuccessful &&
                    accountInfoResult.Content.Contains(StringTable.GetString249()))
                {
                    accountInfo = JsonConvert.DeserializeObject<AccountInfoBFV2>(accountInfoResult.Content);
                }
                else //失败提示并取消
                {
                    // The new error text is placed before the old message with the table separator
                    // between them, so repeated failures stack newest first.
                    ResultTxt.ResultMessage = StringTable.GetString250() + accountInfoResult.ErrorMessage + StringTable.GetString17()
                                                                           + ResultTxt.ResultMessage;
                    accountInfo = null;
                }
            }
            catch (Exception e)
            {
                // Exceptions from the request or the JSON parse end on the same null path as a
                // failed response, after a message box.
                MessageBox.Show(StringTable.GetString266() + e.Message);
                accountInfo = null;
            }

            if (accountInfo != null)
            {
                //账户资产数据
                PositionModeLabel.Text = accountInfo.CanDeposit.ToString();
                AssetsModeLabel.Text = accountInfo.CanTrade.ToString();
                ApiKeyLabel.Text = accountInfo.CanWithdraw.ToString();
                SecretKeyLabel.Text = accountInfo.FeeTier.ToString();

                //资产管理中的API密钥连接颜色
                ConnectionLabel.Text = StringTable.GetString38();
                LoginStatusLabel.Text = StringTable.GetString38();

                //如果密钥验证通过则更新预储存数据
                LastBinancePublicKey = StringTable.GetString38();
                // Both keys and both labels get this one table value, and the gate further down
                // compares all four against it, so changing it here changes whether the follow-up
                // requests run.
                LastBinanceSecretKey = StringTable.GetString38();
                //把BinanceAPIKeyConnect类数据转为string数据，
                ApiCredentials.LBFEPK = RSAEncryptStrToStr(KeyContainerName, StringTable.GetString38());
                ApiCredentials.LBFESK = RSAEncryptStrToStr(KeyContainerName, StringTable.GetString38());

                // Serialized only after both fields are replaced, so the saved data carries the
                // freshly encrypted values.
                var newConSetData = JsonConvert.SerializeObject(ApiCredentials);

                // A failed save only shows a message; the connection still counts as successful
                // and the UI below is still revealed.
                try
                {
                    //保存密钥数据
                    await fileIOService.SaveDataSetBFAsync(newConSetData);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }

                //API密钥验证通过        
                SettingsTabItem.Visibility = Visibility.Visible;
                // These elements are made visible only on success; the failure branch leaves their
                // visibility as it was.
                BottomPanel.Visibility = Visibility.Visible;

                ConnectMenuItem.Visibility = Visibility.Visible;

                //更新合约持仓数据
                // The list is cleared and rebuilt, not merged, so rows for closed positions
                // are dropped.
                FuturesSettingsList.Clear();
                // An account without positions leaves the list empty after the clear above.
                if (accountInfo.Positions.Count() > 0)
                {
                    // The projection is ordered by symbol and enumerated once by the loop below,
                    // which numbers rows from 1 in sorted order: ETHUSDT, ADAUSDT, BTCUSDT become
                    // ADAUSDT 1, BTCUSDT 2, ETHUSDT 3. Margin type and position side come from
                    // fixed table strings, not from the position data.
                    var futuresSettings = accountInfo.Positions.Select(position => new FuturesSettings()
                    {
                        Symbol = position.Symbol,
                        InitialMargin = position.InitialMargin,
                        MaintMargin = position.MaintMargin,
                        UnrealizedProfit = position.UnrealizedProfit,
                        Leverage = position.Leverage,
                        MarginType = StringTable.GetString265(),
                        PositionSide = StringTable.GetString264(),
                        PositionSideConverter = position.Symbol + StringTable.GetString264()
                    }).OrderBy(x => x.Symbol);

                    var num = 1;
                    foreach (var item in futuresSettings)
                    {
                        item.Num = num;
                        num++;
                        FuturesSettingsList.Add(item);
                    }
                }

                result = true;
            }
            else
            {
                // Every label is overwritten with one table value, so no text from an earlier
                // successful connection stays on screen.
                PositionModeLabel.Text = StringTable.GetString55();
                AssetsModeLabel.Text = StringTable.GetString55();
                ApiKeyLabel.Text = StringTable.GetString55();
                SecretKeyLabel.Text = StringTable.GetString55();
                ConnectionLabel.Text = StringTable.GetString55();
                LoginStatusLabel.Text = StringTable.GetString55();

                // The keys are replaced and saved as well, so the stored credentials no longer
                // hold the values from a previous successful connection.
                LastBinancePublicKey = StringTable.GetString267();
                LastBinanceSecretKey = StringTable.GetString267();
                //把BinanceAPIKeyConnect类数据转为string数据，这些修改数据需要保存            
                ApiCredentials.LBFEPK = RSAEncryptStrToStr(KeyContainerName, StringTable.GetString267());
                ApiCredentials.LBFESK = RSAEncryptStrToStr(KeyContainerName, StringTable.GetString267());
                var newConSetData = JsonConvert.SerializeObject(ApiCredentials);

                try
                {
                    //保存密钥数据
                    await fileIOService.SaveDataSetBFAsync(newConSetData);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }

                StopActionsToChangAccountSettings = false;
            }

            // Queued on the dispatcher and not awaited, so the asset list refresh may run after
            // the requests below have started.
            if (accountInfo != null && accountInfo.Assets != null && accountInfo.Assets.Count() > 0)
            {
                //更新保证金数据
                Dispatcher.InvokeAsync(() => { RefreshAssetList(accountInfo); });

                result = true;
            }

            // Requires all four values to be non-blank and equal to what the success branch
            // writes; after the failure branch they hold other table values.
            if (!string.IsNullOrWhiteSpace(LastBinancePublicKey) &&
                !string.IsNullOrWhiteSpace(LastBinanceSecretKey) &&
                !string.IsNullOrWhiteSpace(ConnectionLabel.Text) &&
                !string.IsNullOrWhiteSpace(LoginStatusLabel.Text) &&
                LastBinancePublicKey == StringTable.GetString38() &&
                LastBinanceSecretKey == StringTable.GetString38() &&
                ConnectionLabel.Text == StringTable.GetString38() &&
                LoginStatusLabel.Text == StringTable.GetString38())
            {
                //获取合约持仓，用于杠杆计算器
                try
                {
                    // A failed response reports to ResultCheckAccountSettings, while an exception
                    // reports to ResultTxt.
                    var postResult =
                        await BinanceCore.GetPositionInfoBFV2forClientAsync(RestClientfapiV2);
                    if (postResult.IsSuccessful)
                    {
                        var positionInfo =
                            JsonConvert.DeserializeObject<List<PositionInfoBFV2>>(postResult.Content);
                        // Not awaited; the view update gets both the account info and the position
                        // list, and the listen key request starts without waiting for it.
                        Dispatcher.InvokeAsync(() => { UpDateLeverageAndMarginTypeBFView(accountInfo, positionInfo); });
                    }
                    else
                    {
                        ResultCheckAccountSettings.ResultMessage = StringTable.GetString251()
                                                                 + postResult.ErrorMessage + StringTable.GetString17() + ResultCheckAccountSettings.ResultMessage
                                                                 + StringTable.GetString17();
                    }
                }
                catch (Exception e)
                {
                    ResultTxt.ResultMessage = StringTable.GetString251() + e.Message + StringTable.GetString17()
                                                        + ResultTxt.ResultMessage;
                }

                // 获取 listenKey
                try
                {
                    var listenKeyResult =
                        await BinanceCore.PostListenKeyBFforClientAsync(RestClientfapiV1);
                    // The listen key is accepted only when the content contains its table marker;
                    // the timer and balance update start only then, and every failure or exception
                    // leaves ListenKey empty.
                    if (listenKeyResult.IsSuccessful &&
                        listenKeyResult.Content.Contains(StringTable.GetString268()))
                    {
                        var listenKeyBF = JsonConvert.DeserializeObject<PostListenKeyBF>(listenKeyResult.Content);
                        ListenKey = listenKeyBF.ListenKey;
                        SetListenKeyTimerBF();
                        Dispatcher.InvokeAsync(() => { UpdateBalanceText(); });
                    }
                    else
                    {
                        ListenKey = string.Empty;
                        ResultTxt.ResultMessage = StringTable.GetString269() + listenKeyResult.ErrorMessage + StringTable.GetString17()
                                                                             + ResultTxt.ResultMessage;
                    }
                }
                catch (Exception e)
                {
                    ListenKey = string.Empty;
                    ResultTxt.ResultMessage = StringTable.GetString269() + e.Message + StringTable.GetString17()
                                                          + ResultTxt.ResultMessage;
                }

                //检查合约持仓模式
                SetCheckPositionModeTimerBF(1000);

                //检查合约资产模式
                SetCheckMultiAssetModeTimerBF(2000);

                CheckServerTimeBF();
            }

            // Lowered here even if the mode-check timers have not fired yet;
            // BFCheckMultiAssetModeBFcommand lowers it again when it finishes.
            StopActionsToChangAccountSettings = false;

            return result;
        }
    }
}
