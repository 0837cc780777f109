/*
 * Keeps a PropertyChanged subscription on the navigation page's current page while that page is a
 * cTabbedPage. RefreshSubTitle is called when the element is set, when the current page changes
 * and when the tabbed page's SubTitle changes.
 */
using System.ComponentModel;
using DalbeTro.Android;
using DalbeTro.Android.CustomRenderers.Base;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomNavigationRenderer : NavigationPageRenderer
    {
        private cTabbedPage _currentPage;
        private int _subTitleColor;

        public CustomNavigationRenderer(global::Android.Content.Context context) : base(context)
        {
            _subTitleColor = Color.White
                .MultiplyAlpha(.8)
                .ToAndroid();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            // Any subscription from the previous element is removed first, so the old page no
            // longer calls back into this renderer.
            if (_currentPage != null)
            {
                _currentPage.PropertyChanged -= currentPage_PropertyChanged;
                _currentPage = null;
            }

            // Only a cTabbedPage is tracked; for any other page, or when there is no new element,
            // the field stays null.
            if (e.NewElement?.CurrentPage is cTabbedPage)
            {
                _currentPage = (cTabbedPage)Element.CurrentPage;
                _currentPage.PropertyChanged += currentPage_PropertyChanged;
            }

            RefreshSubTitle();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // When the new current page is a cTabbedPage, it is stored and subscribed. Otherwise
            // the old page is unsubscribed and the field cleared.
            if (e.PropertyName == nameof(NavigationPage.CurrentPage))
            {
                if (Element?.CurrentPage is cTabbedPage)
                {
                    _currentPage = (cTabbedPage)Element.CurrentPage;
                    _currentPage.PropertyChanged += currentPage_PropertyChanged;
                }
                else
                {
                    if (_currentPage != null)
                    {
                        _currentPage.PropertyChanged -= currentPage_PropertyChanged;
                    }

                    _currentPage = null;
                }

                RefreshSubTitle();
            }
        }

        private void currentPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the tabbed page are ignored.
            if (e.PropertyName == nameof(cTabbedPage.SubTitle))
            {
                RefreshSubTitle();
            }
        }

        private void RefreshSubTitle()
        {
        }
    }
}
