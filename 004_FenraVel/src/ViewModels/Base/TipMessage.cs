/*
 * Holds one tip's title and text, plus a flag set once it has been shown.
 */
namespace FenraVel.ViewModels.Base
{
    internal class TipMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool Displayed { get; set; }

        public TipMessage(string title, string message)
        {
            Title = title;
            Message = message;
        }
    }
}
