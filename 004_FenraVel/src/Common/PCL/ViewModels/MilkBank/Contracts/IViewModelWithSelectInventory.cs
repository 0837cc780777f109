/*
 * Contract that lets shared inventory-selection code read a view model's chosen location and type
 * and reach its navigation service.
 */
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums.MilkBank;

namespace FenraVel.Common.PCL.ViewModels.MilkBank.Contracts
{
    public interface IViewModelWithSelectInventory
    {
        InventoryLocationEnum GetSelectInventoryLocation();
        InventoryTypeEnum SelectedInventoryType {get;}
        INavigationService NavigationService { get; }
    }
}
