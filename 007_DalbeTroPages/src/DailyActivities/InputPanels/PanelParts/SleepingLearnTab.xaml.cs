/*
 * Builds this tab in code: localized HTML titles and bodies stacked in a scroll view, a bottom
 * fade overlay, a reminders button and an underlined hide label, both bound to commands looked up
 * on this view. The helper methods append labels to the stack, and StaticResource checks this
 * grid's resources before the application's, so the local resources must be added first.
 */
using FenraVel.Resx.Settings.Marketing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls.Buttons;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.ThemeResources;

namespace DalbeTro.Pages.DailyActivities.InputPanels.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepingLearnTab : Grid
    {
        // Set by the hand-written InitializeComponent.
        private SleepingLearnTab thisView;

        /// <summary>
        /// Shared by every body label; it must be assigned before the first AddBody call.
        /// </summary>
        private Style bodyLabelStyle;

        private void InitializeComponent()
        {
            thisView = this;

            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = 15 },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            };
            Padding = new Thickness(0, 0, 0, 8);

            Resources.Add("DayAccentColor", Color.FromHex("#1F57A0"));
            Resources.Add("NightModeAccentColor", Color.FromHex("#DDB342"));
            bodyLabelStyle = new Style(typeof(cHtmlLabel));
            bodyLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Constants.FontSize.Large });
            Resources.Add("BodyLabelStyle", bodyLabelStyle);

            var content = new StackLayout
            {
                Spacing = 1,
                Margin = new Thickness(14, 14, 14, 0)
            };

            AddSectionTitle(content, Locale_TrainingOffer.Sleeping_UnderstandingAwakeWindows_Title_Html, false);
            AddSpacer(content, true);
            AddBody(content, Locale_TrainingOffer.Sleeping_UnderstandingAwakeWindows_Paragraph1_Html);
            AddSpacer(content);
            AddBody(content, Locale_TrainingOffer.Sleeping_UnderstandingAwakeWindows_Paragraph2_Html);
            AddSpacer(content);

            AddSectionTitle(content, Locale_TrainingOffer.Sleeping_HowToSetReminders_Title_Html, true);
            AddSpacer(content);
            AddBody(content, Locale_TrainingOffer.Sleeping_HowToSetReminders_List_Html);
            AddSpacer(content);
            AddBody(content, Locale_TrainingOffer.Sleeping_HowToSetReminders_FinalParagraph_Html);
            AddSpacer(content);
            AddSpacer(content);

            AddSectionTitle(content, "Sleeping Cycle: Guideline", true);
            AddSpacer(content, true);

            AddSectionTitle(content, Locale_TrainingOffer.Weeks_0_8_Title, true);
            AddBody(content, Locale_TrainingOffer.Weeks_0_8_Combined);
            AddSpacer(content);

            AddSectionTitle(content, Locale_TrainingOffer.Months_2_5_Title, false);
            AddBody(content, Locale_TrainingOffer.Months_2_5_Combined);
            AddSpacer(content);

            AddSectionTitle(content, Locale_TrainingOffer.Months_6_8_Title, false);
            AddBody(content, Locale_TrainingOffer.Months_6_8_Combined);
            AddSpacer(content);

            AddSectionTitle(content, Locale_TrainingOffer.Months_9_12_Title, false);
            AddBody(content, Locale_TrainingOffer.Months_9_12_Combined);
            AddSpacer(content);

            AddSectionTitle(content, Locale_TrainingOffer.Months_13_18_Title, false);
            AddBody(content, Locale_TrainingOffer.Months_13_18_Combined);
            AddSpacer(content);

            AddSectionTitle(content, Locale_TrainingOffer.Months_19_24_Title, false);
            AddBody(content, Locale_TrainingOffer.Months_19_24_Combined);
            AddSpacer(content);

            var scrollView = new ScrollView
            {
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(13, 9, 13, 50),
                Content = content
            };
            Grid.SetRowSpan(scrollView, 2);
            Children.Add(scrollView);

            // Fades the bottom of the scrolled text into the page background.
            var fadeBrush = new LinearGradientBrush { EndPoint = new Point(0, 1) };
            fadeBrush.GradientStops.Add(new GradientStop { Color = Color.Transparent, Offset = 0f });
            var backgroundStop = new GradientStop();
            backgroundStop.SetDynamicResource(GradientStop.ColorProperty, "PageBackgroundColor");
            backgroundStop.Offset = 0.7f;
            fadeBrush.GradientStops.Add(backgroundStop);

            var fadeFrame = new Frame
            {
                HasShadow = false,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.End,
                InputTransparent = true,
                Background = fadeBrush
            };
            Grid.SetRowSpan(fadeFrame, 2);
            Children.Add(fadeFrame);

            var remindersButton = new ButtonSecondary();
            Grid.SetRow(remindersButton, 2);
            remindersButton.SetValue(ButtonSecondary.IsSelectedProperty, true);
            remindersButton.Text = Locale_TrainingOffer.Sleeping_GoToReminders_ButtonLabel;
            remindersButton.VerticalOptions = LayoutOptions.Center;
            remindersButton.SetBinding(Button.CommandProperty, new Binding("GoToRemindersCommand", source: thisView));
            remindersButton.Margin = Constants.PageHorizontalPadding;
            Children.Add(remindersButton);

            var hideLabel = new cLabel
            {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(20, 10),
                Margin = new Thickness(0, 8),
                Text = Locale_TrainingOffer.Hide_ButtonLabel,
                FontSize = 15
            };
            Grid.SetRow(hideLabel, 3);
            hideLabel.TextColor = (Color)StaticResource("DayAccentColor");
            hideLabel.TextDecorations = TextDecorations.Underline;

            var darkThemeTrigger = new DataTrigger(typeof(cLabel))
            {
                Binding = new Binding(".", source: ThemeManager.CurrentTheme),
                Value = ThemeEnum.Dark
            };
            darkThemeTrigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = StaticResource("NightModeAccentColor")
            });
            hideLabel.Triggers.Add(darkThemeTrigger);

            var hideTap = new TapGestureRecognizer();
            hideTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("HideTabCommand", source: thisView));
            hideLabel.GestureRecognizers.Add(hideTap);
            Children.Add(hideLabel);
        }

        private void AddSectionTitle(StackLayout content, string text, bool extraLarge)
        {
            var label = new cHtmlLabel { Text = text };
            label.Style = (Style)StaticResource("SectionTitleHtmlLabelStyle");
            // Set after the style, so it overrides the style's font size.
            if (extraLarge)
                label.FontSize = (double)StaticResource("FontSizeExtraLarge");
            label.FontFamily = (string)StaticResource("FontFamilyLabelBold");
            content.Children.Add(label);
        }

        private void AddBody(StackLayout content, string text)
        {
            var label = new cHtmlLabel { Text = text };
            label.Style = bodyLabelStyle;
            content.Children.Add(label);
        }

        private void AddSpacer(StackLayout content, bool extraSmall = false)
        {
            // A single space gives the label one line of height, which forms the vertical gap.
            var spacer = new cLabel { Text = " " };
            if (extraSmall)
                spacer.FontSize = (double)StaticResource("FontSizeExtraSmall");
            content.Children.Add(spacer);
        }

        /// <summary>
        /// Keys added to this grid take precedence over application-wide keys of the same name.
        /// </summary>
        private object StaticResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
