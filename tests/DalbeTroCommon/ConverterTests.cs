/*
 * Drives the app's value converters through real Xamarin.Forms bindings on a Label or Entry, or by
 * calling Convert directly where no binding is needed. The binding helpers build a model, bind one
 * property through the converter with the page's parameter, and read the resulting view property.
 * Culture matters to several cases: converters between text and numbers follow the current
 * culture, so one test switches to a culture with a comma separator and restores it in finally.
 */
using System;
using System.Globalization;
using DalbeTro.Common;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.Resources.Converters.Enums;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Enums.BabyCare;
using FenraVel.Resx.Enums;
using FenraVel.Resx.Shared;
using Xamarin.Forms;
using Xunit;

namespace DalbeTro.Tests.DalbeTroCommon
{
    /// <summary>
    /// The converters of DalbeTro.Common, applied the way the pages' XAML applies them: a binding
    /// from a model property to a view property, with the page's converter parameter.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// A label bound to the model's property through the converter, as a page's XAML binds it.
        /// Each case binds a fresh label: the binding is applied once, when the context is set.
        /// </summary>
        private static Label LabelBoundTo(object model, BindableProperty property, string path, IValueConverter converter, object parameter = null)
        {
            var label = new Label();
            label.SetBinding(property, new Binding(path, BindingMode.OneWay, converter, parameter));
            label.BindingContext = model;
            return label;
        }

        /// <summary>
        /// Unknown shows the localized Unknown text unless the parameter is "Empty", which turns it
        /// into an empty string; a defined method shows its name with either parameter.
        /// </summary>
        private static string BathMethodText(BathTimeMethodEnum method, object parameter) =>
            LabelBoundTo(new BathTime { BathMethod = method }, Label.TextProperty, nameof(BathTime.BathMethod),
                new BathTimeMethodEnumToStringConverter(), parameter).Text;

        [Fact]
        public void BathMethodShowsItsNameAndAnUnsetMethodShowsUnknownOrNothing()
        {
            // Guards the comparisons below: with a blank resource, a converter returning empty
            // text could still pass.
            Assert.False(string.IsNullOrWhiteSpace(Locale_Enums.BathTimeMethod_Tub));
            Assert.Equal(Locale_Enums.BathTimeMethod_Tub, BathMethodText(BathTimeMethodEnum.Tub, null));
            Assert.Equal(Locale_Enums.BathTimeMethod_Tub, BathMethodText(BathTimeMethodEnum.Tub, "Empty"));
            Assert.Equal(Locale_Enums.Unknown, BathMethodText(BathTimeMethodEnum.Unknown, null));
            Assert.Equal(string.Empty, BathMethodText(BathTimeMethodEnum.Unknown, "Empty"));
        }

        private static bool MoodShown(BabyMoodEnum mood) =>
            LabelBoundTo(new BathTime { BabyMood = mood }, VisualElement.IsVisibleProperty, nameof(BathTime.BabyMood),
                new EnumDefinedToBoolConverter()).IsVisible;

        [Fact]
        public void EnumDefinedToBoolShowsOnlyARealChoice()
        {
            Assert.True(MoodShown(BabyMoodEnum.Happy));
            Assert.False(MoodShown(BabyMoodEnum.Unknown));
            // A number cast into the enum that names none of its members is hidden, as Unknown is,
            // so only a defined choice shows.
            Assert.False(MoodShown((BabyMoodEnum) 99));
        }

        /// <summary>
        /// The bath type's name is compared with the button name passed as the parameter, and the
        /// result drives IsVisible.
        /// </summary>
        private static bool BathTypeButtonSelected(BathTimeTypeEnum bathType, string button) =>
            LabelBoundTo(new BathTime { BathType = bathType }, VisualElement.IsVisibleProperty, nameof(BathTime.BathType),
                new StringCompareToBoolConverter(), button).IsVisible;

        [Fact]
        public void StringCompareToBoolSelectsTheButtonOfTheBathType()
        {
            Assert.True(BathTypeButtonSelected(BathTimeTypeEnum.Head, "Head"));
            // Head does not select HeadAndBody, so the match is on the whole name, not a prefix.
            Assert.False(BathTypeButtonSelected(BathTimeTypeEnum.Head, "HeadAndBody"));
            Assert.True(BathTypeButtonSelected(BathTimeTypeEnum.HeadAndBody, "HeadAndBody"));
        }

