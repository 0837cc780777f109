/*
 * Extends the HTML label renderer in two ways: it turns off the extra font padding on the text
 * view, and after any property change it removes newlines from the end of the rendered text while
 * keeping its spans.
 */
using System;
using Android.Content;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DalbeTro.Android.CustomRenderers
{
    public class cHtmlLabelRenderer : LabelHtml.Forms.Plugin.Droid.HtmlLabelRenderer
    {
        public cHtmlLabelRenderer(Context context) 
        : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            Control?.SetIncludeFontPadding(false);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The check comes after the base call, so it sees the text that the base has just set.
            base.OnElementPropertyChanged(sender, e);

            // Check if the text ends with new lines
            if (Control?.Text != null && Control.Text.EndsWith("\n"))
            {
                // Remove the trailing new lines and update the control
                Control.SetText(RemoveTrailingNewLines(Control.TextFormatted), global::Android.Widget.TextView.BufferType.Spannable);
            }
        }

        private static ISpanned RemoveTrailingNewLines(Java.Lang.ICharSequence text)
        {
            var spannableText = new SpannableStringBuilder(text);

            // Remove any trailing new lines
            int trimLength = 0;
            // Counts newlines backwards from the end and stops at the first other character. For
            // example "Hi\n\n" (length 4) gives trimLength 2 and becomes "Hi", while text made
            // only of newlines is cut to empty.
            for (int i = 1; i <= text.Length(); i++)
            {
                if ('\n'.Equals(text.CharAt(text.Length() - i)))
                {
                    trimLength++;
                }
                else
                {
                    break;
                }
            }

            if (trimLength > 0)
            {
                spannableText.Delete(text.Length() - trimLength, text.Length());
            }

            return spannableText;
        }
    }
}
