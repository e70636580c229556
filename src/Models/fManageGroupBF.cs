namespace TradeTable.Models
{
    /// <summary>
    /// Name of the ManageGroupBF flag that asks for the group's deletion.
    /// </summary>
    public static class fManageGroupBF
    {
        public const string fManageGroupBFDelete = nameof(ManageGroupBF.DeleteGroup);
    }
}
