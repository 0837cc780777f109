/*
 * Holds a PDF stream for binding and raises a change notification only when a different stream is
 * assigned; the email command forwards to whatever callback the caller sets.
 */
using System;
using System.IO;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PDFViewerPage : cBasePage
{
    public PDFViewerPage()
    {
        InitializeComponent();
    }

    private Stream _pdfDocumentStream;

    public Stream PdfDocumentStream
    {
        get => _pdfDocumentStream;
        set
        {
            // Reassigning the same stream instance skips the notification.
            if (value == _pdfDocumentStream)
                return;
            _pdfDocumentStream = value;
            OnPropertyChanged(nameof(PdfDocumentStream));
        }
    }

    public Action EmailAction { get; set; }
    /// <summary>
    /// Each read builds a new Command instance.
    /// </summary>
    public Command EmailReportCommand => new Command(EmailReport);

    private void EmailReport()
    {
        // Does nothing if no callback was set.
        EmailAction?.Invoke();
    }
}
