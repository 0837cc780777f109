/*
 * Holds one theme's colours and has no logic of its own. Every property can be set freely and
 * keeps Color's default until something fills it. Each property is published under "Color" plus
 * its name, so renaming a property here also changes the resource key that pages look up. The
 * property and every use of that key must therefore change together.
 */
using Xamarin.Forms;

namespace DalbeTro.ThemeResources
{
    /// <summary>
    /// The colours of one theme worked out for one accent colour; each is published as the
    /// application resource "Color" + its name (PageBackground as "PageBackgroundColor").
    /// </summary>
    public class ThemeColorSet
    {
        public Color Primary { get; set; }
        public Color TextOnPrimary { get; set; }
        public Color PrimaryShadow { get; set; }
        public Color PrimaryLight { get; set; }
        public Color PrimaryDark { get; set; }
        public Color SecondaryStroke { get; set; }
        public Color SecondaryFill { get; set; }
        public Color SecondaryUnselected { get; set; }
        public Color TertiaryFill { get; set; }
        public Color TertiaryLabel { get; set; }
        public Color ValueText { get; set; }
        public Color CheckboxLabel { get; set; }
        public Color HeaderLabel { get; set; }
        public Color OsBar { get; set; }
        public Color PageBackground { get; set; }
        public Color PageBackgroundNoSaturation { get; set; }
        public Color TileBackground { get; set; }
        public Color NavBarStroke { get; set; }
        public Color NavBarFill { get; set; }
        public Color BodyLabel { get; set; }
        public Color DestructiveFill { get; set; }
        public Color DestructiveStroke { get; set; }
        public Color TextOnDestructive { get; set; }
        public Color CancelFill { get; set; }
        public Color CancelStroke { get; set; }
    }
}
