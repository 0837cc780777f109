/*
 * Builds the add-or-edit event page, logs its navigation for analytics and drops the delete
 * toolbar item when the bound view model marks a new event.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using FenraVel.Common.PCL.Models;
using FenraVel.Common.PCL.ViewModels.Events;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.Event
{
    public partial class AddEditEventPage : cBasePage
    {
        public AddEditEventPage() : base()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            FenraVel.Common.Services.GlobalServices.Analytics.TrackPageNavigation("AddEventPage");

            // A binding context that is unset here or is not an AddEditEventViewModel gives null,
            // so the delete button stays.
            var vm = BindingContext as AddEditEventViewModel;
            if (vm != null && vm.IsNewEvent) 
            {
                //hide delete button
                ToolbarItems.Remove(DeleteButton);
            }
        }
    }
}
