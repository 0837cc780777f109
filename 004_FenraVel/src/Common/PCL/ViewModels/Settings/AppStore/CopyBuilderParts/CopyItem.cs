/*
 * Holds one block of offer copy as plain settable properties: a copy type, HTML and a path,
 * question and answer HTML with a contact-button flag, and several review fields, with no behavior
 * of its own.
 */
namespace FenraVel.Common.PCL.ViewModels.Settings.AppStore.CopyBuilderParts
{
    public class CopyItem
    {
        public CopyTypeEnum Type { get; set; }

        public string Html { get; set; }

        public string Path { get; set; }

        public string QuestionHtml { get; set; }
        public string AnswerHtml { get; set; }
        public bool ShowContactUsButton { get; set; }

        public string ReviewIntroHtml { get; set; }
        public string ReviewTitle { get; set; }
        public string ReviewUserName { get; set; }
        public string ReviewShortBody { get; set; }
        public string ReviewBody { get; set; }
    }
}
