/*
 * Renumbers CryptoCoinSpreadList from the new item's index whenever an item is added; every other
 * kind of list change is ignored.
 */
using System;
using System.ComponentModel;
using TradeTable.Services;

namespace TradeTable
{
    public partial class MainWindow
    {
        public async void BFMarketListBFcommand(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case System.ComponentModel.ListChangedType.ItemAdded:
                    await BFCryptoCoinSpreadListServices.LineNumberingCCSLAsync(e.NewIndex, CryptoCoinSpreadList);
                    break;
            }
        }
    }
}
