namespace DalbeTro.Pages.MilkBank.Parts
{
    /// <summary>
    /// What the inventory selection panel picks items for.
    /// </summary>
    public enum SelectInventoryPanelTypeEnum
    {
        ForTransfer,
        ForWithdrawal,
        BulkStock
    }
}
