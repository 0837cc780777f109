/*
 * Three view modes: selecting for transfer, selecting for withdrawal, or just viewing inventory.
 */
namespace FenraVel.Common.PCL.ViewModels.MilkBank
{
    public enum ViewTypeEnum
    {
        SelectForTransfer,
        SelectForWithdrawal,
        ViewInventory
    }
}
