using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.Models.Setting
{
    /// <summary>
    /// Class that describes our known menu item parts and their rank. This is used for serialization.
    /// </summary>
    public class MenuItemPart : IMenuItemPart
    {
        /// <summary>
        /// Ranks are not checked for uniqueness or range here.
        /// </summary>
        public ValidMenuItems MenuItemId { get; set; }
        public int Rank { get; set; }
    }
}
