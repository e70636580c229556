using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using Newtonsoft.Json;
using TradeTable.Binance;
using TradeTable.Models;
using TradeTable.Services;
using WebSocketSharp;

namespace TradeTable
{
    public partial class MainWindow
    {
        /// <summary>
        /// Closes the order that the mistake row at ChangeArgs.NewIndex names, for the window that
        /// holds the row.
        /// </summary>
        private sealed partial class AsyncOrderClosing
        {
            internal MainWindow Owner;
            internal ListChangedEventArgs ChangeArgs;
        }

        /// <summary>
        /// Takes one symbol's best bid and ask from the book-ticker stream into every enabled pair
        /// that trades it. Once both legs have been quoted since the stream connected, the pair's
        /// spreads follow from the sides a long trades: it opens buying leg 1 at the ask and selling
        /// leg 2 at the bid, and closes the other way. The active groups are then checked with
        /// them.
        /// </summary>
        private void OnSeveralFuturesMessage(object sender, MessageEventArgs e)
        {
            // The stream is opened with EmitOnPing, so its pings arrive here too.
            if (e.IsPing) return;

            BookTickerBF ticker = JsonConvert.DeserializeObject<BookTickerStreamBF>(e.Data).Data;

            Dispatcher.InvokeAsync(async () =>
            {
                foreach (CryptoCoinSpread pair in CryptoCoinSpreadList.ToList())
                {
                    if (!pair.Enable) continue;

                    if (pair.Symbol1.ToUpper() == ticker.Symbol)
                    {
                        pair.AskPriceSymbol1 = ticker.AskPrice;
                        pair.AskQtySymbol1 = ticker.AskQty;
                        pair.BidPriceSymbol1 = ticker.BidPrice;
                        pair.BidQtySymbol1 = ticker.BidQty;
                        pair.EventTimeSymbol1 = ticker.EventTime;
                    }
                    else if (pair.Symbol2.ToUpper() == ticker.Symbol)
                    {
                        pair.AskPriceSymbol2 = ticker.AskPrice;
                        pair.AskQtySymbol2 = ticker.AskQty;
                        pair.BidPriceSymbol2 = ticker.BidPrice;
                        pair.BidQtySymbol2 = ticker.BidQty;
                        pair.EventTimeSymbol2 = ticker.EventTime;
                    }
                    else continue;

                    // Legs saved with the list from an earlier session are not traded on.
                    if (pair.EventTimeSymbol1 < pair.LastTimeConnect || pair.EventTimeSymbol2 < pair.LastTimeConnect) continue;

                    pair.AskPriceSpread = pair.AskPriceSymbol1 * pair.RatioSymbol1 - pair.BidPriceSymbol2 * pair.RatioSymbol2;
                    pair.BidPriceSpread = pair.BidPriceSymbol1 * pair.RatioSymbol1 - pair.AskPriceSymbol2 * pair.RatioSymbol2;

                    string logBF = await PairTradingBFService.CheckActiveGroupAsync(ActiveGroupSettingsBFList, ManageGroupBFList, Fails, Waiting,
                        pair.Symbol1, pair.Symbol2, pair.AskPriceSpread, pair.BidPriceSpread,
                        pair.AskPriceSymbol1, pair.AskPriceSymbol2, pair.BidPriceSymbol1, pair.BidPriceSymbol2);
                    ResultTxt.ResultMessage = logBF + ResultTxt.ResultMessage;
                }
            });
        }

        /// <summary>
        /// Keeps the user data stream open; the listen-key timer calls it well inside the key's
        /// lifetime.
        /// </summary>
        private async void OnListenKeyTimedEvent(object sender, ElapsedEventArgs e)
        {
            if (!await BinanceCore.KeepAliveUserDataStreamBFAsync())
            {
                ResultTxt.ResultMessage = "BinanceKeepAliveListenKey: failed" + "\n" + ResultTxt.ResultMessage;
            }
        }

        /// <summary>
        /// Shows each symbol's leverage and margin type in its futures-settings row, keeps the open
        /// positions of the account in PositionBFList, which a leverage change spares, and rebuilds
        /// the position list shown.
        /// </summary>
        private void UpDateLeverageAndMarginTypeBFView(AccountInfoBFV2 accountInfo, List<PositionInfoBFV2> positionInfo)
        {
            PositionBFList.Clear();
            foreach (Position position in accountInfo.Positions)
            {
                FuturesSettings accountSettings = CreateFuturesSettings(position);
                foreach (FuturesSettings futuresSetting in FuturesSettingsList)
                {
                    if (GetSymbol(futuresSetting) == GetSymbol(accountSettings))
                    {
                        futuresSetting.Leverage = accountSettings.Leverage;
                        futuresSetting.MarginType = accountSettings.MarginType;
                    }
                }

                if (position.PositionAmt != decimal.Zero)
                {
                    PositionBFList.Add(new PositionBF
                    {
                        Symbol = position.Symbol,
                        PositionAmt = position.PositionAmt,
                        Leverage = position.Leverage,
                        Isolated = position.Isolated,
                        InitialMargin = position.InitialMargin,
                        MaintMargin = position.MaintMargin,
                        UnRealizedProfit = position.UnrealizedProfit
                    });
                }
            }

            RebuildPositionList(positionInfo);
        }
    }
}
