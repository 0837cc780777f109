/*
 * A message that hands one IActivity to its receivers. The setter is private, so only the
 * constructor assigns it, and a null activity is stored as given.
 */
using FenraVel.Contracts.Models.Activity;
using System.Diagnostics.CodeAnalysis;

namespace DalbeTro.Common.Messages
{
    [ExcludeFromCodeCoverage]
    public class DisplayAddEventReminderSimplyMessage
    {
        public IActivity Activity { get; private set; }

        public DisplayAddEventReminderSimplyMessage(IActivity activity)
        {
            Activity = activity;
        }
    }
}
