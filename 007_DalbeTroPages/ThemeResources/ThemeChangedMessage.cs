namespace DalbeTro.ThemeResources
{
    /// <summary>
    /// Sent when the app's theme has been applied, so views can refresh what they set in code.
    /// </summary>
    public class ThemeChangedMessage
    {
        public ThemeChangedMessage(ThemeEnum theme)
        {
            Theme = theme;
        }

        public ThemeEnum Theme { get; }
    }
}
