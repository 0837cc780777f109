// Stand-in for Xam.Plugin.HtmlLabel's HtmlLabel (not served here): a Label whose text is HTML.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