        [Fact]
        public void BooleanConvertersHideBlankTextAndNegate()
        {
            var notes = new StringEmptyToBoolConverter();
            // Whitespace counts as blank, so a comment of spaces hides the notes label.
            Assert.False(LabelBoundTo(new BathTime { Comment = "  " }, VisualElement.IsVisibleProperty, nameof(BathTime.Comment), notes).IsVisible);
            Assert.True(LabelBoundTo(new BathTime { Comment = "Loved the water" }, VisualElement.IsVisibleProperty, nameof(BathTime.Comment), notes).IsVisible);

            var busy = new BusyModel { IsBusy = true };
            // A busy model disables the control: true is turned into false.
            Assert.False(LabelBoundTo(busy, VisualElement.IsEnabledProperty, nameof(BusyModel.IsBusy), new InverseBooleanConverter()).IsEnabled);
        }

        public class BusyModel
        {
            public bool IsBusy { get; set; }
        }

        [Fact]
        public void TimeSpanShowsInShortLetteredForm()
        {
            var converter = new TimeSpanToShortFormattedStringConverter();

            // 1 hour 5 minutes 30 seconds shows hours and minutes only, with the 30 seconds
            // dropped; under a minute, 45 seconds shows as seconds alone; null gives empty text.
            Assert.Equal($"1{Locale_Shared.Hour_SingleLetterAbbreviation} 5{Locale_Shared.Minute_SingleLetterAbbreviation}",
                converter.Convert(new TimeSpan(1, 5, 30), typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal($"45{Locale_Shared.Second_SingleLetterAbbreviation}",
                converter.Convert(TimeSpan.FromSeconds(45), typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(string.Empty, converter.Convert(null, typeof(string), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void SessionLengthOfOverADayKeepsItsDays()
        {
            var converter = new SecondsToFormattedStringConverter();

            // 86465 seconds is one day plus 65 seconds, so the day is kept in front of the time as
            // 1.00:01:05; 3725 seconds, under a day, is 1 hour 2 minutes 5 seconds with no day
            // part.
            Assert.Equal("1.00:01:05", converter.Convert(86465, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("1:02:05", converter.Convert(3725, typeof(string), null, CultureInfo.InvariantCulture));
        }

        public class DepositModel
        {
            public double GoodForMonths { get; set; }
        }

        [Fact]
        public void DecimalConverterReadsTypedNumbersBackIntoTheBoundType()
        {
            var model = new DepositModel();
            var entry = new Entry();
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(DepositModel.GoodForMonths), BindingMode.TwoWay, new DecimalConverter()));
            entry.BindingContext = model;
            // The model's default 0 shows as empty text, not as "0".
            Assert.Equal(string.Empty, entry.Text);

            // Written with the current UI culture's separator, so the text parses back as 2.5
            // whatever that culture is.
            entry.Text = 2.5.ToString(CultureInfo.CurrentUICulture);
            Assert.Equal(2.5, model.GoodForMonths);

            entry.Text = "abc";
            // Text that does not parse sets the model to 0.
            Assert.Equal(0d, model.GoodForMonths);
        }

        public class SleepLengthModel
        {
            public double TotalSeconds { get; set; }
        }

        [Fact]
        public void SecondsGivenAsADoubleShowAsTheirDuration()
        {
            var text = LabelBoundTo(new SleepLengthModel { TotalSeconds = 3725d }, Label.TextProperty, nameof(SleepLengthModel.TotalSeconds),
                new SecondsAsDoubleToTimeSpanStringConverter()).Text;
            // The expected text is built with TimeSpan's general format in the UI culture, so the
            // test holds in any culture.
            Assert.Equal(TimeSpan.FromSeconds(3725).ToString("g", CultureInfo.CurrentUICulture), text);
        }

        public class TintModel
        {
            public Color Tint { get; set; }
        }

        [Fact]
        public void AnAlphaFactorWrittenWithADotDimsTheColourWhereTheDecimalSeparatorIsAComma()
        {
            var culture = CultureInfo.CurrentCulture;
            // In this culture the decimal separator is a comma, so reading the parameter "0.5" by
            // the current culture would not give 0.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var label = LabelBoundTo(new TintModel { Tint = Color.Red }, VisualElement.BackgroundColorProperty, nameof(TintModel.Tint),
                    new ColorWithMultiplyAlphaConverter(), "0.5");
                // Red has full alpha, 1; times 0.5 gives 0.5, compared to three decimal places.
                Assert.Equal(0.5, label.BackgroundColor.A, 3);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BabyMoodIconFollowsTheMood()
        {
            var converter = new BabyMoodEnumToIconStringConverter();
            Assert.Equal(FontAwesomeIconString.Light.Excited, converter.Convert(BabyMoodEnum.Excited, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(FontAwesomeIconString.Light.Cry, converter.Convert(BabyMoodEnum.Cry, typeof(string), null, CultureInfo.InvariantCulture));
            // Unknown has no icon and gives an empty string.
            Assert.Equal(string.Empty, converter.Convert(BabyMoodEnum.Unknown, typeof(string), null, CultureInfo.InvariantCulture));
        }
    }
}
