namespace DalbeTro.Common.Resources.Converters
{
    /// <summary>
    /// The colour pages name the hex-string-to-colour conversion by this name.
    /// </summary>
    public class StringToColorConverter : ColorAsHexToColorConverter
    {
    }
}
