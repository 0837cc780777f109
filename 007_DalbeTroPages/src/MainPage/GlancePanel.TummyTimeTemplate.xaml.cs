/*
 * Builds in code the list cell for a tummy-time glance entry. A two-by-two grid puts header labels
 * over bound values: the count on the left and the formatted total length on the right. That grid
 * becomes the content of a templated glance item view with the tummy-time icon, and the item view
 * is wrapped in a ViewCell. Styles and the control template are fetched by key through
 * FindTemplateResource. The bindings expect the cell's binding context to expose Count and
 * LengthFormatted.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    public partial class GlancePanel : Grid
    {
        private object LoadTummyTimeGlanceTemplate()
        {
            var count = new Common.CustomControls.Base.cLabel
            {
                Style = (Style)FindTemplateResource("ValueLabelStyle"),
                StyleId = "Count",
            };
            // Row 1, column 0 puts the count value directly under the "CountLabel" header, which
            // keeps the default row 0, column 0.
            Grid.SetRow(count, 1);
            count.SetBinding(Label.TextProperty, "Count");

            var totalLabel = new Common.CustomControls.FieldHeaderLabel
            {
                Text = FenraVel.Resx.Main.Locale_Glance.TummyTime_TotalLength_Label,
                StyleId = "TotalLabel",
            };
            // Row 0, column 1 makes this the header above the length value.
            Grid.SetColumn(totalLabel, 1);

            var lengthTotal = new Common.CustomControls.Base.cLabel
            {
                Style = (Style)FindTemplateResource("ValueLabelStyle"),
                StyleId = "LBTotal",
            };
            Grid.SetRow(lengthTotal, 1);
            Grid.SetColumn(lengthTotal, 1);
            lengthTotal.SetBinding(Label.TextProperty, "LengthFormatted");

            // The two Auto rows hold headers and then values, and the two equal star columns split
            // the width evenly between count and length.
            var totalsPanel = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition{ Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto"),},
                    new RowDefinition{ Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto"),},
                },
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*"),},
                    new ColumnDefinition{ Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*"),},
                },
                Children = {
                    new Common.CustomControls.FieldHeaderLabel
                    {
                        Text = FenraVel.Resx.Main.Locale_Glance.TotalCount_Label,
                        StyleId = "CountLabel",
                    },
                    count,
                    totalLabel,
                    lengthTotal,
                },
                StyleId = "TotalsPanel",
            };

            var itemView = new Parts.GlanceItemView
            {
                ControlTemplate = (ControlTemplate)FindTemplateResource("GlanceItemTemplate"),
                BP_IconSource = (ImageSource)new ImageResourceExtension
                {
                    Source = FenraVel.Common.Services.GlobalConstants.IconPaths.DailyActivities.TummyTime,
                }.ProvideValue(null),
            };
            // The "." path binds the whole binding context object, not one of its properties.
            itemView.SetBinding(Parts.GlanceItemView.BP_GlanceItemProperty, ".");
            itemView.Content = totalsPanel;

            return new ViewCell
            {
                View = itemView,
            };
        }

        private object FindTemplateResource(string key)
        {
            // The nearest element wins, so a key on this panel shadows the same key on an ancestor
            // or the application. Non-visual parents are skipped, but the walk continues past
            // them. If the panel has no parent yet, only its own and the application resources are
            // searched.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
                    return value;
            }

            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;

            // Lookup happens while the cell is being built, so a missing key aborts the whole
            // template.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
