using System;
using System.Collections.Generic;
using System.Reflection;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using Xamarin.Forms;

namespace DalbeTro
{
    public partial class App : Application, IApp
    {
        [System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent()
        {
            Setter DynamicSetter(BindableProperty property, string key) =>
                new Setter { Property = property, Value = new Xamarin.Forms.Internals.DynamicResource(key) };

            On ForPlatform(string platform, string value) =>
                new On { Platform = new List<string>(1) { platform }, Value = value };

            double controlPaddingDefault = 52d;
            Thickness statPanelPaddingDefault = new Thickness(13, 18, 13, 46);
            double statPanelSpacingDefault = 18d;

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.EnableAccessibilityScalingForNamedFontSizesProperty, false);

            Resources.Add("SafeAreaInsets", new Thickness());
            Resources.Add("TopSafeAreaInsets", new Thickness());
            Resources.Add("BottomSafeAreaInsets", new Thickness());
            Resources.Add("MainCTAButtonRequestHeight", controlPaddingDefault);
            Resources.Add("StatPanelPadding", statPanelPaddingDefault);
            Resources.Add("StatPanelSpacing", statPanelSpacingDefault);

            var valueLabeledContentSpacing = new OnPlatform<double>();
            valueLabeledContentSpacing.Platforms.Add(ForPlatform("Android", "1"));
            valueLabeledContentSpacing.Platforms.Add(ForPlatform("iOS", "-2"));
            Resources.Add("ValueLabeledContentSpacing", valueLabeledContentSpacing);

            var fontAwesomeCustom = new OnPlatform<string>();
            fontAwesomeCustom.Platforms.Add(ForPlatform("Android", "Fonts/FontAwesomeCustom.otf#"));
            fontAwesomeCustom.Platforms.Add(ForPlatform("iOS", "FontAwesomeKite14e3f3453-Regular"));
            Resources.Add("FontAwesomeCustom", fontAwesomeCustom);

            var fontAwesomeLight = new OnPlatform<string>();
            fontAwesomeLight.Platforms.Add(ForPlatform("Android", "Fonts/FontAwesome6Light.otf#Light"));
            fontAwesomeLight.Platforms.Add(ForPlatform("iOS", "FA6ProKite14e3f3453-Light"));
            Resources.Add("FontAwesomeLight", fontAwesomeLight);

            var fontAwesomeRegular = new OnPlatform<string>();
            fontAwesomeRegular.Platforms.Add(ForPlatform("Android", "Fonts/FontAwesome6Regular.otf#Regular"));
            fontAwesomeRegular.Platforms.Add(ForPlatform("iOS", "FA6ProKite14e3f3453-Regular"));
            Resources.Add("FontAwesomeRegular", fontAwesomeRegular);

            var fontAwesomeSolid = new OnPlatform<string>();
            fontAwesomeSolid.Platforms.Add(ForPlatform("Android", "Fonts/FontAwesome6Solid.otf#Solid"));
            fontAwesomeSolid.Platforms.Add(ForPlatform("iOS", "FA6ProKite14e3f3453-Solid"));
            Resources.Add("FontAwesomeSolid", fontAwesomeSolid);

            var titleFontFamily = new OnPlatform<string>();
            titleFontFamily.Platforms.Add(ForPlatform("Android", "Fonts/Baloo2-SemiBold.ttf#"));
            titleFontFamily.Platforms.Add(ForPlatform("iOS", "Baloo2-SemiBold"));
            Resources.Add("TitleFontFamily", titleFontFamily);

            string labelRegularFontFamily = "";
            string labelMediumFontFamily = "";
            string labelBoldFontFamily = "";
            string valueLabelRegularFontFamily = "";
            double fontSizeExtraSmall = 0d;
            double fontSizeSmall = 0d;
            double fontSizeMedium = 0d;
            double fontSizeLarge = 0d;
            double fontSizeExtraLarge = 0d;
            double fontSizeExtraExtraLarge = 0d;
            float extraSmallFontSizeInSingleDecimal = 0f;
            float smallFontSizeInSingleDecimal = 0f;
            float mediumFontSizeInSingleDecimal = 0f;
            float largeFontSizeInSingleDecimal = 0f;
            float extraLargeFontSizeInSingleDecimal = 0f;
            float extraExtraLargeFontSizeInSingleDecimal = 0f;

            Resources.Add("FontFamilyLabelRegular", labelRegularFontFamily);
            Resources.Add("FontFamilyLabelMedium", labelMediumFontFamily);
            Resources.Add("FontFamilyLabelBold", labelBoldFontFamily);
            Resources.Add("FontFamilyValueRegular", valueLabelRegularFontFamily);
            Resources.Add("FontSizeExtraSmall", fontSizeExtraSmall);
            Resources.Add("FontSizeSmall", fontSizeSmall);
            Resources.Add("FontSizeMedium", fontSizeMedium);
            Resources.Add("FontSizeLarge", fontSizeLarge);
            Resources.Add("FontSizeExtraLarge", fontSizeExtraLarge);
            Resources.Add("FontSizeExtraExtraLarge", fontSizeExtraExtraLarge);
            Resources.Add("FontSizeExtraSmallAsSingle", extraSmallFontSizeInSingleDecimal);
            Resources.Add("FontSizeSmallAsSingle", smallFontSizeInSingleDecimal);
            Resources.Add("FontSizeMediumAsSingle", mediumFontSizeInSingleDecimal);
            Resources.Add("FontSizeLargeAsSingle", largeFontSizeInSingleDecimal);
            Resources.Add("FontSizeExtraLargeAsSingle", extraLargeFontSizeInSingleDecimal);
            Resources.Add("FontSizeExtraExtraLargeAsSingle", extraExtraLargeFontSizeInSingleDecimal);

            var baseSubtleLabelStyle = new Style(typeof(SubtleLabel)) { ApplyToDerivedTypes = true };
            baseSubtleLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeExtraSmall"));
            baseSubtleLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontFamilyLabelBold"));
            baseSubtleLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            baseSubtleLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 1d });
            baseSubtleLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorHeaderLabel"));
            baseSubtleLabelStyle.Setters.Add(new Setter { Property = Label.TextTransformProperty, Value = TextTransform.Uppercase });
            Resources.Add("BaseSubtleLabelStyle", baseSubtleLabelStyle);

