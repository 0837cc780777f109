using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.Settings.Marketing;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting.Marketing;
using FenraVel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Marketing
{
    /// <summary>
    /// The messages menu item: lists the marketing messages of the locator's
    /// MarketingMessagesViewModel (unread ones in bold); a tap opens the message in
    /// <see cref="MarketingMessagePage"/>.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketingMessagesPage : cBasePage
    {
        public MarketingMessagesPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await ((MarketingMessagesViewModel)BindingContext).LoadData();
        }

        async void OnMessageTapped(object sender, ItemTappedEventArgs e)
        {
            MessagesList.SelectedItem = null;

            if (e.Item is MarketingMessage message)
            {
                var navigationService = ViewModelLocator.ContainerLocator.Container.Resolve<INavigationService>();

                await Navigation.PushAsync(new MarketingMessagePage(new MarketingMessageViewModel(navigationService, message, App.Locator)));
            }
        }
    }
}
