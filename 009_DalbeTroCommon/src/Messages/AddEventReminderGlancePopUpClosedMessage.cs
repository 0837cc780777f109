/*
 * A message type with no fields or data, so its type alone is what a receiver can act on.
 */
using System.Diagnostics.CodeAnalysis;

namespace DalbeTro.Common.Messages
{
    [ExcludeFromCodeCoverage]
    public class AddEventReminderGlancePopUpClosedMessage
    {
        public AddEventReminderGlancePopUpClosedMessage()
        {
        }
    }
}
