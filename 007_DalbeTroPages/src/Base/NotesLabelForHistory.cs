/*
 * Shows a small caption above the text of the bound Comment property. The layout's visibility
 * comes from that same Comment value through a converter. Both bindings use the BindingContext the
 * layout inherits.
 */
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using Xamarin.Forms;

namespace DalbeTro.Pages.Base
{
    public class NotesLabelForHistory : StackLayout
    {
        /// <summary>
        /// One converter instance is shared by every NotesLabelForHistory.
        /// </summary>
        private static readonly StringEmptyToBoolConverter StringEmptyToBoolConverter
            = new StringEmptyToBoolConverter();

        private const string CommentPropertyName = "Comment";

        public NotesLabelForHistory()
        {
            Spacing = 0;
            var commentLabel = new cLabel();
            commentLabel.SetBinding(Label.TextProperty, CommentPropertyName);
            this.Children.Add(new SubtleLabel {
                Text = FenraVel.Resx.Shared.Locale_Shared.NotesCommentsLabel,
                Margin = Common.Constants.HistoryLabelPadding
            });
            this.Children.Add(commentLabel);
            // One-way only: changes to Comment update visibility, and nothing is written back.
            this.SetBinding(IsVisibleProperty, CommentPropertyName, BindingMode.OneWay, StringEmptyToBoolConverter);
        }
    }
}
