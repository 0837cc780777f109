/*
 * Immutable pair of a bundled background image path and the theme saved with it, used as one entry
 * in the image picker.
 */
using FenraVel.Models.Enums.Setting.Background;

namespace FenraVel.Common.PCL.ViewModels.Settings.Main.Parts
{
    public class ImageModel
    {
        public ImageModel(string relativeImagePath, BackgroundThemeEnum theme)
        {
            RelativeImagePath = relativeImagePath;
            Theme = theme;
        }

        public string RelativeImagePath { get; }
        public BackgroundThemeEnum Theme { get; }
    }
}
