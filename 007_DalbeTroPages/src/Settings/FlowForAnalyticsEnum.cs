namespace DalbeTro.Pages.Settings
{
    /// <summary>
    /// Which prompt opened the upgrade page, as reported to analytics.
    /// </summary>
    public enum FlowForAnalyticsEnum
    {
        InitialPrompt,
        FirstExpiredPrompt,
        SecondExpiredPrompt
    }
}
