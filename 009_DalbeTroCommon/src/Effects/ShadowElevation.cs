/*
 * Two shadow elevation levels; Level1 is zero and therefore the default.
 */
namespace DalbeTro.Common.Effects
{
    public enum ShadowElevation
    {
        Level1,
        Level2
    }
}
