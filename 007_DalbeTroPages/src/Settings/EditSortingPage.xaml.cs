/*
 * Handles drag-and-drop reordering in a Syncfusion list view by queuing a call to the shared
 * SelectFavoriteMenuItemsViewModel's SortItemDropped on the main thread after a short delay once
 * an item is dropped.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts;
using FenraVel.Common.PCL.ViewModels;
using DalbeTro.Common.CustomControls.Base;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings
{
    public partial class EditSortingPage : cBasePage
    {
        #region Constructor

        public EditSortingPage()
        {
            InitializeComponent();
        }

        /*----------------------------------------------------------
        Control Events
        ----------------------------------------------------------*/

        private void SfListView_ItemDragging(object sender, ItemDraggingEventArgs e)
        {
            // Drag start and in-progress events are ignored, so the view model runs once per
            // completed drag.
            if (e.Action == DragAction.Drop)
            {
                // The handler returns at once and the delayed call runs later on the UI thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(100); // Allow UI to refresh before going into busy state.
                    App.Locator.SelectFavoriteMenuItemsViewModel.SortItemDropped();
                });
            }
        }

        #endregion
    }
}
