/*
 * Lays out a list of items as a single-row grid, with one auto-width column per non-null item,
 * each holding a cell built from ItemTemplate and bound to its item. Assigning SelectedItemSource
 * triggers the rebuild through its property-changed callback. ItemTemplate, ScreenWidth,
 * ItemTemplatePadding and IsCellSpacingRequired have no callbacks, so they must be set before the
 * list arrives to take effect. Each cell is fifteen percent of ScreenWidth wide, and the grid's
 * width request totals those widths plus optional spacing. ResetTemplates empties the list, the
 * cells and the template.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Rotators
{
    public class DynamicTemplateContainer<T> : ContentView
    {
        #region Fields

        /// <summary>
        /// cell spacing
        /// </summary>
        float cellSpacing;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Starts with a grid of one star-height row so the first rebuild finds a Grid in Content;
        /// columns are added only when a list arrives.
        /// </summary>
        public DynamicTemplateContainer()
        {
            var gridLengthTypeConverter = new GridLengthTypeConverter();
            this.Content = new Grid()
            {
                RowDefinitions =
            {
                new RowDefinition { Height = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("*") },
            }
            };
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Defines Content Template
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate),
                                    typeof(DataTemplate),
                                    typeof(DynamicTemplateContainer<T>),
                                    default(DataTemplate));

        /// <summary>
        /// Gets or sets content template
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }



        /// <summary>
        /// Content Template Padding
        /// </summary>
        public static readonly BindableProperty ItemTemplatePaddingProperty =
            BindableProperty.Create(nameof(ItemTemplatePadding),
                                    typeof(Thickness),
                                    typeof(DynamicTemplateContainer<T>),
            default(Thickness));

        /// <summary>
        /// Gets or sets content template padding
        /// </summary>
        public Thickness ItemTemplatePadding
        {
            get { return (Thickness)GetValue(ItemTemplatePaddingProperty); }
            set { SetValue(ItemTemplatePaddingProperty, value); }
        }


        /// <summary>
        /// Defines SelectedItemSource
        /// </summary>
        public static readonly BindableProperty SelectedItemSourceProperty =
            BindableProperty.Create("SelectedItemSource",
                                    typeof(List<T>),
                                    typeof(DynamicTemplateContainer<T>),
                                    new List<T>(),
                                    propertyChanged: OnSelectedItemSourceChanged);

        /// <summary>
        /// Gets or sets SelectedItemSource
        /// </summary>
        public List<T> SelectedItemSource
        {
            get { return (List<T>)GetValue(SelectedItemSourceProperty); }
            set { SetValue(SelectedItemSourceProperty, value); }
        }


        /// <summary>
        /// Page width
        /// </summary>
        public static readonly BindableProperty PageWidthProperty =
            BindableProperty.Create(nameof(PageWidth),
                                    typeof(int),
                                    typeof(DynamicTemplateContainer<T>),
                                    default(int));

        /// <summary>
        /// Gets or sets PageWidth
        /// </summary>
        public int PageWidth
        {
            get { return (int)GetValue(PageWidthProperty); }
            set { SetValue(PageWidthProperty, value); }
        }


        /// <summary>
        /// Defines ScreenWidth
        /// </summary>
        public static readonly BindableProperty ScreenWidthProperty =
            BindableProperty.Create(nameof(ScreenWidth),
                                    typeof(int),
                                    typeof(DynamicTemplateContainer<T>),
                                    default(int));

        /// <summary>
        /// Gets or sets ScreenWidth
        /// </summary>
        public int ScreenWidth
        {
            get { return (int)GetValue(ScreenWidthProperty); }
            set { SetValue(ScreenWidthProperty, value); }
        }


        /// <summary>
        /// Defines IsCellSpacingRequired
        /// </summary>
        public static readonly BindableProperty IsCellSpacingRequiredProperty =
            BindableProperty.Create(nameof(IsCellSpacingRequired),
                                    typeof(bool),
                                    typeof(DynamicTemplateContainer<T>),
                                    default(bool));

        /// <summary>
        /// Gets or sets IsCellSpacingRequired
        /// </summary>
        public bool IsCellSpacingRequired
        {
            get { return (bool)GetValue(IsCellSpacingRequiredProperty); }
            set { SetValue(IsCellSpacingRequiredProperty, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Occurs when [selected item source changed].
        /// </summary>
        /// <param name="bindableObject">The bindable object.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        static void OnSelectedItemSourceChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            // Reassigning the property stores the list it already holds; the rebuild then uses
            // whatever template and widths are set at this moment.
            var control = bindableObject as DynamicTemplateContainer<T>;
            control.SelectedItemSource = (List<T>)newValue;
            control.CreateTemplateView(control.SelectedItemSource);
        }

        /// <summary>
        /// Creates the template view.
        /// </summary>
        /// <param name="itemSource">The item source.</param>
        void CreateTemplateView(List<T> itemSource)
        {
            // A null or empty list leaves the current content and cells untouched, which lets
            // ResetTemplates assign an empty list without triggering a rebuild.
            if (itemSource != null && itemSource.Count > 0)
            {

                // Without a template the grid is dropped entirely; a later list with a template
                // builds a new one.
                if (ItemTemplate != null)
                {
                    // count is the next column index and advances only for non-null items; width
                    // accumulates the requested total across them.
                    int count = 0;
                    int width = 0;
                    var gridLengthTypeConverter = new GridLengthTypeConverter();
                    // Content is null after a list arrived with no template, so a fresh one-row
                    // grid is created before cells are added.
                    if (!(Content is Grid))
                        Content = new Grid { RowDefinitions = { new RowDefinition { Height = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("*") } } };
                    var parentContainer = (Content as Grid).Children;
                    (Content as Grid).ColumnSpacing = 20;
                    var rowDefinition = (Content as Grid).RowDefinitions;
                    (Content as Grid).ColumnDefinitions = new ColumnDefinitionCollection();

                    foreach (var child in itemSource)
                    {

                        // Null entries are skipped before a column is added, so the columns stay
                        // contiguous with no empty slot.
                        if (child == null)
                            continue;
                        (Content as Grid).ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("Auto") });
                        // Integer arithmetic truncates: a ScreenWidth of 390 gives 5850 / 100 =
                        // 58, and the default ScreenWidth of 0 gives zero-width cells.
                        var space = (ScreenWidth * 15) / 100;
                        var greed = new Grid()
                        {
                            WidthRequest = space,
                        };
                        // A selector picks a template per item, so one list can mix cell layouts,
                        // while a plain template gives every cell the same layout; the as View
                        // cast yields null if the content isn't a View.
                        if (ItemTemplate is DataTemplateSelector)
                        {
                            greed.Children.Add(((DataTemplateSelector)ItemTemplate).SelectTemplate(child, greed).CreateContent() as View);

                        }
                        else
                        {
                            greed.Children.Add(ItemTemplate.CreateContent() as View);
                        }

                        (Content as Grid).Children.Add(greed, count, 0);
                        // Once set, the field stays 20 for this instance; it only adds to the
                        // width request, while the grid's own ColumnSpacing of 20 separates
                        // columns on screen.
                        if (IsCellSpacingRequired)
                            cellSpacing = 20;

                        // The cell's binding context flows down to the template content inside it,
                        // so the template's bindings resolve against this item.
                        greed.BindingContext = child;
                        greed.SetValue(Grid.ColumnProperty, count);
                        greed.SetValue(Grid.RowProperty, 0);

                        greed.Padding = ItemTemplatePadding;
                        // With ScreenWidth 400 and spacing on, each item adds 60 + 20 = 80, so
                        // three items request 240.
                        width += space + (int)cellSpacing;
                        // The update is posted without awaiting, and the lambda captures the width
                        // variable rather than its value, so an update that runs after later
                        // iterations sets the larger total reached by then.
                        Device.InvokeOnMainThreadAsync(() =>
                        {
                            (Content as Grid).WidthRequest = width;
                        });
                        count++;

                    }

                }
                else
                {
                    this.Content = null;
                }
            }
        }

        /// <summary>
        /// Resets the templates.
        /// </summary>
        public void ResetTemplates()
        {
            // The empty list fires the change callback, which does nothing for an empty list, so
            // the cells are cleared directly; with the template nulled afterwards, the next
            // non-empty list drops the grid until a template is set again.
            this.SelectedItemSource = new List<T>();
            (Content as Grid)?.Children?.Clear();


            this.ItemTemplate = null;
        }

        #endregion Methods
    }
}
