/*
 * Builds the main window of a trading client: the constructor creates the log-message objects and
 * REST clients, binds each bindable list to its grid, and wires the checkbox and button clicks.
 * The list-change handlers then react to edits made in those grids. Flags set on unpaired-mistake
 * rows either write to the log or queue order work on the dispatcher, group edits and deletions
 * start the save timer, and turning on a line's Steps flag prints its price paths.
 * OnFailsPropertyChanged scans every active line for legs where one side filled and the other did
 * not, and queues a mistake record for each such line. The handlers share the log objects and
 * SaveGroupTimerBF, and a save is started only while that timer is null or stopped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TradeTable.Services;
using System.Threading.Tasks;
using System.Timers;
using System.Linq;
using WebSocketSharp;
using TradeTable.Models;
using TradeTable.Binance;
using RestSharp;
using System.Security.Cryptography;
using System.Net.Http;
using Microsoft.Identity.Client;
using ResultMessage = TradeTable.Models.ResultMsg;
using System.Dynamic;
using Newtonsoft.Json;
using Localization;
using System.Collections.Concurrent;
using System.Threading;

namespace TradeTable
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields and properties
        public bool IsSignedIn = false;
        /// <summary>
        /// The profile endpoint, the key container of the visitor list and the scope list are read
        /// once, when the window is built.
        /// </summary>
        private readonly string endpointUrl = StringTable.GetString3();
        private readonly string visitorKeyContainerName = StringTable.GetString4();
        private readonly string[] authScopes = new string[] { StringTable.GetString5() };

        public TPS ApiCredentials = null;
        public byte[] ESKfield = null;
        public byte[] ESVfield = null;

        public string BinancePublicKey;
        public string BinanceSecretKey;
        public string LastBinancePublicKey;
        public string LastBinanceSecretKey;
        private AuthenticationResult authResult;
        private string profileJson;
        public string KeyContainerName;
        public string UPN;
        private List<Visitor> visitors;
        private string visitorNumber;
        private bool listsSavedOnSignOut;
        public bool StopActionsToChangAccountSettings = false;
        public string ListenKey;
        public ResultMessage ResultTxt;
        public ResultMessage ResultCheckAccountSettings;
        public ResultMessage ResultGen;
        public WaitTime Waiting;

        public System.Timers.Timer ListenKeyTimerBF;
        public System.Timers.Timer AccInfoTimerBF;
        /// <summary>
        /// SaveGroupTimerBF is set by SetTimerSaveGroupBF. Every handler here treats a null timer
        /// and a stopped timer alike as "no save pending", so a burst of edits starts at most one
        /// new save while the timer is enabled.
        /// </summary>
        public System.Timers.Timer SaveGroupTimerBF;
        private System.Timers.Timer CheckPositionModeTimer;
        private System.Timers.Timer CheckMultiAssetModeTimer;
        private System.Timers.Timer ChangeLeverageTimer;

        public FileIOService fileIOService;

        /// <summary>
        /// OnUnpairedMistakeListChanged looks rows up by the event's NewIndex, so it must be
        /// attached to this same list instance.
        /// </summary>
        public BindingList<UnpairedMistake> UnpairedMistakeList;
        public BindingList<ErrSinglePosition> ErrSinglePositionList;
        public TradingFails Fails;
        public BindingList<CryptoCoinSpread> CryptoCoinSpreadList;

        public WebSocket WsSeveralFut;
        public WebSocket WsUserDataBF;

        public int NewLeveregeBF;

        public BindingList<AssetBF> AssetBFList;
        public BindingList<PositionBF> PositionBFList;
        public BindingList<PositionsOneWayBF> PositionsOneWayBFList;
        public BindingList<FuturesSettings> FuturesSettingsList;

        /// <summary>
        /// OnManageGroupListChanged looks rows up by index in this list, so the grid rows and the
        /// list must stay in the same order.
        /// </summary>
        public BindingList<ManageGroupBF> ManageGroupBFList;
        public GroupSettingsBF NewGroup;
        public BindingList<GroupSettingsBF> TestGroupSettingsBFList;
        public BindingList<LineSettingsBF> GenLineSettingBFList;
        /// <summary>
        /// Passed together with ActiveLineSettingBFList to the delete and sort services, so the two
        /// lists are expected to change in step.
        /// </summary>
        public BindingList<GroupSettingsBF> ActiveGroupSettingsBFList;
        public BindingList<LineSettingsBF> ActiveLineSettingBFList;


        public BindingList<TestData> TestDataList;

        public Aes AES;

        /// <summary>
        /// This field is static, so every MainWindow that is constructed replaces the client shared
        /// by all instances; RestClientfapiV2 is per window.
        /// </summary>
        public static RestClient RestClientfapiV1;

        public RestClient RestClientfapiV2;

        #endregion

        #region Startup Logic

        public MainWindow()
        {
            // The named controls (LogTabItem, AssetBFGrid, the check boxes and so on) are null
            // until InitializeComponent runs, so every line below depends on it running first.
            InitializeComponent();

            ResultTxt = new ResultMessage();
            ResultCheckAccountSettings = new ResultMessage();
            ResultGen = new ResultMessage();
            // Each tab binds to its own message object, so assigning ResultMessage on ResultTxt,
            // ResultCheckAccountSettings or ResultGen updates only that tab's text.
            LogTabItem.DataContext = ResultTxt;
            SettingsTabItem.DataContext = ResultCheckAccountSettings;
            GridTest.DataContext = ResultGen;

            // A deadline that has already passed, so the timers that wait on it can run at once.
            Waiting = new WaitTime { WaitingTime = BinanceCore.CurrentTimeInMilliseconds() };
            fileIOService = new FileIOService();
            ApiCredentials = new TPS();
            // Both clients take their base addresses from BinanceCore; requests built elsewhere
            // only need a relative path.
            RestClientfapiV1 = new RestClient(BinanceCore.UrlBFV1);
            RestClientfapiV2 = new RestClient(BinanceCore.UrlBFV2);

            // Each list is bound as ItemsSource before its ListChanged handler is attached. The
            // handlers below treat ItemChanged as an edit made in the grid.
            AssetBFList = new BindingList<AssetBF>();
            AssetBFGrid.ItemsSource = AssetBFList;
            AssetBFList.ListChanged += OnAssetListChanged;
            PositionBFList = new BindingList<PositionBF>();
            PositionsOneWayBFList = new BindingList<PositionsOneWayBF>();
            DataGridPositions.ItemsSource = PositionsOneWayBFList;
            FuturesSettingsList = new BindingList<FuturesSettings>();
            DataGridGroups.ItemsSource = FuturesSettingsList;
            FuturesSettingsList.ListChanged += OnFuturesSettingsListChanged;
            CryptoCoinSpreadList = new BindingList<CryptoCoinSpread>();
            TestGroupSettingsBFList = new BindingList<GroupSettingsBF>();
            DataGridActiveGroups.ItemsSource = TestGroupSettingsBFList;
            GenLineSettingBFList = new BindingList<LineSettingsBF>();
            DataGridTestLines.ItemsSource = GenLineSettingBFList;
            GenLineSettingBFList.ListChanged += OnGenLineChanged;
            TestDataList = new BindingList<TestData>();
            DataGridTestData.ItemsSource = TestDataList;

            // Click, unlike Checked and Unchecked, is raised only by the user, after the box has
            // already toggled; the mode checks set the boxes without asking for a change.
            ckbPostionModeSwitchBF.Click += (sender, e) => ChangePositionModeBF();
            ckbAssetModeSwitchBF.Click += (sender, e) => ChangeMultiAssetsModeBF();
            ButtonTestRun.Click += (sender, e) => PostMarketBatchTestExAsync();
            ButtonTestReset.Click += (sender, e) => RunTestData();
        }

        /// <summary>
        /// Replaces the box text with the signed-in account's user name and the token expiry
        /// converted to local time. A null result leaves the box empty.
        /// </summary>
        private void ShowAuthResult(AuthenticationResult result)
        {
            MinQtyBox.Text = String.Empty;
            if (result != null)
            {
                MinQtyBox.Text += "Username: " + result.Account.Username + Environment.NewLine;
                MinQtyBox.Text += string.Format("Token Expires: {0}", result.ExpiresOn.ToLocalTime()) + Environment.NewLine;
            }
        }

        /// <summary>
        /// Sends a GET with a Bearer authorization header and returns the response body as text.
        /// The status code is not checked, so an error response body is returned in the same way as
        /// a successful one.
        /// </summary>
        public async Task<string> GetHttpContentWithToken(string url, string token)
        {
            // The using declarations dispose the client, request and response when the method
            // returns, which is after the body has been read.
            using var httpClient = new System.Net.Http.HttpClient();
            using var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
            req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            using var response = await httpClient.SendAsync(req);
            return await response.Content.ReadAsStringAsync();
        }

        #endregion

        #region Constant update to groups and active lines
        /// <summary>
        /// Runs only while Fails reports Detected and at least one active group exists, and it
        /// rescans every line on each property change of Fails. Legs are matched with Contains, so
        /// any status text that contains the filled marker counts as filled.
        /// </summary>
        private void OnFailsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.Fails != null && this.Fails.Detected == true && this.ActiveGroupSettingsBFList.Count() > 0)
            {
                foreach (var ActualGroupSettings in ActiveGroupSettingsBFList)
                {
                    if (ActualGroupSettings.LineSettingsBFList.Count() > 0)
                    {
                        foreach (var ActualLineSettings in ActualGroupSettings.LineSettingsBFList)
                        {
                            // Lines with a blank open status on either leg are skipped entirely,
                            // so their close statuses are never examined either.
                            if (ActualLineSettings != null && !string.IsNullOrWhiteSpace(ActualLineSettings.OpenOrderStatus1) && !string.IsNullOrWhiteSpace(ActualLineSettings.OpenOrderStatus2))
                            {
                                if (ActualLineSettings.OpenOrderStatus1.Contains(fMessage.fmTFilled) && ActualLineSettings.OpenOrderStatus2.Contains(fMessage.fmTFilled) == false)
                                {
                                    // Open leg 1 reported filled but leg 2 did not: record the
                                    // line as an unpaired mistake with leg 1's fill. The call is
                                    // queued on the dispatcher, so this loop never waits for it to
                                    // finish.
                                    Dispatcher.InvokeAsync(() => AddOpenMistakeWithAutoFirst(ActualGroupSettings, ActualLineSettings));
                                }

                                if (ActualLineSettings.OpenOrderStatus1.Contains(fMessage.fmTFilled) == false && ActualLineSettings.OpenOrderStatus2.Contains(fMessage.fmTFilled))
                                {
                                    Dispatcher.InvokeAsync(() => AddOpenMistakeWithAutoSecond(ActualGroupSettings, ActualLineSettings));
                                }

                                // Both open legs filled is also recorded as a mistake here, with
                                // no fill details for either leg.
                                if (ActualLineSettings.OpenOrderStatus1.Contains(fMessage.fmTFilled) && ActualLineSettings.OpenOrderStatus2.Contains(fMessage.fmTFilled))
                                {
                                    Dispatcher.InvokeAsync(() => AddOpenMistakeSimple(ActualGroupSettings, ActualLineSettings));
                                }

                                // Close legs are checked only when both close statuses are present
                                // and neither open leg contains the filled marker. Example: open1
                                // "", open2 "" is skipped by the guard above, but open1 "NEW",
                                // open2 "NEW", close1 filled and close2 "NEW" queues
                                // AddCloseMistakeWithAutoFirst.
                                if (!string.IsNullOrWhiteSpace(ActualLineSettings.CloseOrderStatus1) && !string.IsNullOrWhiteSpace(ActualLineSettings.CloseOrderStatus2) && ActualLineSettings.OpenOrderStatus1.Contains(fMessage.fmTFilled) == false && ActualLineSettings.OpenOrderStatus2.Contains(fMessage.fmTFilled) == false)
                                {
                                    if (ActualLineSettings.CloseOrderStatus1.Contains(fMessage.fmTFilled) && ActualLineSettings.CloseOrderStatus2.Contains(fMessage.fmTFilled) == false)
                                    {
                                        Dispatcher.InvokeAsync(() => AddCloseMistakeWithAutoFirst(ActualGroupSettings, ActualLineSettings));
                                    }

                                    if (ActualLineSettings.CloseOrderStatus1.Contains(fMessage.fmTFilled) == false && ActualLineSettings.CloseOrderStatus2.Contains(fMessage.fmTFilled))
                                    {
                                        Dispatcher.InvokeAsync(() => AddCloseMistakeWithAutoSecond(ActualGroupSettings, ActualLineSettings));
                                    }

                                    // Neither close leg filled, with neither open leg filled
                                    // either, is recorded without fill details as well.
                                    if (ActualLineSettings.CloseOrderStatus1.Contains(fMessage.fmTFilled) == false && ActualLineSettings.CloseOrderStatus2.Contains(fMessage.fmTFilled) == false)
                                    {
                                        Dispatcher.InvokeAsync(() => AddCloseMistakeSimple(ActualGroupSettings, ActualLineSettings));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to ItemChanged. Added, deleted and moved rows cause no action.
        /// </summary>
        private void OnUnpairedMistakeListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                case ListChangedType.ItemMoved:
                    break;
                case ListChangedType.ItemChanged:
                    // The property name is matched with Contains, while the leg statuses below are
                    // compared with ==, so only an exact filled status selects an open or close
                    // message. Each message is prepended, so the newest entry appears at the top
                    // of the log, and a trailing line break is added every time.
                    if (e.PropertyDescriptor.Name.Contains(fCSTrad.fError) && UnpairedMistakeList[e.NewIndex].ShowErrMsg == true)
                    {

                        // The first three cases are mutually exclusive on the two open statuses.
                        // When both legs are filled, a single entry carries the lines for both
                        // legs.
                        if (UnpairedMistakeList[e.NewIndex].OpenOrderStatus1 == fMessage.fmTFilled && UnpairedMistakeList[e.NewIndex].OpenOrderStatus2 != fMessage.fmTFilled)
                        {
                            ResultTxt.ResultMessage = $"UnpairedMistake1 {UnpairedMistakeList[e.NewIndex].Symbol1} in group {UnpairedMistakeList[e.NewIndex].GroupId} and line {UnpairedMistakeList[e.NewIndex].LineId} has error in open order {UnpairedMistakeList[e.NewIndex].OpenOrderId1}, expected price {UnpairedMistakeList[e.NewIndex].OpenExpectedPrice1} with codes response {UnpairedMistakeList[e.NewIndex].OpenCode1} and message {UnpairedMistakeList[e.NewIndex].OpenCodeMsg1}" + Environment.NewLine + ResultTxt.ResultMessage + Environment.NewLine;
                        }

                        if (UnpairedMistakeList[e.NewIndex].OpenOrderStatus2 == fMessage.fmTFilled && UnpairedMistakeList[e.NewIndex].OpenOrderStatus1 != fMessage.fmTFilled)
                        {
                            ResultTxt.ResultMessage = $"UnpairedMistake2 {UnpairedMistakeList[e.NewIndex].Symbol2} in group {UnpairedMistakeList[e.NewIndex].GroupId} and line {UnpairedMistakeList[e.NewIndex].LineId} has error in open order {UnpairedMistakeList[e.NewIndex].OpenOrderId2}, expected price {UnpairedMistakeList[e.NewIndex].OpenExpectedPrice2} with codes response {UnpairedMistakeList[e.NewIndex].OpenCode2} and message {UnpairedMistakeList[e.NewIndex].OpenCodeMsg2}" + Environment.NewLine + ResultTxt.ResultMessage + Environment.NewLine;
                        }

                        if (UnpairedMistakeList[e.NewIndex].OpenOrderStatus1 == fMessage.fmTFilled && UnpairedMistakeList[e.NewIndex].OpenOrderStatus2 == fMessage.fmTFilled)
                        {
                            ResultTxt.ResultMessage = $"UnpairedMistake1 {UnpairedMistakeList[e.NewIndex].Symbol1} in group {UnpairedMistakeList[e.NewIndex].GroupId} and line {UnpairedMistakeList[e.NewIndex].LineId} has error in open order {UnpairedMistakeList[e.NewIndex].OpenOrderId1}, expected price {UnpairedMistakeList[e.NewIndex].OpenExpectedPrice1} with codes response {UnpairedMistakeList[e.NewIndex].OpenCode1} and message {UnpairedMistakeList[e.NewIndex].OpenCodeMsg1}" + Environment.NewLine + $"UnpairedMistake2 {UnpairedMistakeList[e.NewIndex].Symbol2} in group {UnpairedMistakeList[e.NewIndex].GroupId} and line {UnpairedMistakeList[e.NewIndex].LineId} has error in open order {UnpairedMistakeList[e.NewIndex].OpenOrderId2}, expected price {UnpairedMistakeList[e.NewIndex].OpenExpectedPrice2} with codes response {UnpairedMistakeList[e.NewIndex].OpenCode2} and message {UnpairedMistakeList[e.NewIndex].OpenCodeMsg2}" + Environment.NewLine + ResultTxt.ResultMessage + Environment.NewLine;
                        }

                        // Close-order messages are written only when neither open leg is exactly
                        // filled, and they follow the same three cases for the close legs.
                        if (UnpairedMistakeList[e.NewIndex].OpenOrderStatus1 != fMessage.fmTFilled && UnpairedMistakeList[e.NewIndex].OpenOrderStatus2 != fMessage.fmTFilled)
                        {
                            if (UnpairedMistakeList[e.NewIndex].CloseOrderStatus1 == fMessage.fmTFilled && UnpairedMistakeList[e.NewIndex].CloseOrderStatus2 != fMessage.fmTFilled)
                            {
                                ResultTxt.ResultMessage = $"UnpairedMistake1 {UnpairedMistakeList[e.NewIndex].Symbol1} in group {UnpairedMistakeList[e.NewIndex].GroupId} and line {UnpairedMistakeList[e.NewIndex].LineId} has error in close order {UnpairedMistakeList[e.NewIndex].CloseOrderId1}, expected price {UnpairedMistakeList[e.NewIndex].CloseExpectedPrice1} with codes response {UnpairedMistakeList[e.NewIndex].CloseCode1} and message {UnpairedMistakeList[e.NewIndex].CloseCodeMsg1}" + Environment.NewLine + ResultTxt.ResultMessage + Environment.NewLine;
                            }

                            if (UnpairedMistakeList[e.NewIndex].CloseOrderStatus2 == fMessage.fmTFilled && UnpairedMistakeList[e.NewIndex].CloseOrderStatus1 != fMessage.fmTFilled)
                            {
                                ResultTxt.ResultMessage = $"UnpairedMistake2 {UnpairedMistakeList[e.NewIndex].Symbol2} in group {UnpairedMistakeList[e.NewIndex].GroupId} and line {UnpairedMistakeList[e.NewIndex].LineId} has error in close order {UnpairedMistakeList[e.NewIndex].CloseOrderId2}, expected price {UnpairedMistakeList[e.NewIndex].CloseExpectedPrice2} with codes response {UnpairedMistakeList[e.NewIndex].CloseCode2} and message {UnpairedMistakeList[e.NewIndex].CloseCodeMsg2}" + Environment.NewLine + ResultTxt.ResultMessage + Environment.NewLine;
                            }

                            if (UnpairedMistakeList[e.NewIndex].CloseOrderStatus1 == fMessage.fmTFilled && UnpairedMistakeList[e.NewIndex].CloseOrderStatus2 == fMessage.fmTFilled)
                            {
                                ResultTxt.ResultMessage = $"UnpairedMistake1 {UnpairedMistakeList[e.NewIndex].Symbol1} in group {UnpairedMistakeList[e.NewIndex].GroupId} and line {UnpairedMistakeList[e.NewIndex].LineId} has error in close order {UnpairedMistakeList[e.NewIndex].CloseOrderId1}, expected price {UnpairedMistakeList[e.NewIndex].CloseExpectedPrice1} with codes response {UnpairedMistakeList[e.NewIndex].CloseCode1} and message {UnpairedMistakeList[e.NewIndex].CloseCodeMsg1}" + Environment.NewLine + $"UnpairedMistake2 {UnpairedMistakeList[e.NewIndex].Symbol2} in group {UnpairedMistakeList[e.NewIndex].GroupId} and line {UnpairedMistakeList[e.NewIndex].LineId} has error in close order {UnpairedMistakeList[e.NewIndex].CloseOrderId2}, expected price {UnpairedMistakeList[e.NewIndex].CloseExpectedPrice2} with codes response {UnpairedMistakeList[e.NewIndex].CloseCode2} and message {UnpairedMistakeList[e.NewIndex].CloseCodeMsg2}" + Environment.NewLine + ResultTxt.ResultMessage + Environment.NewLine;
                            }
                        }
                    }

                    // These three checks are independent ifs rather than else branches. A property
                    // name that contains more than one marker, with the matching flags set, queues
                    // each of the actions.
                    if (e.PropertyDescriptor.Name.Contains(fCSTrad.fCheckOrder) && UnpairedMistakeList[e.NewIndex].CheckOrder == true)
                    {
                        // The queued work receives the event args rather than the row, so the row
                        // is found by its index at the time the work runs on the dispatcher.
                        Dispatcher.InvokeAsync(() => CheckUnpairedMistakeOrders(e));
                    }
                    if (e.PropertyDescriptor.Name.Contains(fCSTrad.fFix) && UnpairedMistakeList[e.NewIndex].FixLine == true)
                    {
                        Dispatcher.InvokeAsync(() => ClearResolvedMistake(e));
                    }
                    if (e.PropertyDescriptor.Name.Contains(fCSTrad.fByMarket) && UnpairedMistakeList[e.NewIndex].CloseByMarket == true)
                    {
                        // A new closing object is created for each request, with this window as
                        // Owner, and its async close is started from the dispatcher without
                        // waiting for it here.
                        Dispatcher.InvokeAsync(() => new AsyncOrderClosing { Owner = this, ChangeArgs = e }.CloseOrderAsync());
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Appends one manage row per group, copying the id, PnL, take profit and stop loss, with
        /// every action flag set to false. Existing rows are kept, so a second call adds a second
        /// row for each group. An empty source adds nothing.
        /// </summary>
        private void AddManageGroupRows(BindingList<GroupSettingsBF> GroupSettingsBFList, BindingList<ManageGroupBF> ManageGroupBFList)
        {
            if (GroupSettingsBFList.Count > 0)
            {
                foreach (var groupSettingsBF in GroupSettingsBFList)
                {
                    ManageGroupBFList.Add(new ManageGroupBF
                    {
                        GroupId = groupSettingsBF.GroupId,
                        PnL = groupSettingsBF.GroupPnL,
                        CloseAll = false,
                        NewGroupTakeProfit = groupSettingsBF.TakeProfit,
                        ChangeGroupTakeProfit = false,
                        NewGroupStopLoss = groupSettingsBF.StopLoss,
                        ChangeGroupStopLoss = false,
                        DisableLines = false
                    });
                }
            }
        }

        /// <summary>
        /// Only the DeleteGroup flag is handled. Other edits to manage rows are not saved from
        /// here.
        /// </summary>
        private void OnManageGroupListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                case ListChangedType.ItemMoved:
                    break;
                case ListChangedType.ItemChanged:
                    if (e.PropertyDescriptor.Name == fManageGroupBF.fManageGroupBFDelete && ManageGroupBFList[e.NewIndex].DeleteGroup == true)
                    {
                        string resDelete = ActiveGroupSettingsBFListServices.DeleteGroup(ManageGroupBFList[e.NewIndex].GroupId, ActiveGroupSettingsBFList, ManageGroupBFList, ActiveLineSettingBFList);
                        // A save is scheduled only when the service returns exactly the
                        // deleted-group message. Any other text, or a blank result, leaves the
                        // group files untouched.
                        if (!string.IsNullOrWhiteSpace(resDelete) && resDelete == fMessage.fmDeletedGroup)
                        {
                            // Together with the null check below, this starts the timer when no
                            // save is pending. A timer that is already running is left alone, so
                            // the earlier save still covers this change.
                            if (SaveGroupTimerBF != null && !SaveGroupTimerBF.Enabled)
                            {
                                SetTimerSaveGroupBF(150);
                            }

                            if (SaveGroupTimerBF == null)
                            {
                                SetTimerSaveGroupBF(150);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Re-sorts the backing list through the service on each Sorting event of the grid. The
        /// event is not marked handled, so the grid's own column sort still runs afterwards.
        /// </summary>
        private void OnManageGroupSorting(object sender, DataGridSortingEventArgs e)
        {
            ManageGroupBFListServices.SortManageGroupBFList(this.ManageGroupBFList);
        }

        /// <summary>
        /// Group additions and edits schedule a save. Deletions and moves do not schedule one here.
        /// </summary>
        private void OnGroupListChangedScheduleSave(object sender, ListChangedEventArgs e1)
        {
            switch (e1.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    if (SaveGroupTimerBF != null && !SaveGroupTimerBF.Enabled)
                    {
                        SetTimerSaveGroupBF(150);
                    }

                    if (SaveGroupTimerBF == null)
                    {
                        SetTimerSaveGroupBF(150);
                    }
                    break;
                case ListChangedType.ItemDeleted:
                case ListChangedType.ItemMoved:
                    break;
                case ListChangedType.ItemChanged:
                    if (SaveGroupTimerBF != null && !SaveGroupTimerBF.Enabled)
                    {
                        SetTimerSaveGroupBF(150);
                    }

                    if (SaveGroupTimerBF == null)
                    {
                        SetTimerSaveGroupBF(150);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The line list is passed in as well, so the service can keep lines ordered with their
        /// groups.
        /// </summary>
        private void OnActiveGroupSorting(object sender, DataGridSortingEventArgs e)
        {
            ActiveGroupSettingsBFListServices.SortActiveGroupSettingsBFList(ActiveGroupSettingsBFList, ActiveLineSettingBFList);
        }

        /// <summary>
        /// Only edits are handled. Setting Steps to true prints the line's paths, and an edit to
        /// any property other than Steps schedules a save, so toggling Steps in either direction
        /// never triggers a save.
        /// </summary>
        private void OnActiveLineChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                if (e.PropertyDescriptor.Name == fLinePathBF.Steps && ActiveLineSettingBFList[e.NewIndex].Steps == true)
                {
                    ReportLinePaths(e);
                }

                if (e.PropertyDescriptor.Name != fLinePathBF.Steps)
                {
                    if (SaveGroupTimerBF != null && !SaveGroupTimerBF.Enabled)
                    {
                        SetTimerSaveGroupBF(150);
                    }

                    if (SaveGroupTimerBF == null)
                    {
                        SetTimerSaveGroupBF(150);
                    }
                }
            }
        }

        /// <summary>
        /// Every row with the same Group and LineId as the changed row is reported, including that
        /// row itself, so duplicate rows print their paths more than once.
        /// </summary>
        private void ReportLinePaths(ListChangedEventArgs e)
        {
            foreach (var LineSettingsBF in ActiveLineSettingBFList)
            {
                if (LineSettingsBF.Group == ActiveLineSettingBFList[e.NewIndex].Group && LineSettingsBF.LineId == ActiveLineSettingBFList[e.NewIndex].LineId)
                {
                    foreach (var LinePathBF in LineSettingsBF.LinePathBFList)
                    {
                        // Each path is prepended, so the last path in LinePathBFList ends up on
                        // top. With paths A and B, the text becomes B, A, then the earlier log.
                        ResultTxt.ResultMessage = $"Line path {LinePathBF.LinePathId}; price index {LinePathBF.PriceIndex}; active price {LinePathBF.ActivationPrice}; stop loss {LinePathBF.StopLoss}" + Environment.NewLine + ResultTxt.ResultMessage;
                    }

                    ResultTxt.ResultMessage = $"Calculate line path group {fMessage.fmTxtTakeProfitWarning}, {fMessage.fmTxtTPDistributionWarning}, {fMessage.fmTxtStParStLossWarning}, {fMessage.fmTxtTestNetWarning}." + Environment.NewLine + ResultTxt.ResultMessage;
                    // The prefix is added without a line break, so it joins the warning header
                    // into one top line: "Group g line l changed Calculate line path group ...",
                    // followed by the paths.
                    ResultTxt.ResultMessage = $"Group {ActiveLineSettingBFList[e.NewIndex].Group} line {ActiveLineSettingBFList[e.NewIndex].LineId} changed {ResultTxt.ResultMessage}";
                }
            }
        }

        /// <summary>
        /// Mirrors ReportLinePaths for the test grid but writes to ResultGen, and it never
        /// schedules a save, since test lines are not part of the saved groups.
        /// </summary>
        private void OnGenLineChanged(object sender, ListChangedEventArgs e)
        {
            // All three conditions must hold: an edit, to Steps, leaving Steps true. Clearing
            // Steps prints nothing.
            if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor.Name == fLinePathBF.Steps && GenLineSettingBFList[e.NewIndex].Steps == true)
            {
                foreach (var LineSettingsBF in GenLineSettingBFList)
                {
                    if (LineSettingsBF.Group == GenLineSettingBFList[e.NewIndex].Group && LineSettingsBF.LineId == GenLineSettingBFList[e.NewIndex].LineId)
                    {
                        foreach (var LinePathBF in LineSettingsBF.LinePathBFList)
                        {
                            this.ResultGen.ResultMessage = $"Line path {LinePathBF.LinePathId}; price index {LinePathBF.PriceIndex}; active price {LinePathBF.ActivationPrice}; stop loss {LinePathBF.StopLoss}" + Environment.NewLine + this.ResultGen.ResultMessage;
                        }

                        this.ResultGen.ResultMessage = $"Calculate line path group {fMessage.fmTxtTakeProfitWarning}, {fMessage.fmTxtTPDistributionWarning}, {fMessage.fmTxtStParStLossWarning}, {fMessage.fmTxtTestNetWarning}." + Environment.NewLine + ResultGen.ResultMessage;
                        this.ResultGen.ResultMessage = $"Group {GenLineSettingBFList[e.NewIndex].Group} line {GenLineSettingBFList[e.NewIndex].LineId} changed {ResultGen.ResultMessage}";
                    }
                }
            }
        }

        private void OnAssetListChanged(object sender, ListChangedEventArgs e)
        {
        }

        private void OnFuturesSettingsListChanged(object sender, ListChangedEventArgs e)
        {
        }
        #endregion
    }
}
