/*
 * Declares a settable Selected flag that an item exposes for selection.
 */
namespace FenraVel.Common.PCL.ViewModels.Base
{
    public interface ISelectableItem
    {
        bool Selected { get; set; }
    }
}
