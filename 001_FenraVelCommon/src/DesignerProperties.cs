/*
 * Holds one global mutable flag, IsInDesignTool, which defaults to false.
 */
namespace FenraVel.Common
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool;
    }
}
