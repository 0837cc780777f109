using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.Resources.Extensions
{
    /// <summary>
    /// Creates a Markup extension for grabbing a value at the time the Item containing the exstension is built.
    /// This is because we do not have a Observable collection and we don't need one since we're just using the values
    /// That are initialized for a page load and refreshing them is exepnsive.
    /// </summary>
    public class OneTimeBindingExtension : IMarkupExtension
    {
        public object Source { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// The value is read once when the XAML is built, and later changes to the property are not
        /// seen. A null Source yields null.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            object source = Source;
            if (source == null)
            {
                return null;
            }
            // The property is looked up by name through reflection. If Path names no public
            // property, GetRuntimeProperty returns null and GetValue throws.
            return source.GetType().GetRuntimeProperty(Path).GetValue(source);
        }
    }
}
