/*
 * A message carrying one MainPageTabTypeEnum value, fixed at construction in a getter-only
 * property, that names the tab to switch to.
 */
using FenraVel.Common.PCL.Models.Enums.Setting;
using System.Diagnostics.CodeAnalysis;

namespace DalbeTro.Common.Messages
{
    [ExcludeFromCodeCoverage]
    public class SwitchMainPageTabMessage
    {
        public MainPageTabTypeEnum SwitchToTab { get; }

        public SwitchMainPageTabMessage(MainPageTabTypeEnum switchToTab)
        {
            SwitchToTab = switchToTab;
        }
    }
}
