namespace TradeTable {
    
    
    public partial class MainWindow {
        
        /// <summary>
        /// Returns the lower-case symbols of every enabled pair whose two symbols both appear in
        /// futuresSettings (compared ignoring case). Each symbol is listed once, and they are
        /// joined with the GetString37 separator. As side effects it disables pairs with an unknown
        /// symbol and removes rows that lack a symbol. When futuresSettings is null or empty, or
        /// spreads is empty, no pair matches and the result is empty.
        /// </summary>
        private string BuildStreamNames(System.ComponentModel.BindingList<TradeTable.Models.FuturesSettings> futuresSettings, System.ComponentModel.BindingList<TradeTable.Models.CryptoCoinSpread> spreads) {
            System.Collections.Generic.List<string> symbols = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> uniqueSymbols = new System.Collections.Generic.List<string>();
            string streamNames = string.Empty;
            if (futuresSettings != null && spreads != null && futuresSettings.Count > 0 && spreads.Count > 0) {
                foreach (TradeTable.Models.CryptoCoinSpread spread in spreads) {
                    bool firstSymbolKnown = false;
                    bool secondSymbolKnown = false;
                    foreach (TradeTable.Models.FuturesSettings setting in futuresSettings) {
                        string settingSymbol = setting.Symbol.ToUpper();
                        if (!string.IsNullOrEmpty(spread.Symbol1) && spread.Enable && spread.Symbol1.ToUpper() == settingSymbol) {
                            firstSymbolKnown = true;
                        }
                        if (!string.IsNullOrEmpty(spread.Symbol2) && spread.Enable && spread.Symbol2.ToUpper() == settingSymbol) {
                            secondSymbolKnown = true;
                        }
                    }
                    if (firstSymbolKnown && secondSymbolKnown) {
                        if (spread.Symbol1 != null && spread.Symbol2 != null) {
                            symbols.Add(spread.Symbol1.ToLower());
                            symbols.Add(spread.Symbol2.ToLower());
                            spread.GoodRow = true;
                        }
                    } else if (spread.Symbol1 != null && spread.Symbol2 != null) {
                        // A pair with both symbols present ends disabled if one symbol is not in
                        // futuresSettings or the pair was already disabled. It stays in the list
                        // either way.
                        spread.Enable = false;
                    }
                }
            }
            // Pairs can share a symbol: aaa/bbb and bbb/ccc give aaa, bbb, bbb, ccc. This reduces
            // them to aaa, bbb, ccc in first-seen order.
            foreach (string symbol in symbols) {
                if (!uniqueSymbols.Contains(symbol)) {
                    uniqueSymbols.Add(symbol);
                }
            }
            if (uniqueSymbols.Count > 0) {
                foreach (string symbol in uniqueSymbols) {
                    streamNames = streamNames + symbol.ToLower() + Localization.StringTable.GetString37();
                }
                if (!string.IsNullOrEmpty(streamNames)) {
                    // Substring drops exactly one trailing character, so this relies on the
                    // GetString37 separator being one character long. Example: two 7-letter
                    // symbols give 16 characters before the cut and 15 after.
                    streamNames = streamNames.Substring(0, streamNames.Length - 1);
                }
            }
            // Runs backwards so RemoveAt does not shift rows not yet visited. GoodRow is set only
            // for rows with both symbols, so in effect every row with a null symbol is removed. A
            // row whose symbol is empty but not null is kept.
            for (int index = spreads.Count - 1; index >= 0; index--) {
                if (!spreads[index].GoodRow && (spreads[index].Symbol1 == null || spreads[index].Symbol2 == null)) {
                    spreads.RemoveAt(index);
                }
            }
            // GoodRow marks rows only for the length of this call, so clearing it lets the next
            // call start from false.
            foreach (TradeTable.Models.CryptoCoinSpread spread in spreads) {
                spread.GoodRow = false;
            }
            return streamNames;
        }
        