            var baseFieldHeaderLabelStyle = new Style(typeof(FieldHeaderLabel)) { ApplyToDerivedTypes = true };
            baseFieldHeaderLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorHeaderLabel"));
            baseFieldHeaderLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeSmall"));
            baseFieldHeaderLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
            baseFieldHeaderLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.5 });
            baseFieldHeaderLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontFamilyLabelRegular"));
            Resources.Add("BaseFieldHeaderLabelStyle", baseFieldHeaderLabelStyle);

            var basecLabelStyle = new Style(typeof(cLabel)) { ApplyToDerivedTypes = true };
            basecLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorValueText"));
            basecLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontFamilyLabelRegular"));
            basecLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeMedium"));
            Resources.Add("BasecLabelStyle", basecLabelStyle);

            var basecHtmlLabelStyle = new Style(typeof(cHtmlLabel)) { ApplyToDerivedTypes = true };
            basecHtmlLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorValueText"));
            basecHtmlLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontFamilyLabelRegular"));
            basecHtmlLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeLarge"));
            Resources.Add("BasecHtmlLabelStyle", basecHtmlLabelStyle);

            var sectionTitleLabelStyle = new Style(typeof(cLabel)) { ApplyToDerivedTypes = true };
            sectionTitleLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorSecondaryStroke"));
            sectionTitleLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeExtraExtraLarge"));
            sectionTitleLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.35 });
            sectionTitleLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontFamilyLabelRegular"));
            Resources.Add("SectionTitleLabelStyle", sectionTitleLabelStyle);

            var sectionTitleHtmlLabelStyle = new Style(typeof(cHtmlLabel)) { ApplyToDerivedTypes = true };
            sectionTitleHtmlLabelStyle.Setters.Add(DynamicSetter(Label.TextColorProperty, "ColorSecondaryStroke"));
            sectionTitleHtmlLabelStyle.Setters.Add(DynamicSetter(Label.FontSizeProperty, "FontSizeExtraExtraLarge"));
            sectionTitleHtmlLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.35 });
            sectionTitleHtmlLabelStyle.Setters.Add(DynamicSetter(Label.FontFamilyProperty, "FontFamilyLabelRegular"));
            Resources.Add("SectionTitleHtmlLabelStyle", sectionTitleHtmlLabelStyle);

            var basePageStyle = new Style(typeof(cBasePage)) { ApplyToDerivedTypes = true };
            basePageStyle.Setters.Add(DynamicSetter(VisualElement.BackgroundColorProperty, "PageBackgroundColor"));
            Resources.Add(basePageStyle);

            var buttonStyle = new Style(typeof(cButton)) { ApplyToDerivedTypes = true };
            buttonStyle.Setters.Add(DynamicSetter(VisualElement.BackgroundColorProperty, "PageBackgroundColor"));
            Resources.Add(buttonStyle);

            Resources.Add(new Style(typeof(SubtleLabel)) { BasedOn = (Style)Resources["BaseSubtleLabelStyle"] });
            Resources.Add(new Style(typeof(FieldHeaderLabel)) { BasedOn = (Style)Resources["BaseFieldHeaderLabelStyle"] });
            Resources.Add(new Style(typeof(cLabel)) { BasedOn = (Style)Resources["BasecLabelStyle"] });
            Resources.Add(new Style(typeof(cHtmlLabel)) { BasedOn = (Style)Resources["BasecHtmlLabelStyle"] });

            var pickerStyle = new Style(typeof(cPicker)) { ApplyToDerivedTypes = true };
            pickerStyle.Setters.Add(DynamicSetter(Picker.FontSizeProperty, "FontSizeLarge"));
            pickerStyle.Setters.Add(DynamicSetter(Picker.FontFamilyProperty, "FontFamilyValueRegular"));
            Resources.Add(pickerStyle);

            var entryStyle = new Style(typeof(cEntry)) { ApplyToDerivedTypes = true };
            entryStyle.Setters.Add(DynamicSetter(Entry.FontSizeProperty, "FontSizeLarge"));
            entryStyle.Setters.Add(DynamicSetter(Entry.TextColorProperty, "ColorValueText"));
            entryStyle.Setters.Add(DynamicSetter(Entry.FontFamilyProperty, "FontFamilyValueRegular"));
            Resources.Add(entryStyle);

            var editorStyle = new Style(typeof(cEditor)) { ApplyToDerivedTypes = true };
            editorStyle.Setters.Add(DynamicSetter(Editor.FontSizeProperty, "FontSizeLarge"));
            editorStyle.Setters.Add(DynamicSetter(Editor.TextColorProperty, "ColorValueText"));
            editorStyle.Setters.Add(DynamicSetter(Editor.FontFamilyProperty, "FontFamilyValueRegular"));
            Resources.Add(editorStyle);

            var datePickerStyle = new Style(typeof(CustomDatePicker)) { ApplyToDerivedTypes = true };
            datePickerStyle.Setters.Add(DynamicSetter(DatePicker.FontSizeProperty, "FontSizeLarge"));
            datePickerStyle.Setters.Add(DynamicSetter(DatePicker.TextColorProperty, "ColorValueText"));
            datePickerStyle.Setters.Add(DynamicSetter(DatePicker.FontFamilyProperty, "FontFamilyValueRegular"));
            Resources.Add(datePickerStyle);

            var timePickerStyle = new Style(typeof(CustomTimePicker)) { ApplyToDerivedTypes = true };
            timePickerStyle.Setters.Add(DynamicSetter(TimePicker.FontSizeProperty, "FontSizeLarge"));
            timePickerStyle.Setters.Add(DynamicSetter(TimePicker.TextColorProperty, "ColorValueText"));
            timePickerStyle.Setters.Add(DynamicSetter(TimePicker.FontFamilyProperty, "FontFamilyValueRegular"));
            Resources.Add(timePickerStyle);

            Resources.Add("ColorAsHexToColorConverter", new ColorAsHexToColorConverter());
            Resources.Add("DateTimeToTimeConverter", new DateTimeToTimeConverter());
            Resources.Add("InverseBooleanConverter", new InverseBooleanConverter());
            Resources.Add("StringEmptyToBoolConverter", new StringEmptyToBoolConverter());
            Resources.Add("ActivityIsNewToBoolConverter", new ActivityIsNewToBoolConverter());

            Resources.Add("ActivityGroupHeaderTemplate", new DataTemplate(LoadActivityGroupHeaderTemplate));

            Resources.Add("YAxisTitleMargin", new Thickness(0, 0, 6, 0));
            Resources.Add("StatChartPlotOffset", 15d);
            Resources.Add("MinutesToFormattedStringWithLettersConverter", new MinutesToFormattedStringWithLettersConverter());
            Resources.Add("LiquidAmountToFormattedStringConverter", new LiquidAmountToFormattedStringConverter());

            var themeDictionary = new ResourceDictionary();
            themeDictionary.SetAndLoadSource(
                new Uri("ThemeResources/DarkTheme.xaml;assembly=DalbeTro", UriKind.RelativeOrAbsolute),
                "ThemeResources/DarkTheme.xaml",
                typeof(App).GetTypeInfo().Assembly,
                null);
            Resources.Add(themeDictionary);

            Resources.Add("ColorPrimary", default(Color));
            Resources.Add("ColorTextOnPrimary", default(Color));
            Resources.Add("ColorPrimaryShadow", default(Color));
            Resources.Add("ColorPrimaryLight", default(Color));
            Resources.Add("ColorPrimaryDark", default(Color));
            Resources.Add("ColorSecondaryStroke", default(Color));
            Resources.Add("ColorSecondaryFill", default(Color));
            Resources.Add("ColorSecondaryUnselected", default(Color));
            Resources.Add("ColorTertiaryFill", default(Color));
            Resources.Add("ColorTertiaryLabel", default(Color));
            Resources.Add("ColorValueText", default(Color));
            Resources.Add("ColorCheckboxLabel", default(Color));
            Resources.Add("ColorHeaderLabel", default(Color));
            Resources.Add("ColorOsBar", default(Color));
            Resources.Add("PageBackgroundColor", default(Color));
            Resources.Add("ColorPageBackgroundNoSaturation", default(Color));
            Resources.Add("ColorTileBackground", default(Color));
            Resources.Add("ColorNavBarStroke", default(Color));
            Resources.Add("ColorNavBarFill", default(Color));
            Resources.Add("ColorBodyLabel", default(Color));
            Resources.Add("ColorDestructiveFill", default(Color));
            Resources.Add("ColorDestructiveStroke", default(Color));
            Resources.Add("ColorTextOnDestructive", default(Color));
            Resources.Add("ColorCancelFill", default(Color));
            Resources.Add("ColorCancelStroke", default(Color));
            Resources.Add("GradientBrushPrimary", new LinearGradientBrush());
        }
    }
}
