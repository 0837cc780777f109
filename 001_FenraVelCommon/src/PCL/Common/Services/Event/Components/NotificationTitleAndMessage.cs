/*
 * Immutable-from-outside pair of the title and body text for one device notification.
 */
namespace FenraVel.Common.PCL.Common.Services.Event.Components
{
    public class NotificationTitleAndMessage
    {
        public NotificationTitleAndMessage(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
    }
}
