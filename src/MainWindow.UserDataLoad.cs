/*
 * Loads a signed-in user's stored state into the window. LoadUserSessionAsync checks the profile
 * JSON and maps the user to a visitor number, which becomes the file suffix. It then restores or
 * creates an AES key and IV, wrapped with RSA under the job-title key container, fills the API key
 * fields and calls LoadDataAsync. LoadDataAsync decrypts each saved list with that key and IV,
 * binds it to its grid and attaches its change handler. BinancePostsListenKey requests a listen
 * key over REST and starts its timer on success, while GetRequest sends a bearer-token GET and
 * returns the reply as text.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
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
        /// Returns the response body whatever the status code, since the status is never checked.
        /// Any exception is turned into its ToString text, so a caller always gets a string and
        /// cannot tell a body from an error by type.
        /// </summary>
        private async Task<string> GetRequest(string uri, string token)
        {
            try
            {
                // A client is created and disposed on each call, so no connection state is shared
                // between requests.
                using (HttpClient client = new HttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri);

                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

                    HttpResponseMessage response = await client.SendAsync(request);

                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Fills the grids from the encrypted stores using the key and IV already set on AES, so it
        /// must run after LoadUserSessionAsync has prepared them. Each list is bound to its grid
        /// before its ListChanged handler is attached.
        /// </summary>
        private async Task LoadDataAsync()
        {
            try
            {
                // If this load throws, CryptoCoinSpreadList keeps whatever value it held before,
                // and that value is what gets bound below.
                CryptoCoinSpreadList = await fileIOService.LoadDataCryptoCoinSpreadListEncryptAsync(AES.Key, AES.IV);

                // The trimming runs before the ListChanged handler is attached after this block,
                // so these edits cannot reach BFMarketListBFcommand.
                foreach (CryptoCoinSpread ccs in CryptoCoinSpreadList)
                {
                    ccs.RatioSymbol1 = NumAuxMethods.TrimZeroFromEnd(ccs.RatioSymbol1);
                    ccs.RatioSymbol2 = NumAuxMethods.TrimZeroFromEnd(ccs.RatioSymbol2);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Db Load Error: " + ex.Message);
            }

            ActiveGroupsGrid.ItemsSource = CryptoCoinSpreadList;
            CryptoCoinSpreadList.ListChanged += BFMarketListBFcommand;

            // An empty list is set first so that a failed load still leaves a list to bind and
            // subscribe to.
            ActiveGroupSettingsBFList = new BindingList<GroupSettingsBF>();

            try
            {
                ActiveGroupSettingsBFList = await fileIOService.LoadDataActiveGroupSettingsBFListEncryptAsync(AES.Key, AES.IV);
            }
            catch (Exception ex)
            {

                MessageBox.Show("Db Load Error: " + ex.Message);
            }

            CheckOrdersGrid.ItemsSource = ActiveGroupSettingsBFList;
            // Subscribed before the trimming loop below, so any change notifications the items
            // raise while being trimmed reach this handler.
            ActiveGroupSettingsBFList.ListChanged += OnGroupListChangedScheduleSave;

            // This list is not loaded on its own: it starts empty here and is filled from the
            // groups' lines by the loop below.
            ActiveLineSettingBFList = new BindingList<LineSettingsBF>();
            DataGridAssets.ItemsSource = ActiveLineSettingBFList;
            ActiveLineSettingBFList.ListChanged += OnActiveLineChanged;

            ManageGroupBFList = new BindingList<ManageGroupBF>();
            DataGridActiveLines.ItemsSource = ManageGroupBFList;
            ManageGroupBFList.ListChanged += OnManageGroupListChanged;

            if (ActiveGroupSettingsBFList.Count > 0)
            {
                foreach (GroupSettingsBF gs in ActiveGroupSettingsBFList)
                {
                    gs.Ratio1 = NumAuxMethods.TrimZeroFromEnd(gs.Ratio1);
                    gs.Ratio2 = NumAuxMethods.TrimZeroFromEnd(gs.Ratio2);
                    gs.LotRatio = NumAuxMethods.TrimZeroFromEnd(gs.LotRatio);
                    gs.TakeProfit = NumAuxMethods.TrimZeroFromEnd(gs.TakeProfit);
                    gs.StartPrice = NumAuxMethods.TrimZeroFromEnd(gs.StartPrice);
                    gs.EndPrice = NumAuxMethods.TrimZeroFromEnd(gs.EndPrice);
                    gs.StopLoss = NumAuxMethods.TrimZeroFromEnd(gs.StopLoss);
                    gs.StepPrice = NumAuxMethods.TrimZeroFromEnd(gs.StepPrice);

                    // Rounded to two places with halves going away from zero before trimming, so
                    // 2.125 becomes 2.13 and -2.125 becomes -2.13.
                    gs.GroupPnL = NumAuxMethods.TrimZeroFromEnd(Math.Round(gs.GroupPnL, 2, MidpointRounding.AwayFromZero));

                    // Every line of every group is flattened into ActiveLineSettingBFList. Each
                    // Add fires OnActiveLineChanged because that handler is already attached, and
                    // the trims then change the same objects already in the list.
                    foreach (LineSettingsBF ls in gs.LineSettingsBFList)
                    {
                        ActiveLineSettingBFList.Add(ls);

                        ls.Qty1 = NumAuxMethods.TrimZeroFromEnd(ls.Qty1);
                        ls.Qty2 = NumAuxMethods.TrimZeroFromEnd(ls.Qty2);
                        ls.EntryPrice = NumAuxMethods.TrimZeroFromEnd(ls.EntryPrice);
                        ls.LineTakeProfit = NumAuxMethods.TrimZeroFromEnd(ls.LineTakeProfit);
                        ls.ActualStopLoss = NumAuxMethods.TrimZeroFromEnd(ls.ActualStopLoss);
                        ls.NextPriceIndex = NumAuxMethods.TrimZeroFromEnd(ls.NextPriceIndex);
                        ls.LineExpectedLoss = NumAuxMethods.TrimZeroFromEnd(ls.LineExpectedLoss);
                        ls.LineExpectedProfit = NumAuxMethods.TrimZeroFromEnd(ls.LineExpectedProfit);
                        ls.LinePnL = NumAuxMethods.TrimZeroFromEnd(ls.LinePnL);
                    }
                }

                // Manage rows are added only when at least one group was restored.
                AddManageGroupRows(ActiveGroupSettingsBFList, ManageGroupBFList);
            }

            // Fails is recreated with Detected false on every load, and the handler is attached
            // after that initial value is set.
            Fails = new TradingFails { Detected = false };
            Fails.PropertyChanged += OnFailsPropertyChanged;

            // Same empty fallback as the group list, so a failed load binds an empty list.
            UnpairedMistakeList = new BindingList<UnpairedMistake>();
            try
            {
                UnpairedMistakeList = await fileIOService.LoadUnpairedMistakeListEncryptAsync(AES.Key, AES.IV);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Db Load Error: " + ex.Message);
            }
            DataGridLines.ItemsSource = UnpairedMistakeList;
            UnpairedMistakeList.ListChanged += OnUnpairedMistakeListChanged;

            // Unlike the loads above, this one is synchronous and not wrapped in try, so a failure
            // here propagates out of LoadDataAsync to its caller.
            TestDataList = fileIOService.LoadTestDataListEncrypt(AES.Key, AES.IV);
            DataGridTestData.ItemsSource = TestDataList;
        }

        /// <summary>
        /// Being async void, this cannot be awaited, so every outcome is recorded in ListenKey and
        /// ResultTxt instead of being returned.
        /// </summary>
        private async void BinancePostsListenKey()
        {
            // Sets the wait marker 50 milliseconds past the current time before the request is
            // sent.
            Waiting.WaitingTime = BinanceCore.CurrentTimeInMilliseconds() + 50;

            try
            {
                RestResponse response = await BinanceCore.PostListenKeyBFforClientAsync(RestClientfapiV1);

                // Success needs both a successful response and the text listenKey in the body;
                // anything else clears ListenKey.
                if (response.IsSuccessful && response.Content.Contains("listenKey"))
                {
                    PostListenKeyBF content = JsonConvert.DeserializeObject<PostListenKeyBF>(response.Content);
                    ListenKey = content.ListenKey;
                    SetListenKeyTimerBF();

                    // Queued on the dispatcher without awaiting, so the balance text updates after
                    // this method has moved on.
                    Dispatcher.InvokeAsync(UpdateBalanceText);
                }
                else
                {
                    // The error is prepended, so the newest message sits at the top of
                    // ResultTxt.ResultMessage.
                    ListenKey = string.Empty; ResultTxt.ResultMessage = "BinancePostsListenKey: " + response.ErrorMessage + "\n" + ResultTxt.ResultMessage;
                }
            }
            catch (Exception ex)
            {
                ListenKey = string.Empty; ResultTxt.ResultMessage = "BinancePostsListenKey: " + ex.Message + "\n" + ResultTxt.ResultMessage;
            }
        }

        /// <summary>
        /// Without forceLogin, this restores an existing visitor's number and stored keys. With
        /// forceLogin, it registers the user as a new visitor, creates new AES key material and
        /// saves both before loading data.
        /// </summary>
        private async Task LoadUserSessionAsync(bool forceLogin)
        {
            MSGraphProp graphProp = new MSGraphProp();

            bool profileParsed = true;

            // When profileJson is blank, graphProp stays the default instance and is judged by the
            // test below.
            if (!string.IsNullOrWhiteSpace(profileJson))
            {
                try
                {
                    graphProp = JsonConvert.DeserializeObject<MSGraphProp>(profileJson);
                } catch (Exception) { profileParsed = false; }
            }

            // Leaves without any change when parsing failed, or when Upn or JobTitle is blank or
            // contains the text null or undefined.
            if (!profileParsed | graphProp == null || string.IsNullOrWhiteSpace(graphProp.Upn) || graphProp.Upn.Contains("null") || graphProp.Upn.Contains("undefined") |
                string.IsNullOrWhiteSpace(graphProp.JobTitle) || graphProp.JobTitle.Contains("null") || graphProp.JobTitle.Contains("undefined")) { return; }

            // JobTitle becomes the RSA key container name that unwraps every stored secret below.
            UPN = graphProp.Upn; KeyContainerName = graphProp.JobTitle;

            // Restore path: the Upn must equal the account that authenticated, and at least one
            // visitor must exist.
            if (graphProp.Upn == authResult.Account.Username && !forceLogin && visitors != null && visitors.Count > 0)
            {
                // Visitor names and numbers are stored RSA-encrypted under
                // visitorKeyContainerName, so each entry is decrypted to compare; the first
                // matching name wins.
                foreach (var visitor in visitors)
                {
                    string name = RSADecryptStrToStr(visitorKeyContainerName, visitor.Name);
                    string number = RSADecryptStrToStr(visitorKeyContainerName, visitor.Number);

                    if (name == graphProp.Upn)
                    {
                        visitorNumber = number;
                        break;
                    }
                }

                // The number matched to this user goes to fileIOService before any data set is
                // loaded. If no visitor matches, visitorNumber keeps its earlier value.
                fileIOService.FileSuffix = visitorNumber;

                string credentialsJson = string.Empty;

                // A failed read or parse is swallowed, leaving ApiCredentials as it was before
                // this call.
                try
                {
                    credentialsJson = await fileIOService.LoadDataSetBFAsync();
                }
                catch (Exception) { }

                if (!string.IsNullOrWhiteSpace(credentialsJson))
                {
                    try
                    {
                        ApiCredentials = JsonConvert.DeserializeObject<TPS>(credentialsJson);
                    } catch (Exception) { }
                }

                // A new Aes instance has a random key and IV. Each is replaced by its stored value
                // when present; otherwise it is kept and wrapped into ESK or ESV in memory only,
                // since this branch writes nothing back.
                AES = Aes.Create();

                if (!string.IsNullOrWhiteSpace(ApiCredentials.ESK))
                {
                    AES.Key = RSADecryptStrToBytes(KeyContainerName, ApiCredentials.ESK);
                }
                else
                {
                    ApiCredentials.ESK = RSAEncryptBytesToStr(KeyContainerName, AES.Key);
                }

                if (!string.IsNullOrWhiteSpace(ApiCredentials.ESV))
                {
                    AES.IV = RSADecryptStrToBytes(KeyContainerName, ApiCredentials.ESV);
                }
                else
                {
                    ApiCredentials.ESV = RSAEncryptBytesToStr(KeyContainerName, AES.IV);
                }


                // Each stored secret is unwrapped only when present. BFEPK and BFESK feed
                // BinanceCore and the input boxes, while LBFEPK and LBFESK fill the two labels.
                if (!string.IsNullOrWhiteSpace(ApiCredentials.BFEPK))
                {
                    BinancePublicKey = RSADecryptStrToStr(KeyContainerName, ApiCredentials.BFEPK);
                    BinanceCore.PublicKeyBF = BinancePublicKey;
                    ApiKeyBox.Text = BinancePublicKey;
                }

                if (!string.IsNullOrWhiteSpace(ApiCredentials.LBFEPK))
                {
                    LastBinancePublicKey = RSADecryptStrToStr(KeyContainerName, ApiCredentials.LBFEPK);
                    ConnectionLabel.Text = LastBinancePublicKey;
                }

                if (!string.IsNullOrWhiteSpace(ApiCredentials.BFESK))
                {
                    BinanceSecretKey = RSADecryptStrToStr(KeyContainerName, ApiCredentials.BFESK);
                    BinanceCore.SecretKeyBF = BinanceSecretKey;
                    PasswordBoxSecret.Password = BinanceSecretKey;
                }

                if (!string.IsNullOrWhiteSpace(ApiCredentials.LBFESK))
                {
                    LastBinanceSecretKey = RSADecryptStrToStr(KeyContainerName, ApiCredentials.LBFESK);
                    LoginStatusLabel.Text = LastBinanceSecretKey;
                }

                MenuExitItem.Visibility = Visibility.Collapsed; MenuAboutItem.Visibility = Visibility.Visible; IsSignedIn = true;
                PanelStatus.Visibility = Visibility.Visible;

                // The account connects only when both keys were restored, and this happens before
                // LoadDataAsync runs.
                if (!string.IsNullOrWhiteSpace(BinancePublicKey) && !string.IsNullOrWhiteSpace(BinanceSecretKey))
                {
                    await ConnectToAccountBFcommand();
                }

                // Runs after AES is set, because every list is decrypted with AES.Key and AES.IV.
                await LoadDataAsync();
                credentialsJson = null;
            }
            else if (graphProp.Upn == authResult.Account.Username & forceLogin)
            {
                // Registration path: if visitors is null, nothing below runs and the user is not
                // signed in.
                if (visitors != null && visitors.Count > 0)
                {
                    // The new number is one above the highest stored, so numbers 0, 3 and 1 give
                    // 4. Numbers that fail to parse count as 0.
                    int highestNumber = 0;
                    foreach (var visitor in visitors)
                    {
                        string name = RSADecryptStrToStr(visitorKeyContainerName, visitor.Name);
                        int.TryParse(RSADecryptStrToStr(visitorKeyContainerName, visitor.Number), out int numberOut);

                        if (numberOut > highestNumber)
                            highestNumber = numberOut;
                    }

                    // Appended whether or not this user already has an entry.
                    visitors.Add(new Visitor { Name = RSAEncryptStrToStr(visitorKeyContainerName, authResult.Account.Username), Number = RSAEncryptStrToStr(visitorKeyContainerName, (++highestNumber).ToString()) });
                }

                // This can only be true when the list was empty on entry, because the block above
                // just added to a non-empty list; the first visitor gets number 0.
                if (visitors != null && visitors.Count == 0)
                {
                    visitors.Add(new Visitor { Name = RSAEncryptStrToStr(visitorKeyContainerName, authResult.Account.Username), Number = RSAEncryptStrToStr(visitorKeyContainerName, 0.ToString()) });
                }

                if (visitors != null && visitors.Count > 0)
                {
                    // There is no break here, so the last entry with this name wins. The entry
                    // just appended is last, so visitorNumber gets the new number.
                    foreach (var visitor in visitors)
                    {
                        string name = RSADecryptStrToStr(visitorKeyContainerName, visitor.Name);
                        string number = RSADecryptStrToStr(visitorKeyContainerName, visitor.Number);

                        if (name == graphProp.Upn)
                        {
                            visitorNumber = number;
                        }
                    }

                    fileIOService.FileSuffix = visitorNumber;

                    // The visitor list, including the new entry, is written back.
                    string visitorsJson = JsonConvert.SerializeObject(visitors);
                    await fileIOService.SaveVisitorsAsync(visitorsJson);

                    MenuExitItem.Visibility = Visibility.Collapsed; MenuAboutItem.Visibility = Visibility.Visible; IsSignedIn = true;
                    PanelStatus.Visibility = Visibility.Visible;

                    // A fresh AES key and IV are made every time this path runs, wrapped with the
                    // job-title container and saved. LoadDataAsync then decrypts with these new
                    // values.
                    AES = Aes.Create();
                    ApiCredentials.ESK = RSAEncryptBytesToStr(KeyContainerName, AES.Key);
                    ApiCredentials.ESV = RSAEncryptBytesToStr(KeyContainerName, AES.IV);

                    string credentialsJson = JsonConvert.SerializeObject(ApiCredentials);

                    try
                    {
                        await fileIOService.SaveDataSetBFAsync(credentialsJson);
                    }
                    catch (Exception ex)
                    {
                        // A failed save is only reported, and the session continues with the keys
                        // held in memory.
                        MessageBox.Show(ex.Message);
                    }

                    await LoadDataAsync();
                }
            }
        }
    }
}
