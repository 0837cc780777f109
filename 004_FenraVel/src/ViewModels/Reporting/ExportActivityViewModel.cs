/*
 * Builds a CSV export of one activity type over a date range and opens the native email app with
 * it attached. The constructor and PostInit set the recipient and subject, and PostInitTask fills
 * the date range from the store's first and last activity. SendEmailCommand runs GenerateList,
 * which loads and sorts the activities; ConvertDataToExportList and CreateRow turn them into a
 * header row and data rows, and SendEmail writes those rows into an in-memory UTF-8 file. IsBusy
 * is set at the start of GenerateList and cleared at the end of SendEmail, whether the email
 * opened or failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Email;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Base;
using FenraVel.Models.Setting;
using FenraVel.Resx.Reporting.Export;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Base.Interfaces;

namespace FenraVel.ViewModels.Reporting
{
    public partial class ExportActivityViewModel<T> : ReportingViewModel, IExportActivityViewModel where T : IActivity
    {
        #region Private Variables
        private readonly IActivityStore<T> _activityStore;
        private readonly ICommunicationService _communicationService;

        private string _childName;
        private DateTime _startDate;
        private DateTime _endDate;
        private string _typeToExport;
        private string _toEmailAddress;
        private string _subject;
        private RelayCommand _sendEmailCommand;
        #endregion

        #region Constructor
        public ExportActivityViewModel(INavigationService navigationService, IActivityStore<T> activityStore, ICommunicationService communicationService) : base(navigationService)
        {
            _communicationService = communicationService;
            _activityStore = activityStore;

            // The default export type and subject are the runtime name of T; PostInit later
            // replaces the subject with the child and activity names.
            TypeToExport = typeof(T).Name;
            // The recipient starts as the user account's email and can be changed through
            // ToEmailAddress before sending.
            ToEmailAddress = GlobalSettings.AppSettings.UserAccount.Email;
            Subject =  TypeToExport;
        }

        internal override async Task PostInitTask()
        {
            await base.PostInitTask().ConfigureAwait(false);
            // The store queries run on a thread-pool thread. When the store has no first or last
            // occurrence, that date falls back to the current time, so an empty store gives a
            // range from now to now.
            await Task.Run(() =>
            {
                DateTime firstOccurrence = _activityStore.GetFirstOccurrence() ?? DateTime.Now;
                DateTime lastOccurrence = _activityStore.GetLastOccurrence() ?? DateTime.Now;

                // The dates are set through the dispatcher so their change notifications are
                // raised on the UI thread.
                GlobalServices.DispatcherService.BeginInvoke(() =>
                {
                    StartDate = firstOccurrence;
                    EndDate = lastOccurrence;
                }).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Called after construction with the names used for both the subject and the attachment
        /// file name; for example, "Amy" and "Sleep" give the subject "Amy Sleep".
        /// </summary>
        public void PostInit(string activityName, string childName)
        {
            _childName = childName;
            ActivityName = activityName;

            // Update Default Email Subject to passed activity name
            Subject = childName + " " + activityName;
        }

        #endregion

        #region Public Properties
        public string ActivityName { get; set; }
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (_startDate == value) return;
                _startDate = value;
                RaisePropertyChanged();
            }
        }
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                if (_endDate == value) return;
                _endDate = value;
                RaisePropertyChanged();
            }
        }
        public string TypeToExport
        {
            get { return _typeToExport; }
            set
            {
                if (_typeToExport == value) return;
                _typeToExport = value;
                RaisePropertyChanged();
            }
        }
        public string ToEmailAddress
        {
            get { return _toEmailAddress; }
            set
            {
                if (_toEmailAddress == value) return;
                _toEmailAddress = value;
                RaisePropertyChanged();
            }
        }
        public string Subject
        {
            get { return _subject; }
            set
            {
                if (_subject == value) return;
                _subject = value;
                RaisePropertyChanged();
            }
        }
        public RelayCommand SendEmailCommand
        {
            // Created on first access and reused, so every binding gets the same command instance.
            get { return _sendEmailCommand ?? (_sendEmailCommand = new RelayCommand(GenerateListAndSendEmail)); }
        }

        #endregion

        #region Private Methods
        private void GenerateListAndSendEmail()
        {
            // GenerateList hands its finished rows straight to SendEmail, so the whole export runs
            // synchronously on the thread that executes the command.
            GenerateList(StartDate, EndDate, SendEmail);            
        }

        /// <summary>
        /// Loads the activities between the two dates, oldest first, turns them into CSV rows and
        /// hands the rows on; with no activities in the range the list is empty.
        /// </summary>
        private void GenerateList(DateTime startDate, DateTime endDate, Action<IList<string>> onListReady)
        {
            // Cleared again only at the end of SendEmail, the callback used here.
            IsBusy = true;
            // Rows are ordered by OccurredDate ascending, whatever order the store returns them
            // in.
            var activities = _activityStore.LoadActivityByDateRange(startDate, endDate).OrderBy(a => a.OccurredDate).ToList();
            // A null from ConvertDataToExportList becomes an empty list, so the callback never
            // receives null.
            onListReady(ConvertDataToExportList(activities) ?? new List<string>());
        }

        private IList<string> ConvertDataToExportList(IEnumerable<T> activities)
        {
            var list = new List<string>();
            // The header comes from the first activity's ExportFields. If there are no activities,
            // or the first one isn't IExportable, null is returned instead of a header-only list.
            var activity = activities.FirstOrDefault() as IExportable;
            if (activity == null)
                return null;

            // Create a header row
            list.Add(string.Join(",", activity.ExportFields));

            // Go through each activity to create row and add to list
            list.AddRange(activities.Cast<IExportable>().Select(CreateRow));

            return list;
        }

        private string CreateRow(IExportable activity)
        {
            var row = new StringBuilder();

            foreach (var field in activity.ExportFields)
            {
                // Each field name is looked up by reflection as a runtime property on the
                // activity's actual type.
                var property = activity.GetType().GetRuntimeProperty(field);

                // If null, skip
                if (property == null)
                {
                    // A field with no matching property still gets an empty cell, which keeps
                    // columns aligned with the header.
                    row.Append(",");
                    continue;
                }

                // If Exportable Collection
                var val = property.GetValue(activity, null);

                IList exportableListToPrint;
                // Collection values go into one quoted cell with items separated by commas. A list
                // of x and y gives "x,y", and an empty list gives an empty cell.
                if ((exportableListToPrint = val as IList) != null)
                {
                    if (exportableListToPrint.Count == 0)
                        row.Append(",");
                    else
                    {
                        row.Append("\"");
                        foreach (var subItem in exportableListToPrint)
                        {
                            row.Append(subItem + ",");
                        }

                        // Drops the comma after the last item before closing the quote.
                        RemoveLastComma(row);
                        row.Append("\",");
                    }
                }
                else
                {
                    row.Append(ProcessValue(val) + ",");
                }
            }

            // Only the trailing separator is removed, so an empty last cell keeps its comma. For
            // example, Name "Amy", Tags [x, y] and a null Note give "Amy","x,y", which still has
            // three cells.
            RemoveLastComma(row);

            return row.ToString();
        }

        private void RemoveLastComma(StringBuilder row)
        {
            // Looks at the last character only and removes it just when it is a comma.
            if (row.ToString().Substring(row.Length - 1, 1) == ",")
                row.Remove(row.Length - 1, 1);
        }


        private string ProcessValue(object val)
        {
            if (val == null)
                return "";

            // Strings, and any value whose text contains a comma, are quoted with inner quotes
            // doubled; He said "hi" becomes "He said ""hi""". This check runs first, so strings
            // never reach the cases below.
            if (val is string || val.ToString().Contains(","))
                return "\"" + val.ToString().Replace("\"", "\"\"") + '"';
            if (val is bool)
            {
                // Booleans are written as localized true/false text rather than the default True
                // or False.
                return (bool)val ? Locale_ExportActivity.ExportFieldTrue_Text : Locale_ExportActivity.ExportFieldFalse_Text;
            }

            return val.ToString();
        }

        private void SendEmail(IList<string> listOfDataToSend)
        {
            try
            {
                using (var memStream = new MemoryStream())
                {
                    // UTF8Encoding(true) writes a byte-order mark at the start of the file.
                    using (var writer = new StreamWriter(memStream, new UTF8Encoding(true)))
                    {
                        foreach (var text in listOfDataToSend)
                        {
                            writer.WriteLineAsync(text);
                        }

                        // Flushing moves the buffered rows into memStream before it is attached.
                        writer.Flush();

                        // The file name joins the child and activity names with every space
                        // stripped, so "Amy Lee" and "Sleep" give "AmyLeeSleep.csv".
                        var attachments = new Dictionary<string, Stream>
                        {
                            {
                                (_childName + ActivityName + ".csv").Replace(" ", ""), // remove any whitespace
                                memStream
                            }
                        };


                        // The stream is disposed when the using blocks end, so the attachment is
                        // usable only during this call. The message body is empty.
                        _communicationService.OpenNativeEmail(ToEmailAddress, Subject, "", attachments);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to analytics and shown to the user rather than thrown, so
                // the IsBusy reset below runs on both paths.
                GlobalServices.Analytics.TrackError(ex, "ExportActivity.SendEmail", ActivityName, true);
                NotifyOfException(ex);
            }

            IsBusy = false;
        }

        private void NotifyOfException(Exception ex)
        {
            // Shows a prompt with contact-support and close buttons. The callback identifies the
            // tapped button by comparing its localized label.
            GlobalServices.NotificationService.DisplayMessageWithPrompt(Locale_ExportActivity.Notification_UnableToSend_Caption,
                            Locale_ExportActivity.Notification_UnableToSend_Message,
                            new[]{
                                Locale_ExportActivity.Notification_UnableToSend_ContactSupport_ButtonLabel,
                                Locale_ExportActivity.Notification_UnableToSend_Close_ButtonLabel                                  
                            }, response =>
                            {
                              if (response == Locale_ExportActivity.Notification_UnableToSend_ContactSupport_ButtonLabel)
                              {
                                 var testInstanceId = GlobalSettings.AppSettings.DeviceInfo.InstanceId;      
                                 // The support email starts with blank lines for the user's own
                                 // text, then a separator, the app version, the device instance id
                                 // and the exception message.
                                 GlobalServices.CommunicationService.OpenNativeEmail("care@helpdesk.example", "Helpdesk Care", System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + "------------" + System.Environment.NewLine + "Version " + GlobalServices.DeviceInfoService.AppVersion + System.Environment.NewLine + "Instance Id " + testInstanceId + System.Environment.NewLine + "Error: " + ex.Message, null);
                              }
                            });
        }

        #endregion
    }
}
