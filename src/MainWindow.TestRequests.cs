/*
 * Button handlers that fetch exchange data and show the raw response text in ResultTxt: the
 * Binance handler replaces the message once, while the Phemex handler appends one labelled line
 * per request.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using TradeTable.Binance;
using TradeTable.Phemex;

namespace TradeTable;

/// <summary>
///     MainWindow.xaml에 대한 상호 작용 논리
/// </summary>
public partial class MainWindow : Window
{
    private async void OnBinanceBtnClick(object sender, RoutedEventArgs e)
    {
        var apiResponse = await BinanceCore.ExchangeInfoBFV1Async();

        // A null response leaves the previous message untouched.
        if (apiResponse != null) ResultTxt.ResultMessage = apiResponse.Content.ToString();
    }

    private async void OnPhemexBtnClick(object sender, RoutedEventArgs e)
    {
        decimal startTime = 1;
        decimal endTime = 1;
        decimal limit = 1;
        // Runs 100 requests as limit goes from 1 to 100; for example, the third pass is labelled
        // [14401S~14401S],0003.
        while (limit <= 100)
        {
            var apiResponse = await PhemexCore.apiGateway.GetTradeRecords("BTCUSDTM");

            if (apiResponse != null)
            {
                var output = apiResponse.Content.ToString();

                ResultTxt.ResultMessage += $"[{startTime}S~{endTime}S],{limit:0000}개 : " + $"[{output}]\n";
            }

            limit++;
            startTime += 7200;
            endTime += 7200;
        }
    }
}
