/*
 * Menu item id paired with its integer rank.
 */
namespace FenraVel.Contracts.Services.Stores.ApplicationSettings
{
    public interface IMenuItemPart
    {
        ValidMenuItems MenuItemId { get; set; }

        int Rank { get; set; }
    }
}
