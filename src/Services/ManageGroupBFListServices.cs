/*
 * Reorders the given BindingList in place by ascending GroupId by copying it, clearing it and
 * re-adding the items, so the same list instance gets the new order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TradeTable.Models;


namespace TradeTable.Services
{
    public static class ManageGroupBFListServices
    {
        public static void SortManageGroupBFList(BindingList<ManageGroupBF> ManageGroupBFList)
        {
            var tempList = new List<ManageGroupBF>(ManageGroupBFList.Count);
            foreach (var item in ManageGroupBFList)
            {
                tempList.Add(item);
            }
            // The OrderBy query runs over the copy, so clearing the original next does not empty
            // it; equal GroupIds keep their earlier relative order.
            var sortedList = tempList.OrderBy(e => e.GroupId);
            ManageGroupBFList.Clear();
            foreach (var item in sortedList)
            {
                ManageGroupBFList.Add(item);
            }
        }
    }
}
