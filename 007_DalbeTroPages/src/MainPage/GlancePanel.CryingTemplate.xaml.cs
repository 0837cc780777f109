/*
 * Builds in code the list cell for a crying entry in the glance panel. It creates a
 * GlanceItemView, gives it a control template and a crying icon, and binds its item to the whole
 * bound object. Inside is a two-by-two grid with header labels on top and the bound Count and
 * LengthFormatted values below. FindStaticResource resolves the template and styles, looking in
 * the panel's own resources before the application's.
 */
using DalbeTro.Pages.MainPage.Parts;
using DalbeTro.Common.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.MainPage
{
	public partial class GlancePanel : Grid
	{
        private object LoadDataTemplate()
        {
            var timeview = new GlanceItemView
            {
                ControlTemplate = (ControlTemplate)FindStaticResource("GlanceItemTemplate")
            };
            // The "." path binds to the BindingContext itself, so the view receives the whole
            // entry rather than one property.
            timeview.SetBinding(GlanceItemView.BP_GlanceItemProperty, new Binding("."));
            timeview.BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = GlobalConstants.IconPaths.DailyActivities.Crying }).ProvideValue(null);

            // Both rows size to their content and the two star columns split the width evenly:
            // headers go in row 0, values in row 1.
            var grid = new Grid
            {
                StyleId = "TotalsPanel",
                RowSpacing = 0,
                RowDefinitions =
                    {
                        new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                        new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                    },
                ColumnDefinitions =
                        {
                             new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                             new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                        }
            };

            var countLabel = new FieldHeaderLabel { Text = FenraVel.Resx.Main.Locale_Glance.TotalCount_Label, StyleId = "CountLabel" };
            // With no row or column set, the label lands in row 0, column 0.
            grid.Children.Add(countLabel);

            var count = new cLabel { StyleId = "Count" };
            Grid.SetRow(count, 1);
            count.SetBinding(Label.TextProperty, new Binding("Count"));
            count.Style = (Style)FindStaticResource("ValueLabelStyle");
            grid.Children.Add(count);

            var totalLabel = new FieldHeaderLabel { StyleId = "TotalLabel" };
            Grid.SetColumn(totalLabel, 1);
            totalLabel.Text = FenraVel.Resx.Main.Locale_Glance.Crying_TotalLength_Label;
            grid.Children.Add(totalLabel);

            var total = new cLabel { StyleId = "LBTotal" };
            Grid.SetRow(total, 1);
            Grid.SetColumn(total, 1);
            total.SetBinding(Label.TextProperty, new Binding("LengthFormatted"));
            total.Style = (Style)FindStaticResource("ValueLabelStyle");
            grid.Children.Add(total);

            timeview.Content = grid;
            return new ViewCell { View = timeview };
        }

        private object FindStaticResource(string key)
        {
            // Keys in the panel's own dictionary take precedence over application-wide keys with
            // the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // A key missing from both dictionaries makes this indexer throw instead of returning
            // null.
            return Application.Current.Resources[key];
        }
    }
}
