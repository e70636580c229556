using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TradeTable.Models;

namespace TradeTable.Services
{
    public static class ActiveGroupSettingsBFListServices
    {
        /// <summary>
        /// Removes the group, its lines from the active lines and its manage row. A group with a
        /// line in position or busy is kept, and the message says so.
        /// </summary>
        public static string DeleteGroup(int GroupId, BindingList<GroupSettingsBF> ActiveGroupSettingsBFList, BindingList<ManageGroupBF> ManageGroupBFList, BindingList<LineSettingsBF> ActiveLineSettingBFList)
        {
            GroupSettingsBF group = ActiveGroupSettingsBFList.FirstOrDefault(e => e.GroupId == GroupId);
            if (group != null && group.LineSettingsBFList.Any(e => e.InPosition || e.Busy))
            {
                return "Group " + GroupId + " has a line in position or busy and is kept";
            }

            ActiveGroupSettingsBFList.Remove(group);
            for (int i = ActiveLineSettingBFList.Count - 1; i >= 0; i--)
            {
                if (ActiveLineSettingBFList[i].Group == GroupId)
                {
                    ActiveLineSettingBFList.RemoveAt(i);
                }
            }
            for (int i = ManageGroupBFList.Count - 1; i >= 0; i--)
            {
                if (ManageGroupBFList[i].GroupId == GroupId)
                {
                    ManageGroupBFList.RemoveAt(i);
                }
            }
            return fMessage.fmDeletedGroup;
        }

        /// <summary>
        /// Orders the groups by GroupId and the active lines by their group, so the lines follow the
        /// groups. OrderBy is stable, so equal keys keep their current relative order.
        /// </summary>
        public static void SortActiveGroupSettingsBFList(BindingList<GroupSettingsBF> ActiveGroupSettingsBFList, BindingList<LineSettingsBF> ActiveLineSettingBFList)
        {
            List<GroupSettingsBF> sortedGroups = ActiveGroupSettingsBFList.OrderBy(e => e.GroupId).ToList();
            ActiveGroupSettingsBFList.Clear();
            foreach (var item in sortedGroups)
            {
                ActiveGroupSettingsBFList.Add(item);
            }
            List<LineSettingsBF> sortedLines = ActiveLineSettingBFList.OrderBy(e => e.Group).ToList();
            ActiveLineSettingBFList.Clear();
            foreach (var item in sortedLines)
            {
                ActiveLineSettingBFList.Add(item);
            }
        }
    }
}
