/*
 * Draws an IconView by finding its Source among the embedded resources of the assembly that holds
 * CommonBootStrapper. The image is decoded to a bitmap, tinted with Foreground and shown in a
 * native ImageView. The image is rebuilt on element attach and on each Source or Foreground
 * change. UpdateBitmap is async void, so callers don't wait for it; after the await, Element and
 * _isDisposed are checked again before the control is touched. The static resource helpers share
 * one cached list of manifest resource names, filled from the first assembly passed and reused for
 * every later call.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Graphics.Drawables.Shapes;
using DalbeTro.Common.CustomControls;
using DalbeTro.Android.RendererHelpers;
using System.Collections.Generic;
using Xamarin.Forms.Platform.Android.AppCompat;
using Bitmap = Android.Graphics.Bitmap;
using FenraVel.Common.Services;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms.Internals;

namespace DalbeTro.Android.CustomRenderers
{
    public class IconViewRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<IconView, global::Android.Widget.ImageView>
    {
        /// <summary>
        /// Set by the first Dispose call and read by UpdateBitmap, so that work still in flight
        /// stops on a torn-down renderer.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Static, so the list is shared by every renderer instance and every helper call.
        /// </summary>
        private static string[] _resourceNames;

        public IconViewRenderer(Context context) : base(context) { AutoPackage = false; }

        protected override void Dispose(bool disposing)
        {
            // A repeated Dispose call returns without calling the base a second time.
            if (_isDisposed)
                return;

            _isDisposed = true;
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<IconView> e)
        {
            base.OnElementChanged(e);

            // The ImageView is created only on first attach; when the element is replaced, the
            // existing control is kept.
            if (e.OldElement == null)
            {
                SetNativeControl(new global::Android.Widget.ImageView(Context));
            }

            UpdateBitmap(e.OldElement);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Both a Source change and a Foreground change rebuild the drawable from the resource,
            // because the tint is applied to a freshly decoded copy.
            if (e.PropertyName == IconView.SourceProperty.PropertyName)
            {
                UpdateBitmap();
            }
            else if (e.PropertyName == IconView.ForegroundProperty.PropertyName)
            {
                UpdateBitmap();
            }
        }

        private async void UpdateBitmap(IconView previous = null)
        {
            // With no element, an empty or whitespace source, or no control, the current drawable
            // stays as it is.
            if (Element == null || string.IsNullOrWhiteSpace(Element.Source) || this.Control == null)
            {
                return;
            }

            if (_isDisposed == true)
                return;

            System.IO.Stream stream = default;
            Bitmap bitmap = default;
            BitmapDrawable mutable = default;
            Drawable mutated = default;

            try
            {
                var path = Element.Source;
                stream = GetEmbeddedResourceStream(typeof(CommonBootStrapper).Assembly, path);
                // These using declarations end with the try block, after the drawable has already
                // been handed to the ImageView.
                using var nativeResized = bitmap = await BitmapFactory.DecodeStreamAsync(stream);
                using var mutableDrawable = mutable = new BitmapDrawable(global::Android.App.Application.Context.Resources, bitmap);
                // Mutate gives the drawable its own state, so the color filter and alpha below do
                // not spread to other drawables that share its constant state.
                mutated = mutable.Mutate();

                // The element may have been detached, or the renderer disposed, while decoding was
                // awaited.
                if (Element == null || _isDisposed == true)
                    return;

                // SrcAtop keeps the bitmap's alpha mask and paints Foreground over its visible
                // pixels, so the icon takes the foreground color in its own shape.
                mutated.SetColorFilter(new PorterDuffColorFilter(Element.Foreground.ToAndroid(), PorterDuff.Mode.SrcAtop));
                // The alpha byte runs from 0 to 255; a Foreground with 0.5 alpha gives an alpha
                // near 128.
                mutated.Alpha = Element.Foreground.ToAndroid().A;

                var oldDrawable = this.Control.Drawable;
                if (oldDrawable != null)
                {
                    // The previous drawable is disposed on a thread-pool task, and any failure
                    // there goes to analytics.
                    Task.Run(() =>
                    {
                        try
                        {
                            oldDrawable?.Dispose();
                        }
                        catch (Exception ex)
                        {
                            GlobalServices.Analytics.TrackError(ex, nameof(IconViewRenderer) + "." + nameof(UpdateBitmap), "Dispose");
                        }
                    });
                }
                // After the new drawable is set, NativeSizeChanged makes Forms measure the element
                // again, because the image size may have changed.
                this.Control.SetImageDrawable(mutated);
                ((IVisualElementController)Element).NativeSizeChanged();
            }
            catch (Exception ex)
            {
                // An error that occurs after detach or dispose is dropped without a report.
                if (Element == null || _isDisposed == true)
                    return;

                // Each key starts as "unknown", so the report keeps the earlier values if the
                // block below fails partway. The "path" key is added only if the block reaches it.
                Dictionary<string, string> properties = new Dictionary<string, string>();
                properties["Element"] = "unknown";
                properties["stream"] = "unknown";
                properties["bitmap"] = "unknown";
                properties["mutable"] = "unknown";
                properties["mutated"] = "unknown";

                // ToString calls on native wrappers may throw; swallowing that keeps the original
                // error report going.
                try
                {
                    properties["Element"] = Element == null ? "null" : Element.ToString();
                    properties["path"] = Element == null ? "null" : Element.Source;
                    properties["stream"] = stream == null ? "null" : stream.ToString();
                    properties["mutable"] = mutable == null ? "null" : mutable.ToString();
                    properties["mutated"] = mutated == null ? "null" : mutated.ToString();
                    properties["bitmap"] = bitmap == null ? "null" : bitmap.ToString();
                }
                catch
                {
                    // Ignore
                }
                GlobalServices.Analytics.TrackError(ex, properties);
            }
            finally
            {
                stream = null;
                bitmap = null;
                mutable = null;
                mutated = null;
            }
        }

        /// <summary>
        /// Gets the embedded resource stream.
        /// </summary>
        /// <returns>The embedded resource stream.</returns>
        /// <param name="assembly">Assembly.</param>
        /// <param name="resourceFileName">Resource file name.</param>
        public static Stream GetEmbeddedResourceStream(Assembly assembly, string resourceFileName)
        {
            // The list is filled once; a later call that passes a different assembly still
            // searches this list.
            if (_resourceNames == null)
            {
                _resourceNames = assembly.GetManifestResourceNames();
            }

            // An embedded resource's EmbeddedResourceID is built using the following pattern: [Default NameSpace].[Folder Name if any].[filename with extension]
            // It is also case sensitive; therefore, it should be a unique name per resource. 
            string[] names = _resourceNames.Where(x => x.EndsWith(resourceFileName, StringComparison.CurrentCultureIgnoreCase)).ToArray();
            // Matching uses the end of the name and ignores case. For example, "icon.png" matches
            // "Root.Images.icon.png" but also "Root.Images.my_icon.png", which leads to the
            // multiple-match exception.
            if (names.Any() == false)
            {
                // No match throws, so UpdateBitmap's catch reports a missing icon.
                throw new Exception(string.Format("Resource ending with {0} not found.", resourceFileName));
            }
            else if (names.Count() > 1)
            {
                // With several matches, the message lists every matching name, one per line.
                throw new Exception(string.Format("Multiple resources ending with {0} found: {1}{2}", resourceFileName, Environment.NewLine, string.Join(Environment.NewLine, names)));
            }

            // The caller owns the returned stream.
            return assembly.GetManifestResourceStream(names.Single());
        }

        /// <summary>
        /// Gets the embedded resource bytes.
        /// </summary>
        /// <returns>The embedded resource bytes.</returns>
        /// <param name="assembly">Assembly.</param>
        /// <param name="resourceFileName">Resource file name.</param>
        public static byte[] GetEmbeddedResourceBytes(Assembly assembly, string resourceFileName)
        {
            // Reads the whole resource into memory and returns it as a byte array.
            var stream = GetEmbeddedResourceStream(assembly, resourceFileName);
            using (var memoryStream = new System.IO.MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Gets the embedded resource string.
        /// </summary>
        /// <returns>The embedded resource string.</returns>
        /// <param name="assembly">Assembly.</param>
        /// <param name="resourceFileName">Resource file name.</param>
        public static string GetEmbeddedResourceString(Assembly assembly, string resourceFileName)
        {
            // StreamReader detects the encoding from a byte-order mark and otherwise uses UTF-8;
            // disposing the reader also closes the resource stream.
            using (var reader = new StreamReader(GetEmbeddedResourceStream(assembly, resourceFileName)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
