/*
 * Page that, while visible, closes itself when the default messenger sends a specific string, and
 * focuses the name field when it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Messaging;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Common.CustomControls.ReferenceData
{
    public partial class AddEditStringReferenceData : cBasePage
    {
        public AddEditStringReferenceData()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The handler receives every string message; only the exact close text pops the page.
            Messenger.Default.Register<string>(this, closemessage =>
            {
                if (closemessage == "CloseAddNewReferenceDataItem")
                {
                    Navigation.PopAsync();
                }
            });

            NameEntry.Focus();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Pairs with the registration in OnAppearing, so a page that appears again does not
            // register twice.
            Messenger.Default.Unregister<string>(this);
        }
    }
}
