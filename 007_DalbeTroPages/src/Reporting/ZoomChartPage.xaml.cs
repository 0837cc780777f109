/*
 * Hosts chart views that callers place in row 1 of ContentGrid, and disposes any child
 * implementing IDisposable once the page is detached.
 */
using System;
using static DalbeTro.Common.Constants;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Resx.Reporting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoomChartPage : cBasePage
    {
        public ZoomChartPage()
        {
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null Parent means the page was removed; views that are not IDisposable are
            // skipped.
            if (Parent == null)
            {
                foreach (View view in ContentGrid.Children)
                {
                    (view as IDisposable)?.Dispose();
                }
            }
        }

        public void AddChartPanel(View panel)
        {
            // Every added panel goes into row 1 of the grid.
            Grid.SetRow(panel, 1);
            ContentGrid.Children.Add(panel);
        }
    }
}
