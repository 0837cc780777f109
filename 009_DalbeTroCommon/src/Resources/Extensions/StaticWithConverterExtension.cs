/*
 * Resolves a static member the same way x:Static does, then passes that value through Converter
 * with Parameter. The result becomes the markup value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.Resources.Extensions
{
    /// <summary>
    /// Makes Member the content property, so the member can be written as the extension's unnamed
    /// argument.
    /// </summary>
    [ContentProperty(nameof(Member))]
    public class StaticWithConverterExtension : IMarkupExtension
    {
        public string Member { get; set; }

        public IValueConverter Converter { get; set; }

        public object Parameter { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var staticValue = new StaticExtension() { Member = this.Member }.ProvideValue(serviceProvider);
            // Converter must be set before this runs. The target type is passed as null, so a
            // converter used here must not rely on it.
            return this.Converter.Convert(staticValue, null, this.Parameter, CultureInfo.DefaultThreadCurrentUICulture);
        }
    }
}
