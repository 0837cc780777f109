/*
 * Lets a type receive an appearing notification through one parameterless callback.
 */
namespace DalbeTro.Common.CustomControls.Base
{
    public interface IOnAppearing
    {
        void OnAppearing();
    }
}
