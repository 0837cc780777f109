using Xamarin.Forms;

namespace DalbeTro.Helpers
{
    public static class UIHelpers
    {
        /// <summary>
        /// Wraps a layout in a grid that draws the named image behind it.
        /// </summary>
        public static Grid CreateNewLayoutWithImageAsBackImage(View layout, string imageFile, Aspect aspect)
        {
            var grid = new Grid();
            grid.Children.Add(new Image { Source = ImageSource.FromFile(imageFile), Aspect = aspect });
            grid.Children.Add(layout);
            return grid;
        }
    }
}
