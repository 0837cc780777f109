/*
 * A scrolling illness input panel that decides once, at construction, whether mood is hidden, and
 * offers an add-condition command that forwards to the Conditions element's selection command.
 */
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Services;
using static FenraVel.Common.Services.GlobalSettings;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.Resx.Shared;
using DalbeTro.Common;
using DalbeTro.Common.Resources.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health.InputPanels
{
    public partial class IllnessInputPanel : ScrollView
    {
        private RelayCommand _addConditionCommand;
        public bool IsMoodHidden { set; get; }
        public IllnessInputPanel()
        {
            // Set before InitializeComponent because this plain property raises no change
            // notification, so later assignments would not reach existing bindings.
            IsMoodHidden = AppSettings.ActivitiesToHideMood.Contains(ValidMenuItems.Illness);
            InitializeComponent();
        }

        /// <summary>
        /// Created lazily on first access, then reused.
        /// </summary>
        public RelayCommand AddConditionCommand => 
            _addConditionCommand ?? (_addConditionCommand = new RelayCommand(AddCondition));

        private void AddCondition()
        {
            Conditions.SelectItemCommand.Execute(null);

        }
    }
}
