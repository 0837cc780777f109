using System;
using System.Collections.Generic;
using System.IO;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.Base
{
    /// <summary>
    /// Base for the reports built as a PDF: the page draws the document into PdfStream, and
    /// EmailReport sends that stream as an attachment under the file name and subject set by
    /// InitFileNameAndSubject.
    /// </summary>
    public abstract class PdfReportingViewModel : BrimebexViewModelBase
    {
        protected PdfReportingViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public string FileName { get; private set; }

        public string EmailSubject { get; private set; }

        public MemoryStream PdfStream { get; set; }

        public void InitFileNameAndSubject(string fileName, string emailSubject)
        {
            FileName = fileName;
            EmailSubject = emailSubject;
        }

        /// <summary>
        /// The selected child's age today, or empty when no birth date is known.
        /// </summary>
        public string Age => CalculateAgeAtDateTime(DateTime.Now);

        public string CalculateAgeAtDateTime(DateTime dateTime)
        {
            var birthDate = GlobalSettings.AppSettings.SelectedChild?.BirthDate;
            return birthDate == null ? string.Empty : ((DateTime)birthDate).DateToAge(dateTime);
        }

        /// <summary>
        /// Midnight today: a report covers whole days up to yesterday.
        /// </summary>
        public virtual DateTime GetEndDateFromSelected()
        {
            return DateTime.Today;
        }

        /// <summary>
        /// Opens the device e-mail with the drawn report attached; does nothing before a report
        /// was drawn.
        /// </summary>
        public void EmailReport()
        {
            if (PdfStream == null) return;

            PdfStream.Position = 0;
            var attachments = new Dictionary<string, Stream> { { FileName, PdfStream } };
            GlobalServices.CommunicationService.OpenNativeEmail(string.Empty, EmailSubject, string.Empty, attachments);
        }
    }
}
