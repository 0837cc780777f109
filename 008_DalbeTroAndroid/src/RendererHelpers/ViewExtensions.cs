using DalbeTro.Android.CustomRenderers.Base;

namespace DalbeTro.Android.RendererHelpers
{
    /// <summary>
    /// Extension form of the renderer helpers, for calls made on the native view itself.
    /// </summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// Clears the view's padding and the Forms underline, as RendererHelper.RemovePadding does.
        /// </summary>
        public static void RemovePadding(this global::Android.Views.View view)
        {
            RendererHelper.RemovePadding(view);
        }
    }
}
