/*
 * Defines a fixed list of named color choices, with BrandColor first and the named hues after it.
 */
namespace FenraVel.Models.Setting
{
    public enum ColorEnum
    {
        /// <summary>
        /// Numbers are implicit, so BrandColor is 0 and Gray is 27, and inserting or reordering
        /// members renumbers every member after that point.
        /// </summary>
        BrandColor,
        Red,
        Magenta,
        Purple,
        Lavender,
        Pink,
        Pearl,
        Peach,
        Mango,
        Orange,
        Apricot,
        Mandarin,
        Lemon,
        Brown,
        Green,
        DarkSea,
        Lime,
        Mint,
        Sage,
        Teal,
        BabyBlue,
        Blue,
        SeaBlue,
        Periwinkle,
        Slate,
        Cobalt,
        DeepBlue,
        Gray
    }
}
