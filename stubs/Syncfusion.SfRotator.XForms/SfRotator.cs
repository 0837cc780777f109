// Stand-in for Syncfusion's SfRotator (Syncfusion.SfRotator.XForms, not served here): a ContentView
// that shows the item at SelectedIndex through ItemTemplate; no swiping or dots are drawn.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    /// <summary>
    /// Shows only the item at SelectedIndex. It is rebuilt through ItemTemplate, or the template a
    /// DataTemplateSelector picks, whenever ItemsSource, ItemTemplate or SelectedIndex changes. An
    /// index past the end, a null item or a missing template leaves Content null. EnableAutoPlay,
    /// EnableLooping and the dot colours are stored but never read, so nothing advances on its own
    /// here, unlike Syncfusion's rotator with autoplay on.
    /// </summary>
    public enum NavigationStripMode { Dots, Thumbnail }

    public class SfRotator : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator), null,
                propertyChanged: (b, o, n) => ((SfRotator)b).ShowSelectedItem());
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfRotator), null,
                propertyChanged: (b, o, n) => ((SfRotator)b).ShowSelectedItem());
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfRotator), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfRotator)b).ShowSelectedItem());
        public static readonly BindableProperty EnableAutoPlayProperty =
            BindableProperty.Create(nameof(EnableAutoPlay), typeof(bool), typeof(SfRotator), false);
        public static readonly BindableProperty EnableLoopingProperty =
            BindableProperty.Create(nameof(EnableLooping), typeof(bool), typeof(SfRotator), true);
        public static readonly BindableProperty EnableSwipingProperty =
            BindableProperty.Create(nameof(EnableSwiping), typeof(bool), typeof(SfRotator), true);
        public static readonly BindableProperty NavigationStripModeProperty =
            BindableProperty.Create(nameof(NavigationStripMode), typeof(NavigationStripMode), typeof(SfRotator), NavigationStripMode.Dots);
        public static readonly BindableProperty SelectedDotColorProperty =
            BindableProperty.Create(nameof(SelectedDotColor), typeof(Color), typeof(SfRotator), Color.Default);
        public static readonly BindableProperty UnselectedDotColorProperty =
            BindableProperty.Create(nameof(UnselectedDotColor), typeof(Color), typeof(SfRotator), Color.Default);
        public static readonly BindableProperty DotsBorderColorProperty =
            BindableProperty.Create(nameof(DotsBorderColor), typeof(Color), typeof(SfRotator), Color.Default);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public bool EnableAutoPlay { get => (bool)GetValue(EnableAutoPlayProperty); set => SetValue(EnableAutoPlayProperty, value); }
        public bool EnableLooping { get => (bool)GetValue(EnableLoopingProperty); set => SetValue(EnableLoopingProperty, value); }
        public bool EnableSwiping { get => (bool)GetValue(EnableSwipingProperty); set => SetValue(EnableSwipingProperty, value); }
        public NavigationStripMode NavigationStripMode { get => (NavigationStripMode)GetValue(NavigationStripModeProperty); set => SetValue(NavigationStripModeProperty, value); }
        public Color SelectedDotColor { get => (Color)GetValue(SelectedDotColorProperty); set => SetValue(SelectedDotColorProperty, value); }
        public Color UnselectedDotColor { get => (Color)GetValue(UnselectedDotColorProperty); set => SetValue(UnselectedDotColorProperty, value); }
        public Color DotsBorderColor { get => (Color)GetValue(DotsBorderColorProperty); set => SetValue(DotsBorderColorProperty, value); }

        private void ShowSelectedItem()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var view = template.CreateContent() as View;
            if (view != null)
                view.BindingContext = item;
            Content = view;
        }
    }
}