        /// <summary>
        /// Connects only when signed in and both stored Last keys equal the GetString38 value. If
        /// the count limits on the next line fail, nothing happens and the item stays checked with
        /// no message, because only the sign-in test has an else branch.
        /// </summary>
        private void OnConnectMenuItemChecked(object sender, System.Windows.RoutedEventArgs e) {
            if (IsSignedIn && LastBinancePublicKey == Localization.StringTable.GetString38() && LastBinanceSecretKey == Localization.StringTable.GetString38()) {
                // At most 5 pairs and 10 active groups. OnAddCryptoPairClick keeps to the same
                // 5-pair cap.
                if (FuturesSettingsList != null && FuturesSettingsList.Count > 0 && CryptoCoinSpreadList.Count > 0 && CryptoCoinSpreadList.Count <= 5 && ActiveGroupSettingsBFList.Count <= 10) {
                    string streamNames = BuildStreamNames(FuturesSettingsList, CryptoCoinSpreadList);
                    if (!string.IsNullOrWhiteSpace(streamNames)) {
                        try {
                            // ConnectToBinanceSeveralFuturesStream assigns WsSeveralFut before
                            // Connect, so after a throw the field holds an unconnected socket. The
                            // IsAlive test below keeps that case from stamping LastTimeConnect.
                            WsSeveralFut = ConnectToBinanceSeveralFuturesStream(streamNames);
                        } catch {
                            ConnectMenuItem.IsChecked = false;
                        }
                        if (WsSeveralFut != null && WsSeveralFut.IsAlive) {
                            try {
                                foreach (TradeTable.Models.CryptoCoinSpread spread in CryptoCoinSpreadList) {
                                    if (spread != null && spread.Enable) {
                                        spread.LastTimeConnect = TradeTable.Binance.BinanceCore.CurrentTimeInMilliseconds();
                                    }
                                }
                            } catch (System.Exception ex) {
                                System.Windows.MessageBox.Show(ex.Message);
                            }
                        }
                    } else {
                        ConnectMenuItem.IsChecked = false;
                        System.Windows.MessageBox.Show(Localization.StringTable.GetString39());
                    }
                    // Runs even when no stream names were built. A user data socket is opened only
                    // while none is held. OnUserDataSocketClosed clears the field so that a later
                    // check can open a new one.
                    if (WsUserDataBF == null && ListenKey != null) {
                        try {
                            WsUserDataBF = ConnectWebSocketUserDataStreamBF(ListenKey);
                        } catch (System.Exception ex) {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    }
                }
            } else {
                ConnectMenuItem.IsChecked = false;
                System.Windows.MessageBox.Show(Localization.StringTable.GetString40());
            }
        }
        
        private void OnSeveralFuturesClosing(object sender, System.Windows.RoutedEventArgs e) {
            if (WsSeveralFut != null && WsSeveralFut.IsAlive) {
                // Closing raises OnClose, and OnSeveralFuturesSocketClosed then unchecks the menu
                // item.
                WsSeveralFut.Close(WebSocketSharp.CloseStatusCode.Normal, Localization.StringTable.GetString41());
            }
        }
        
        private void OnPublicKeyTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            // Any edit unchecks Connect and overwrites LastBinancePublicKey, which the connect and
            // mode checks compare with the GetString38 value.
            ConnectMenuItem.IsChecked = false;
            BinancePublicKey = ApiKeyBox.Text.Trim();
            TradeTable.Binance.BinanceCore.PublicKeyBF = BinancePublicKey;
            LastBinancePublicKey = Localization.StringTable.GetString42();
            ConnectionLabel.Text = Localization.StringTable.GetString42();
            // PKCS#1 v1.5 padding takes 11 bytes of the block, so a 128-byte key (the size
            // RSADecryptStrToBytes reads back) fits at most 117 bytes of plain text. The test
            // counts characters of the untrimmed text, not UTF-8 bytes. A longer key is simply not
            // stored, though BinancePublicKey is still updated.
            if (ApiKeyBox.Text.Length <= 110) {
                ApiCredentials.BFEPK = RSAEncryptStrToStr(KeyContainerName, ApiKeyBox.Text);
                ApiCredentials.LBFEPK = RSAEncryptStrToStr(KeyContainerName, Localization.StringTable.GetString42());
            }
        }
        
        private void OnSecretKeyChanged(object sender, System.Windows.RoutedEventArgs e) {
            ConnectMenuItem.IsChecked = false;
            BinanceSecretKey = PasswordBoxSecret.Password.Trim();
            TradeTable.Binance.BinanceCore.SecretKeyBF = BinanceSecretKey;
            LastBinanceSecretKey = Localization.StringTable.GetString42();
            LoginStatusLabel.Text = Localization.StringTable.GetString42();
            // Same 110-character limit and storage rule as for the public key.
            if (PasswordBoxSecret.Password.Length <= 110) {
                ApiCredentials.BFESK = RSAEncryptStrToStr(KeyContainerName, PasswordBoxSecret.Password);
                ApiCredentials.LBFESK = RSAEncryptStrToStr(KeyContainerName, Localization.StringTable.GetString42());
            }
        }
        
