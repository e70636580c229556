using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TradeTable.Models;

namespace TradeTable.Services
{
    /// <summary>
    /// The coin-pair counterparts of the plan numbering and sorting in BFTradingPlanListServices.
    /// </summary>
    public static class BFCryptoCoinSpreadListServices
    {
        public static Task LineNumberingCCSLAsync(int Num, BindingList<CryptoCoinSpread> CryptoCoinSpreadList)
        {
            return Task.Factory.StartNew(() =>
            {
                // A lone row always gets number 1. Otherwise only an unnumbered row (NumId 0) gets
                // its predecessor's number plus one.
                if (CryptoCoinSpreadList.Count != 1)
                {
                    if (CryptoCoinSpreadList[Num].NumId == 0)
                    {
                        CryptoCoinSpreadList[Num].NumId = CryptoCoinSpreadList[Num - 1].NumId + 1;
                    }
                }
                else
                {
                    CryptoCoinSpreadList[Num].NumId = 1;
                }
            });
        }

        public static void SortCryptoCoinSpreadList(BindingList<CryptoCoinSpread> CryptoCoinSpreadList)
        {
            List<CryptoCoinSpread> sortedList = CryptoCoinSpreadList.OrderBy(e => e.NumId).ToList();
            CryptoCoinSpreadList.Clear();
            foreach (var item in sortedList)
            {
                CryptoCoinSpreadList.Add(item);
            }
        }
    }
}
