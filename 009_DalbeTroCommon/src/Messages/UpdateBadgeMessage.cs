/*
 * A message that pairs a cBasePage with a new badge string. Both setters are private, so only the
 * constructor assigns them, and neither value is checked for null.
 */
using DalbeTro.Common.CustomControls.Base;
using System.Diagnostics.CodeAnalysis;

namespace DalbeTro.Common.Messages
{
    [ExcludeFromCodeCoverage]
    public class UpdateBadgeMessage
    {
        public cBasePage Page { get; private set; }
        public string NewBadgeValue { get; private set; }

        public UpdateBadgeMessage(cBasePage page, string newBadgeValue)
        {
            Page = page;
            NewBadgeValue = newBadgeValue;
        }
    }
}
