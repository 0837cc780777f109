// Stand-in for Syncfusion's SfPdfViewer (Syncfusion.SfPdfViewer.XForms, not served here): a view that
// holds the document stream and viewer settings the app sets; it renders nothing.
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public enum AnnotationMode { None, Highlight, Underline, StrikeOut, Ink }
    public enum SelectionMode { None, Single }

    public class Toolbar : BindableObject
    {
        public static readonly BindableProperty EnabledProperty =
            BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(Toolbar), true);

        public bool Enabled { get => (bool)GetValue(EnabledProperty); set => SetValue(EnabledProperty, value); }
    }

    public class SfPdfViewer : View
    {
        /// <summary>
        /// A stream set here is only stored and never read, whereas Syncfusion's viewer loads and
        /// displays the PDF document from it.
        /// </summary>
        public static readonly BindableProperty InputFileStreamProperty =
            BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null);
        public static readonly BindableProperty ToolbarProperty =
            BindableProperty.Create(nameof(Toolbar), typeof(Toolbar), typeof(SfPdfViewer), null,
                defaultValueCreator: b => new Toolbar());
        public static readonly BindableProperty AnnotationModeProperty =
            BindableProperty.Create(nameof(AnnotationMode), typeof(AnnotationMode), typeof(SfPdfViewer), AnnotationMode.None);
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfPdfViewer), SelectionMode.Single);
        public static readonly BindableProperty BookmarkNavigationEnabledProperty =
            BindableProperty.Create(nameof(BookmarkNavigationEnabled), typeof(bool), typeof(SfPdfViewer), true);
        public static readonly BindableProperty EnableScrollHeadProperty =
            BindableProperty.Create(nameof(EnableScrollHead), typeof(bool), typeof(SfPdfViewer), true);
        public static readonly BindableProperty IsTextSearchEnabledProperty =
            BindableProperty.Create(nameof(IsTextSearchEnabled), typeof(bool), typeof(SfPdfViewer), true);
        public static readonly BindableProperty IsTextSelectionEnabledProperty =
            BindableProperty.Create(nameof(IsTextSelectionEnabled), typeof(bool), typeof(SfPdfViewer), true);

        public Stream InputFileStream { get => (Stream)GetValue(InputFileStreamProperty); set => SetValue(InputFileStreamProperty, value); }
        public Toolbar Toolbar { get => (Toolbar)GetValue(ToolbarProperty); set => SetValue(ToolbarProperty, value); }
        public AnnotationMode AnnotationMode { get => (AnnotationMode)GetValue(AnnotationModeProperty); set => SetValue(AnnotationModeProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool BookmarkNavigationEnabled { get => (bool)GetValue(BookmarkNavigationEnabledProperty); set => SetValue(BookmarkNavigationEnabledProperty, value); }
        public bool EnableScrollHead { get => (bool)GetValue(EnableScrollHeadProperty); set => SetValue(EnableScrollHeadProperty, value); }
        public bool IsTextSearchEnabled { get => (bool)GetValue(IsTextSearchEnabledProperty); set => SetValue(IsTextSearchEnabledProperty, value); }
        public bool IsTextSelectionEnabled { get => (bool)GetValue(IsTextSelectionEnabledProperty); set => SetValue(IsTextSelectionEnabledProperty, value); }
    }
}