        private void OnCryptoListSorting(object sender, System.Windows.Controls.DataGridSortingEventArgs e) {
            TradeTable.Services.BFCryptoCoinSpreadListServices.SortCryptoCoinSpreadList(CryptoCoinSpreadList);
        }
        
        private void OnCheckModesClick(object sender, System.Windows.RoutedEventArgs e) {
            // StopActionsToChangAccountSettings is set and not cleared here. While it is set,
            // SelectAllBFBtn_Click and OnSetLeverageClick return at once. The two one-shot checks
            // fire one and two seconds from now.
            if (LastBinancePublicKey == Localization.StringTable.GetString38() && LastBinanceSecretKey == Localization.StringTable.GetString38()) {
                StopActionsToChangAccountSettings = true;
                SetCheckPositionModeTimerBF(1000);
                SetCheckMultiAssetModeTimerBF(2000);
            }
        }
        
        public WebSocketSharp.WebSocket ConnectToBinanceSeveralFuturesStream(string streamNames) {
            WsSeveralFut = new WebSocketSharp.WebSocket(Localization.StringTable.GetString43() + streamNames);
            // Limits the socket to TLS 1.2. This has to be set before Connect to take effect.
            WsSeveralFut.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            WsSeveralFut.Connect();
            // Handlers are attached only after Connect returns, so any event raised before this
            // line reaches no handler here.
            WsSeveralFut.OnMessage += OnSeveralFuturesMessage;
            WsSeveralFut.OnClose += OnSeveralFuturesSocketClosed;
            // With EmitOnPing set, ping frames are also delivered through OnMessage, so
            // OnSeveralFuturesMessage receives them too.
            WsSeveralFut.EmitOnPing = true;
            return WsSeveralFut;
        }
        
        private void OnSeveralFuturesSocketClosed(object sender, WebSocketSharp.CloseEventArgs e) {
            // OnClose runs on a socket thread, while the menu item is a WPF control, so the change
            // is marshalled to the UI thread. Invoke blocks until it is done.
            Dispatcher.Invoke(() => ConnectMenuItem.IsChecked = false);
        }
        
        public WebSocketSharp.WebSocket ConnectWebSocketUserDataStreamBF(string ListenKey) {
            // The URL is GetString44 followed by the listen key. EmitOnPing is left off for this
            // socket.
            WsUserDataBF = new WebSocketSharp.WebSocket(Localization.StringTable.GetString44() + ListenKey);
            WsUserDataBF.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            WsUserDataBF.Connect();
            WsUserDataBF.OnMessage += WsUserDataBF_OnMessage;
            WsUserDataBF.OnClose += OnUserDataSocketClosed;
            return WsUserDataBF;
        }
        
        private void OnUserDataSocketClosed(object sender, WebSocketSharp.CloseEventArgs e) {
            // Clearing the field lets OnConnectMenuItemChecked open a new user data socket.
            WsUserDataBF = null;
        }
        
        public void WsUserDataBF_OnMessage(object sender, WebSocketSharp.MessageEventArgs e) {
            // A message containing GetString45 schedules an account refresh in 120 ms unless one
            // is still pending. Together the two tests create a timer when none exists or the last
            // one-shot has already fired, since AutoReset false turns Enabled off after firing.
            if (e.Data.Contains(Localization.StringTable.GetString45())) {
                if (AccInfoTimerBF != null && !AccInfoTimerBF.Enabled) {
                    SetAccInfoTimerBF(120);
                }
                if (AccInfoTimerBF == null) {
                    SetAccInfoTimerBF(120);
                }
            }
        }
        
        public void SetAccInfoTimerBF(int DelayTime) {
            // One-shot: Enabled true starts it now, and AutoReset false stops it after one
            // Elapsed. The field is replaced by a new timer on each call.
            AccInfoTimerBF = new System.Timers.Timer { Interval = DelayTime, AutoReset = false, Enabled = true };
            AccInfoTimerBF.Elapsed += OnAccInfoTimerBFElapsed;
        }
        
