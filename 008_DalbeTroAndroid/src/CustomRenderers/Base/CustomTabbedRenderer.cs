/*
 * Styles the Material tab strip of a tabbed page. When the element is attached, it paints a
 * vertical gradient background and sets an elevation chosen by theme. It also marks the selected
 * tab with a bold typeface, and refreshes the typefaces whenever the current page or the
 * unselected tab colour changes. The two typefaces are loaded once into static fields and shared
 * by all instances. When a badge is flagged as shown and the Learn page becomes current, that
 * badge is removed.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Android.CustomRenderers.Base;
using DalbeTro.ThemeResources;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;
using Google.Android.Material.Badge;
using Google.Android.Material.Tabs;
using Android.Views;
using Xamarin.Forms;
using FenraVel.Common.PCL.Contracts.Services.Analytics;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomTabbedRenderer : TabbedPageRenderer
    {
        /// <summary>
        /// Static and loaded on first construction, so every renderer reuses the same OpenSans
        /// regular and bold fonts.
        /// </summary>
        private static Typeface _unSelectedTypeface;
        private static Typeface _selectedTypeface;

        private bool _isDisposed;
        private bool _badgeIsDisplayed;
        private static HashSet<string> _nonRedBadgeColors;

        public CustomTabbedRenderer(Context context) : base(context)
        {

            if (_unSelectedTypeface == null)
            {
                _unSelectedTypeface = AndroidX.Core.Content.Resources.ResourcesCompat.GetFont(context, Resource.Font.OpenSans_Regular);
            }

            if (_selectedTypeface == null)
            {
                _selectedTypeface = AndroidX.Core.Content.Resources.ResourcesCompat.GetFont(context, Resource.Font.OpenSans_Bold);
            }
        }

        static HashSet<string> NonRedBadgeColors => _nonRedBadgeColors ??= new HashSet<string>(GlobalConstants.AvailableColors.Where(c => c.ColorEnum switch
        {
            var colorEnum when colorEnum >= ColorEnum.Blue && colorEnum <= ColorEnum.DeepBlue => true,
            ColorEnum.Green => true,
            _ => false
        }).Select(c => c.Color));

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.TabbedPage> e)
        {
            base.OnElementChanged(e);
            // The tab strip is looked up by id and may be absent; in that case no styling is
            // applied.
            TabLayout tabbedLayout = FindViewById<TabLayout>(Resource.Id.sliding_tabs);

            if (tabbedLayout != null)
            {
                Xamarin.Forms.Color bgColor = ColorResourceManager.CurrentColorSet.PrimaryDark;
                // The gradient runs from NavBarFill at the top to PrimaryDark darkened by a share
                // of its own luminosity: 38% in the dark theme and 50% otherwise. For example, a
                // PrimaryDark luminosity of 0.4 gives a step of 0.2 and an end luminosity of 0.2,
                // or a step of 0.152 and an end luminosity of 0.248 in the dark theme.
                double step = ThemeManager.CurrentTheme == ThemeEnum.Dark ? bgColor.Luminosity * 0.38 : bgColor.Luminosity * 0.50;
                global::Android.Graphics.Color primaryColor = ColorResourceManager.CurrentColorSet.NavBarFill.ToAndroid();
                GradientDrawable gradient = new GradientDrawable(GradientDrawable.Orientation.TopBottom, new int[] { primaryColor, bgColor.AddLuminosity(-step).ToAndroid() });
                // The previous background drawable is disposed before the gradient replaces it.
                tabbedLayout.Background?.Dispose();
                tabbedLayout.Background = gradient;

                // The Cobalt theme draws the strip flat. Other themes get elevation 6, and on API
                // 28 and later, where that setter exists, the ambient shadow is tinted to the top
                // colour.
                if (ThemeManager.CurrentTheme == ThemeEnum.Cobalt)
                {
                    tabbedLayout.Elevation = 0;
                }
                else
                {
                    if ((int)Build.VERSION.SdkInt >= 28) tabbedLayout.SetOutlineAmbientShadowColor(primaryColor);
                    tabbedLayout.Elevation = 6;
                }

                
                // On first attach, the selected tab is taken from the tab strip's own selected
                // position.
                for (var i = 0; i < tabbedLayout.TabCount; i++)
                {
                    var currentTab = tabbedLayout.GetTabAt(i);
                    SetTabTypeface(currentTab, i == tabbedLayout.SelectedTabPosition);
                }
            }
        }

        private void StartBlinkingBadge()
        {
            //If the badge has gone or the pages aren't on top, don't continue
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (GlobalSettings.AppSettings.MarketingAnalytics.BreastFeedingTrainingOfferViewed == false && _badgeIsDisplayed && !_isDisposed)
                {
                    if (App.NavigationPage.Navigation.NavigationStack[App.NavigationPage.Navigation.NavigationStack.Count - 1] != Element ||
                        App.NavigationPage.Navigation.ModalStack.Count > 0 || GlobalSettings.IsPopUpDisplayed)
                    {
                        return true;
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        TabLayout tabbedLayout = null;
                        try
                        {
                            tabbedLayout = FindViewById<TabLayout>(Resource.Id.sliding_tabs);
                        }
                        catch (Exception ex)
                        {
                            GlobalServices.Analytics.TrackKnownErrorEvent(nameof(CustomTabbedRenderer) + "." + nameof(FindViewById), ex);
                        }

                        if (tabbedLayout != null && tabbedLayout.TabCount == 3)
                        {
                            try
                            {
                                var trainingTab = tabbedLayout.GetTabAt(1);
                                if (trainingTab != null && trainingTab.Text == FenraVel.Resx.Settings.Marketing.Locale_TrainingOffer.Learn_TabLabel)
                                {
                                    if (trainingTab.Badge != null)
                                    {
                                        trainingTab.RemoveBadge();
                                    }
                                    else
                                    {
                                        global::Android.Graphics.Color androidColor = global::Android.Graphics.Color.Red;
                                        var primaryColor = ColorResourceManager.CurrentColorSet.Primary;
                                        if (NonRedBadgeColors.Contains(primaryColor.ToHex()))
                                        {
                                            androidColor = global::Android.Graphics.Color.LawnGreen;
                                        }
                                        var badge = trainingTab.OrCreateBadge;
                                        badge.BackgroundColor = androidColor;
                                        badge.BadgeTextColor = androidColor;
                                        badge.Number = 1;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                GlobalServices.Analytics.TrackKnownErrorEvent(nameof(CustomTabbedRenderer) + "." + nameof(TabLayout.GetTabAt), ex);
                            }
                        }
                    });
                    return true;
                }
                else
                {
                    return false;
                }
            });
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "CurrentPage" || e.PropertyName == "UnselectedTabColor")
            {
                TabLayout tabbedLayout = FindViewById<TabLayout>(Resource.Id.sliding_tabs);
                if (tabbedLayout != null)
                {
                    // Here the selected index comes from the page list. If the current page is not
                    // among the children, IndexOf returns -1 and every tab is drawn unselected.
                    var selectedPosition = Element.Children.IndexOf(Element.CurrentPage);
                    for (var i = 0; i < tabbedLayout.TabCount; i++)
                    {
                        var currentTab = tabbedLayout.GetTabAt(i);
                        SetTabTypeface(currentTab, selectedPosition == i);
                    }

                    // When a badge is flagged as shown and the Learn page has become current, the
                    // badge on the second tab is removed and the flag cleared. This happens only
                    // if that tab carries the Learn label.
                    if (_badgeIsDisplayed)
                    {
                        //tab is changed to the breastfeeding/training one so badge no longer needed
                        if (Element?.CurrentPage?.Title != FenraVel.Resx.Settings.Marketing.Locale_TrainingOffer.Learn_TabLabel) return;
                        if (tabbedLayout != null)
                        {
                            var trainingTab = tabbedLayout.GetTabAt(1);
                            if (trainingTab != null && trainingTab.Text == FenraVel.Resx.Settings.Marketing.Locale_TrainingOffer.Learn_TabLabel)
                            {
                                trainingTab.RemoveBadge();
                                _badgeIsDisplayed = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With system fonts, the default typeface is used and boldness comes from the style.
        /// Otherwise the bold or regular font file carries the weight and the style stays Normal.
        /// Every TextView child of the tab view is updated, and any exception leaves the tab as it
        /// was.
        /// </summary>
        private void SetTabTypeface(Google.Android.Material.Tabs.TabLayout.Tab tab, bool isSelected)
        {
            try
            {
                for (var i = 0; i < ((ViewGroup)tab.View).ChildCount; i++)
                {
                    global::Android.Widget.TextView view = ((ViewGroup)tab.View).GetChildAt(i) as global::Android.Widget.TextView;
                    if (view != null)
                    {
                        if (GlobalSettings.AppSettings.UseDefaultSystemFonts)
                        {
                            view.SetTypeface(null, isSelected ? global::Android.Graphics.TypefaceStyle.Bold : global::Android.Graphics.TypefaceStyle.Normal);
                        }
                        else
                        {
                            view.SetTypeface(isSelected ? _selectedTypeface : _unSelectedTypeface, global::Android.Graphics.TypefaceStyle.Normal);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            _isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
