/*
 * Adds a drop shadow to a Forms element's native view, using the radius, opacity, color, offsets
 * and elevation from the ShadowEffect attached properties. Each listed property change leads to
 * RefreshShadow. It waits until both width and height have been reported, skips the dark theme,
 * and returns early when nothing differs from the last applied values. Plain text views get a text
 * shadow layer; other views get an outline and an elevation, with clipping turned off on nearby
 * ancestors.
 */
using System.ComponentModel;
using Android.Graphics;
using Android.OS;
using Android.Views;
using DalbeTro.Common.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using View = Android.Views.View;

namespace DalbeTro.Android.Effects
{
	public class PlatformShadowEffect : PlatformEffect
	{
		private const float DefaultRadius = 10f;
		private const float DefaultOpacity = 1f;

		/// <summary>
		/// Each is set once the element reports its width or height. Until both are set, the view
		/// has no real size and RefreshShadow does nothing.
		/// </summary>
		private bool _hasWidthBeenInpc;
		private bool _hasHeightBeenInpc;

		/// <summary>
		/// These hold the values from the last applied shadow; RefreshShadow compares against them
		/// to skip repeated work.
		/// </summary>
		private string _currentColor;
		private float _currentOpacity;

		private float _currentOffsetX;
		private float _currentOffsetY;

		private float _currentRadius;
		private int _currentCornerRadius;

		private ShadowElevation _currentElevation;

		private int _currentHeight;
		private int _currentWidth;

		private View View => (Control ?? Container);

		protected override void OnAttached()
		{
			RefreshShadow();
		}

		protected override void OnDetached()
		{
			if (View == null)
			{
				return;
			}

			View.Elevation = 0;
		}

		protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
		{
			base.OnElementPropertyChanged(args);

			if (View == null)
			{
				return;
			}

			if (args.PropertyName == VisualElement.WidthProperty.PropertyName)
			{
				_hasWidthBeenInpc = true;
			}

			if (args.PropertyName == VisualElement.HeightProperty.PropertyName)
			{
				_hasHeightBeenInpc = true;
			}

			// Only these property names cause a refresh. Width and Height are included because the
			// outline depends on the view's size.
			switch (args.PropertyName)
			{
				case "Color":
				case "Width":
				case "Opacity":
				case "OffsetX":
				case "OffsetY":
				case "Radius":
				case "Height":
				case "BackgroundColor":
				case "CornerRadius":
					RefreshShadow();
					break;
			}
		}

		class ShadowOutlineProvider : ViewOutlineProvider
		{
			private readonly float offsetX;
			private readonly float offsetY;
			private readonly float cornerRadius;

			public ShadowOutlineProvider(float offsetX, float offsetY, float cornerRadius)
			{
				this.offsetX = offsetX;
				this.offsetY = offsetY;
				this.cornerRadius = cornerRadius;
			}

			public override void GetOutline(View view, Outline outline)
			{
				// The rectangle runs from the offsets to the view's width and height. With offsets
				// 4 and 4 on a 100×50 view it covers (4,4) to (100,50).
				outline?.SetRoundRect((int)offsetX, (int)offsetY, view?.Width ?? 0, view?.Height ?? 0, cornerRadius);
			}
		}

		private void RefreshShadow()
        {
            if (View == null)
            {
                return;
            }

            if (!_hasWidthBeenInpc || !_hasHeightBeenInpc)
            {
                return;
            }

            if (ThemeResources.ThemeManager.CurrentTheme == ThemeResources.ThemeEnum.Dark)
            {
                return;
            }

            float radius = (float)ShadowEffect.GetRadius(Element);

			// A negative radius or opacity counts as unset and falls back to 10 or 1.
			if (radius < 0.0f)
            {
                radius = DefaultRadius;
            }

			double opacity = ShadowEffect.GetOpacity(Element);

			if (opacity < 0.0)
            {
                opacity = DefaultOpacity;
            }

			Color color = ShadowEffect.GetColor(Element);
            // A default color is left unchanged. Otherwise its alpha is scaled by opacity, so
            // alpha 1 with opacity 0.5 becomes 0.5.
            if (!color.IsDefault)
            {
				color = color.MultiplyAlpha(opacity);
            }

			string hexColor = color.ToHex();

            float offsetX = (float)ShadowEffect.GetOffsetX(Element);
            float offsetY = (float)ShadowEffect.GetOffsetY(Element);

            int cornerRadius = (Element as IBorderElement)?.CornerRadius ?? 0;

            ShadowElevation elevation = ShadowEffect.GetElevation(Element);

            int height = View.Height;
            int width = View.Width;

			if (_currentOpacity == opacity &&
				_currentColor == hexColor &&
				_currentOffsetX == offsetX &&
				_currentOffsetY == offsetY &&
				_currentRadius == radius &&
				_currentCornerRadius == cornerRadius &&
				_currentElevation == elevation &&
				_currentHeight == height &&
				_currentWidth == width)
            {
                return;
            }

			_currentOpacity = (float)DefaultOpacity;
            _currentOffsetX = offsetX;
            _currentOffsetY = offsetY;
			_currentRadius = radius;
            _currentCornerRadius = cornerRadius;
			_currentColor = hexColor;
            _currentElevation = elevation;

            _currentHeight = height;
            _currentWidth = width;

            var androidColor = color.ToAndroid();

            // Text views other than buttons and edit fields get a text shadow instead of an
            // outline, and the method stops here.
            if (!(View is global::Android.Widget.Button) && !(View is global::Android.Widget.EditText) && View is global::Android.Widget.TextView textview)
            {
                textview.SetShadowLayer(radius, offsetX, offsetY, androidColor);
                return;
            }

            // Offsets and corner radius are given in device-independent units and are converted to
            // pixels for the outline.
            float x = (View.Context).ToPixels((double)offsetX);
            float y = (View.Context).ToPixels((double)offsetY);
            float r = (View.Context).ToPixels((double)cornerRadius);

            View.OutlineProvider = new ShadowOutlineProvider(x, y, r);
            View.Elevation = View.Context.ToPixels((double)radius);

            View.Invalidate();

            // The count starts at 1 and the loop stops below 4, so clipping is turned off on at
            // most three ancestors. This lets the shadow draw past the view's bounds.
            int applyParentCount = 1;

            var parent = View.Parent as ViewGroup;
            while (parent != null && applyParentCount < 4)
            {
                parent.SetClipToPadding(false);
                parent.SetClipChildren(false);

                parent = parent.Parent as ViewGroup;
                applyParentCount++;
            }

            // The shadow color setter exists only from API 28. Earlier versions keep the default
            // shadow color and the elevation taken from the radius.
            if (Build.VERSION.SdkInt < BuildVersionCodes.P)
            {
                return;
            }

            View.SetOutlineSpotShadowColor(androidColor);

            // On API 28 and later, the elevation taken from the radius is replaced by a fixed 8
            // for Level1 and 14 for any other level.
            if (elevation == ShadowElevation.Level1)
            {
                View.SetElevation(8f);
            }
            else
            {
                View.SetElevation(14f);
            }
        }
    }
}