        public void SetListenKeyTimerBF() {
            // 3,000,000 ms is 50 minutes. AutoReset true repeats the event at that interval.
            ListenKeyTimerBF = new System.Timers.Timer(3000000);
            ListenKeyTimerBF.Elapsed += OnListenKeyTimedEvent;
            ListenKeyTimerBF.AutoReset = true;
            ListenKeyTimerBF.Enabled = true;
        }
        
        public void SetTimerSaveGroupBF(int DelayTime) {
            SaveGroupTimerBF = new System.Timers.Timer { Interval = DelayTime, AutoReset = false, Enabled = true };
            SaveGroupTimerBF.Elapsed += OnSaveGroupTimerElapsed;
        }
        
        private void OnSaveGroupTimerElapsed(object sender, System.Timers.ElapsedEventArgs e) {
            long now = TradeTable.Binance.BinanceCore.CurrentTimeInMilliseconds();
            // The save waits until the current time passes Waiting.WaitingTime. While Waiting is
            // null, its time is zero, or the time still lies ahead, a fresh 120 ms one-shot timer
            // is made and the check repeats.
            if (now > 0L && Waiting != null && Waiting.WaitingTime > 0L && now > Waiting.WaitingTime) {
                // WaitingTime is pushed 100 ms past now before saving, so another check against it
                // within that span finds the time not yet reached.
                Waiting.WaitingTime = TradeTable.Binance.BinanceCore.CurrentTimeInMilliseconds() + 100L;
                if (AES != null) {
                    try {
                        // If AES is null, nothing is saved and no timer is set again. A failed
                        // save is logged, the timer is left open, and no retry is scheduled.
                        fileIOService.SaveDataActiveGroupSettingsBFListEncrypt(ActiveGroupSettingsBFList, AES.Key, AES.IV);
                        SaveGroupTimerBF.Close();
                    } catch (System.Exception ex) {
                        ResultTxt.ResultMessage = Localization.StringTable.GetString17() + ex.Message;
                    }
                }
            } else {
                SetTimerSaveGroupBF(120);
            }
        }
        
        private void OnApplyTestGroupsClick(object sender, System.Windows.RoutedEventArgs e) {
            if (TestGroupSettingsBFList.Count > 0 && ActiveGroupSettingsBFList != null) {
                // Groups and their lines are copied into the active lists before the test list is
                // cleared below. Clearing it during this foreach would break the enumeration.
                foreach (TradeTable.Models.GroupSettingsBF group in TestGroupSettingsBFList) {
                    ActiveGroupSettingsBFList.Add(group);
                    foreach (TradeTable.Models.LineSettingsBF line in group.LineSettingsBFList) {
                        ActiveLineSettingBFList.Add(line);
                    }
                    // Each applied group gets a ManageGroupBF row with its PnL, take profit and
                    // stop loss, and with every action flag off.
                    ManageGroupBFList.Add(new TradeTable.Models.ManageGroupBF {
                        GroupId = group.GroupId,
                        PnL = group.GroupPnL,
                        CloseAll = false,
                        NewGroupTakeProfit = group.TakeProfit,
                        ChangeGroupTakeProfit = false,
                        NewGroupStopLoss = group.StopLoss,
                        ChangeGroupStopLoss = false,
                        DisableLines = false,
                        DeleteGroup = false
                    });
                }
                // Both lists are emptied backwards, one item at a time. GenLineSettingBFList is
                // cleared as well, though it is not read here.
                for (int index = GenLineSettingBFList.Count - 1; index >= 0; index--) {
                    GenLineSettingBFList.RemoveAt(index);
                }
                for (int index = TestGroupSettingsBFList.Count - 1; index >= 0; index--) {
                    TestGroupSettingsBFList.RemoveAt(index);
                }
            }
        }
        
