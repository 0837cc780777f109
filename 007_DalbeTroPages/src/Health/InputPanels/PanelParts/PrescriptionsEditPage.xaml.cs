/*
 * Edits a doctor visit's prescriptions through a separate edit list: the constructor prepares that
 * list and may append a blank entry, the page binds to the visit, and the success command copies
 * the list back before running the caller's callback. Deleting a row asks for confirmation first.
 */
using System;
using FenraVel.Models.Health;
using FenraVel.Resx.Health.DoctorVisit;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;
using Xamarin.Forms;

namespace DalbeTro.Pages.Health.InputPanels.PanelParts
{
    public partial class PrescriptionsEditPage : cBasePage
    {
        private readonly DoctorVisit _activity;
        private readonly Action _successAction;

        public PrescriptionsEditPage(DoctorVisit activity, bool addNewPrescription, Action successAction)
        {
            _activity = activity;
            _successAction = successAction;

            // The edit list is prepared before the blank entry is added, so the new entry lands in
            // the fresh list.
            activity.PrepPrescriptionsForEditList();

            if (addNewPrescription)
            {
                activity.PrescriptionsForEdit.Add(new Prescription() { Id = Guid.NewGuid()});
            }

            BindingContext = activity;
            InitializeComponent();
        }

        public Command OnSuccessCommand => new Command(SuccessCommand);

        private void SuccessCommand()
        {
            // Edits reach the visit only here; leaving without this command keeps them in the edit
            // list alone.
            _activity.UpdatePrescriptionsFromEditList();
            _successAction.Invoke();
        }

        private void PrescriptionsListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection keeps rows from staying highlighted after a tap.
            PrescriptionsListView.SelectedItem = null;
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            var prescriptionToDelete = ((View)sender).BindingContext as Prescription;
            GlobalServices.NotificationService.DisplayMessageWithPrompt(Locale_DoctorVisit.Prompt_DeletePrescription_Message, Locale_DoctorVisit.Prompt_DeletePrescription_Caption, new[]
            {
                Locale_DoctorVisit.Prompt_DeletePrescription_DeleteButtonLabel,
                Locale_DoctorVisit.Prompt_DeletePrescription_CancelButtonLabel,
            }, new Action<string>(result =>
            {
                // The chosen button's label decides the outcome; any other result, including
                // cancel, leaves the list unchanged.
                if (result == Locale_DoctorVisit.Prompt_DeletePrescription_DeleteButtonLabel)
                {
                    if (!(BindingContext is DoctorVisit activity)) return;
                    activity.PrescriptionsForEdit.Remove(prescriptionToDelete);
                }
            }));
        }
    }
}
