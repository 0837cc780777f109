/*
 * Hosts an input panel of a type the caller chooses. Set InputPanelType before calling PostInit,
 * which creates the panel. Appearing events are passed on to that panel.
 */
using System;
using Xamarin.Forms;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.Base
{
    public partial class ViewEditActivityView : ContentView, IOnAppearing
    {
        public Type InputPanelType { get; set; }

        public ViewEditActivityView()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }

        public void PostInit()
        {
            CreateAddNewInputPanel();
        }

        private void CreateAddNewInputPanel()
        {
            // InputPanelType must be a View type with a public parameterless constructor, or this
            // line throws.
            ActivityPanel.Content = (View) Activator.CreateInstance(InputPanelType);
        }

        public void OnAppearing()
        {
            (ActivityPanel.Content as IOnAppearing)?.OnAppearing();
        }
    }
}
