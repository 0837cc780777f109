/*
 * Holds the list of marketing messages shown to the user. LoadData reads every stored campaign
 * state and asks the marketing engine for the matching message. It fills Messages newest first,
 * then broadcasts a finished-loading message. In a designer, the constructor instead adds two
 * sample messages and loads nothing from the store.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting.Marketing;
using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.Settings.Marketing
{
    public class MarketingMessagesViewModel : BrimebexViewModelBase
    {
        public readonly IEntityStore<MarketingCampaignState> StateStore;
        private RangeObservableCollection<MarketingMessage> _messages = new RangeObservableCollection<MarketingMessage>();

        public MarketingMessagesViewModel(INavigationService navigationService, IEntityStore<MarketingCampaignState> stateStore) : base(navigationService)
        {
            StateStore = stateStore;
            // In a design tool, sample data replaces any real loading so the designer has items to
            // render.
            if (DesignerProperties.IsInDesignTool)
            {
                LoadDesignTimeData();
                return;
            }
        }

        public void LoadDesignTimeData()
        {
            Messages.Add(new MarketingMessage { Title = "Welcome to DalbeTro!", CampaignState = new MarketingCampaignState { CreatedOn = DateTime.Now } });
            // The second sample is older and already read, giving the designer both read and
            // unread cases.
            Messages.Add(new MarketingMessage { Title = "Thank you from DalbeTro!", CampaignState = new MarketingCampaignState { CreatedOn = DateTime.Now.AddDays(-2) }, ReadOn = DateTime.Now.AddDays(-1) });
        }

        public async Task LoadData()
        {
            var engine = GlobalServices.MarketingEngine;

            // ToEnumerable turns the store's observable result into a blocking sequence; states
            // for which the engine returns no message are dropped, and the rest are ordered by
            // CreatedOn, newest first.
            var messages = (await StateStore.LoadAllAsync()).ToEnumerable().Select(s => engine.GetMessageForCampaignState(s)).Where(m => m != null).OrderByDescending(m => m.CreatedOn);
            // Replaces the whole contents in one call rather than adding items one by one.
            Messages.ClearWithAddRange(messages);

            // Sent only after Messages holds the new list, so listeners reacting to it see the
            // final contents.
            Messenger.Default.Send(new MarketingMessagesFinishedLoadingMessage());
        }

        public RangeObservableCollection<MarketingMessage> Messages
        {
            get { return _messages; }
            set
            {
                if (value == _messages) return;
                _messages = value;
                RaisePropertyChanged(() => Messages);
            }
        }
    }
}
