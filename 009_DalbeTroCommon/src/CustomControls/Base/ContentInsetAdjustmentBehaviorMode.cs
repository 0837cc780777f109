/*
 * Two modes with fixed numbers; Default is zero, so it is the default.
 */
namespace DalbeTro.Common.CustomControls.Base
{
    public enum ContentInsetAdjustmentBehaviorMode
    {
        Default = 0,
        Never = 1,
    }
}