        private void OnAddCryptoPairClick(object sender, System.Windows.RoutedEventArgs e) {
            bool firstSymbolValid = false;
            bool secondSymbolValid = false;
            bool firstRatioValid = false;
            bool secondRatioValid = false;
            string firstSymbol = string.Empty;
            string secondSymbol = string.Empty;
            decimal firstRatio = 0m;
            decimal secondRatio = 0m;
            // Invariant culture, with only surrounding whitespace and a decimal point allowed.
            // "0.5" and " 2 " parse; "1,5", "-1" and "1e3" do not.
            System.Globalization.NumberStyles ratioStyle = System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowDecimalPoint;
            // GroupNameBox holds the first symbol and OrderQtyBox the second. If either box is
            // blank, both symbols stay empty and both boxes are marked invalid.
            if (!string.IsNullOrWhiteSpace(GroupNameBox.Text) && !string.IsNullOrWhiteSpace(OrderQtyBox.Text)) {
                // Symbols are stored lower-case and matched against futuresSettings by lowering
                // both sides.
                firstSymbol = GroupNameBox.Text.Trim().ToLower();
                secondSymbol = OrderQtyBox.Text.Trim().ToLower();
            }
            if (FuturesSettingsList != null && FuturesSettingsList.Count > 0) {
                foreach (TradeTable.Models.FuturesSettings setting in FuturesSettingsList) {
                    string settingSymbol = setting.Symbol.ToLower();
                    if (!string.IsNullOrWhiteSpace(firstSymbol) && firstSymbol == settingSymbol) {
                        firstSymbolValid = true;
                    }
                    if (!string.IsNullOrWhiteSpace(secondSymbol) && secondSymbol == settingSymbol) {
                        secondSymbolValid = true;
                    }
                }
            }
            if (!firstSymbolValid) {
                GroupNameBox.Text = Localization.StringTable.GetString47();
            }
            if (!secondSymbolValid) {
                OrderQtyBox.Text = Localization.StringTable.GetString47();
            }
            decimal parsedFirst;
            // GroupSymbolBox gives the first ratio and OrderPriceBox the second. Each must parse
            // and be above zero.
            if (decimal.TryParse(GroupSymbolBox.Text, ratioStyle, System.Globalization.CultureInfo.InvariantCulture, out parsedFirst) && parsedFirst > 0m) {
                firstRatio = parsedFirst;
                firstRatioValid = true;
            } else {
                GroupSymbolBox.Text = Localization.StringTable.GetString47();
            }
            decimal parsedSecond;
            if (decimal.TryParse(OrderPriceBox.Text, ratioStyle, System.Globalization.CultureInfo.InvariantCulture, out parsedSecond) && parsedSecond > 0m) {
                secondRatio = parsedSecond;
                secondRatioValid = true;
            } else {
                OrderPriceBox.Text = Localization.StringTable.GetString47();
            }
            // All four inputs must be valid and fewer than 5 pairs listed. At the cap nothing is
            // added and no message is shown.
            if (firstSymbolValid && secondSymbolValid && firstRatioValid && secondRatioValid && CryptoCoinSpreadList.Count < 5) {
                // While connected, the item is unchecked, the pair is added and saved, and the
                // item is checked again. Checked is therefore raised anew with the new pair
                // already in the list.
                if (ConnectMenuItem.IsChecked) {
                    ConnectMenuItem.IsChecked = false;
                    CryptoCoinSpreadList.Add(new TradeTable.Models.CryptoCoinSpread {
                        Symbol1 = firstSymbol,
                        Symbol2 = secondSymbol,
                        RatioSymbol1 = TradeTable.Services.NumAuxMethods.TrimZeroFromEnd(firstRatio),
                        RatioSymbol2 = TradeTable.Services.NumAuxMethods.TrimZeroFromEnd(secondRatio),
                        Enable = true
                    });
                    if (AES != null) {
                        try {
                            fileIOService.SaveDataCryptoCoinSpreadListEncrypt(CryptoCoinSpreadList, AES.Key, AES.IV);
                        } catch (System.Exception ex) {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    }
                    ConnectMenuItem.IsChecked = true;
                    return;
                }
                CryptoCoinSpreadList.Add(new TradeTable.Models.CryptoCoinSpread {
                    Symbol1 = firstSymbol,
                    Symbol2 = secondSymbol,
                    RatioSymbol1 = TradeTable.Services.NumAuxMethods.TrimZeroFromEnd(firstRatio),
                    RatioSymbol2 = TradeTable.Services.NumAuxMethods.TrimZeroFromEnd(secondRatio),
                    Enable = true
                });
                if (AES != null) {
                    try {
                        fileIOService.SaveDataCryptoCoinSpreadListEncrypt(CryptoCoinSpreadList, AES.Key, AES.IV);
                    } catch (System.Exception ex) {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                }
            }
        }
        
        private void OnRemoveCryptoPairClick(object sender, System.Windows.RoutedEventArgs e) {
            int numId;
            // Only surrounding whitespace is allowed. Without AllowLeadingSign, a negative id
            // fails to parse and is handled like any other text.
            if (!string.IsNullOrWhiteSpace(NumIdTextBox.Text) && int.TryParse(NumIdTextBox.Text, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite, System.Globalization.CultureInfo.InvariantCulture, out numId)) {
                // Every row with this NumId is removed, backwards so indices stay valid, and the
                // list is saved after each removal. With no match, nothing changes and the box
                // keeps its text.
                for (int index = CryptoCoinSpreadList.Count - 1; index >= 0; index--) {
                    if (CryptoCoinSpreadList[index].NumId != numId) {
                        continue;
                    }
                    // While connected, the item is unchecked and checked again around each
                    // removal, so Checked is raised again without the removed row.
                    if (ConnectMenuItem.IsChecked) {
                        ConnectMenuItem.IsChecked = false;
                        CryptoCoinSpreadList.RemoveAt(index);
                        NumIdTextBox.Text = string.Empty;
                        if (AES != null) {
                            try {
                                fileIOService.SaveDataCryptoCoinSpreadListEncrypt(CryptoCoinSpreadList, AES.Key, AES.IV);
                            } catch (System.Exception ex) {
                                System.Windows.MessageBox.Show(ex.Message);
                            }
                        }
                        ConnectMenuItem.IsChecked = true;
                    } else {
                        CryptoCoinSpreadList.RemoveAt(index);
                        NumIdTextBox.Text = string.Empty;
                        if (AES != null) {
                            try {
                                fileIOService.SaveDataCryptoCoinSpreadListEncrypt(CryptoCoinSpreadList, AES.Key, AES.IV);
                            } catch (System.Exception ex) {
                                System.Windows.MessageBox.Show(ex.Message);
                            }
                        }
                    }
                }
                return;
            }
            // Blank input is cleared quietly. Any other unparsable input gets the GetString47
            // text.
            if (string.IsNullOrWhiteSpace(NumIdTextBox.Text)) {
                NumIdTextBox.Text = string.Empty;
                return;
            }
            NumIdTextBox.Text = Localization.StringTable.GetString47();
        }
        
        private void OnCheckAccountInfoClick(object sender, System.Windows.RoutedEventArgs e) {
            // Same rule as in WsUserDataBF_OnMessage: a timer is made only if none exists or the
            // last one has already fired.
            if (AccInfoTimerBF != null && !AccInfoTimerBF.Enabled) {
                SetAccInfoTimerBF(120);
            }
            if (AccInfoTimerBF == null) {
                SetAccInfoTimerBF(120);
            }
        }
        
        public string RSAEncryptStrToStr(string contName, string ToEncryptStr) {
            // UTF-8 bytes, so a non-ASCII character takes more than one byte of the RSA block.
            byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(ToEncryptStr);
            return RSAEncryptBytesToStr(contName, plainBytes);
        }
        
        public string RSADecryptStrToStr(string contName, string ToDecryptStr) {
            byte[] plainBytes = RSADecryptStrToBytes(contName, ToDecryptStr);
            return System.Text.Encoding.UTF8.GetString(plainBytes);
        }
        
        public string RSAEncryptBytesToStr(string contName, byte[] DataToEncrypt) {
            byte[] encrypted;
            string result = string.Empty;
            System.Security.Cryptography.CspParameters parameters = new System.Security.Cryptography.CspParameters();
            parameters.KeyContainerName = contName;
            // The key pair lives in the named key container. Encryption and decryption must use
            // the same contName, or decryption fails.
            using (System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(parameters)) {
                encrypted = rsa.Encrypt(DataToEncrypt, System.Security.Cryptography.RSAEncryptionPadding.Pkcs1);
            }
            // Each cipher byte becomes its decimal text followed by the GetString48 separator,
            // including after the last byte. RSADecryptStrToBytes splits on a space, so the two
            // round-trip only when that separator is a single space. Example: bytes 7 and 200 give
            // "7" and "200", each followed by the separator.
            foreach (byte value in encrypted) {
                result = result + value.ToString() + Localization.StringTable.GetString48();
            }
            return result;
        }
        
        public byte[] RSADecryptStrToBytes(string contName, string ToDecryptStr) {
            // The buffer is fixed at 128 bytes, the block size of a 1024-bit key, and Decrypt
            // needs the ciphertext to match the key size. A 128-byte ciphertext with its trailing
            // separator splits into 129 parts. The last part is empty, fails TryParse and is
            // skipped, so index 128 is never written. A part that fails to parse leaves a zero at
            // its index, and more than 128 parsable parts would index past the buffer.
            byte[] cipherBytes = new byte[128];
            string[] parts = ToDecryptStr.Split(new char[] { ' ' });
            for (int index = 0; index < parts.Length; index++) {
                byte value;
                if (byte.TryParse(parts[index], out value)) {
                    cipherBytes[index] = value;
                }
            }
            System.Security.Cryptography.CspParameters parameters = new System.Security.Cryptography.CspParameters();
            parameters.KeyContainerName = contName;
            using (System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(parameters)) {
                return rsa.Decrypt(cipherBytes, System.Security.Cryptography.RSAEncryptionPadding.Pkcs1);
            }
        }
        
        public void SetCheckMultiAssetModeTimerBF(int DelayTime) {
            CheckMultiAssetModeTimer = new System.Timers.Timer { Interval = DelayTime, AutoReset = false, Enabled = true };
            // One-shot: the check runs once, DelayTime ms from now, on a timer thread.
            CheckMultiAssetModeTimer.Elapsed += (sender, e) => BFCheckMultiAssetModeBFcommand();
        }
        
        public void SetCheckPositionModeTimerBF(int DelayTime) {
            CheckPositionModeTimer = new System.Timers.Timer { Interval = DelayTime, AutoReset = false, Enabled = true };
            CheckPositionModeTimer.Elapsed += (sender, e) => BFCheckPositionModeBFcommand();
        }
        
        public void SetChangeLeveregeTimerBF(int DelayTime) {
            // AutoReset true: the leverage and margin command runs every DelayTime ms until the
            // timer is stopped, and nothing here stops it.
            ChangeLeverageTimer = new System.Timers.Timer { Interval = DelayTime, AutoReset = true, Enabled = true };
            ChangeLeverageTimer.Elapsed += (sender, e) => BFChangeLeverageAndMarginTypeBFcommand();
        }
        
        public void SelectAllBFBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (StopActionsToChangAccountSettings) {
                return;
            }
            // A null entry counts as selected. If every setting is already selected, all are
            // cleared; otherwise all are selected. An empty list counts as all selected, so
            // nothing changes.
            bool allSelected = true;
            foreach (TradeTable.Models.FuturesSettings setting in FuturesSettingsList) {
                allSelected &= !(setting != null && !setting.AllSelectedBF);
            }
            foreach (TradeTable.Models.FuturesSettings setting in FuturesSettingsList) {
                if (setting == null) {
                    continue;
                }
                if (!allSelected) {
                    setting.EnableSwitchBF = true;
                    setting.AllSelectedBF = true;
                }
                if (allSelected) {
                    setting.EnableSwitchBF = false;
                    setting.AllSelectedBF = false;
                }
            }
        }
        
        private void OnSetLeverageClick(object sender, System.Windows.RoutedEventArgs e) {
            if (StopActionsToChangAccountSettings) {
                return;
            }
            // The flag is set before the input is checked, so it stays set even when the leverage
            // is rejected.
            StopActionsToChangAccountSettings = true;
            if (!string.IsNullOrWhiteSpace(LeverageTextBox.Text)) {
                int leverage;
                // Leverage must be 1 to 20 inclusive, written as digits with optional surrounding
                // whitespace. A rejected value leaves NewLeveregeBF unchanged, and the timer below
                // is still started.
                if (int.TryParse(LeverageTextBox.Text, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite, System.Globalization.CultureInfo.InvariantCulture, out leverage) && leverage > 0 && leverage <= 20) {
                    NewLeveregeBF = leverage;
                    LeverageTextBox.Text = Localization.StringTable.GetString49();
                } else {
                    LeverageTextBox.Text = Localization.StringTable.GetString49();
                    System.Windows.MessageBox.Show(Localization.StringTable.GetString50());
                }
            } else {
                NewLeveregeBF = -1;
            }
            // A setting whose Symbol equals a position's Symbol exactly, case included, gets
            // EnableSwitchBF false.
            if (PositionBFList.Count > 0 && FuturesSettingsList.Count > 0) {
                foreach (TradeTable.Models.PositionBF position in PositionBFList) {
                    foreach (TradeTable.Models.FuturesSettings setting in FuturesSettingsList) {
                        if (setting.Symbol == position.Symbol) {
                            setting.EnableSwitchBF = false;
                        }
                    }
                }
            }
            // Repeating 200 ms timer, as set up in SetChangeLeveregeTimerBF.
            SetChangeLeveregeTimerBF(200);
        }
    }
}
