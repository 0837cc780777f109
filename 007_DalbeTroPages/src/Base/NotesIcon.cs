/*
 * A 30-by-30 notes icon first loads its image from the resource named by an application resource
 * key. Setting UseDarkTheme then swaps it for the dark or light icon path.
 */
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.Base
{
	public class NotesIcon : cImage
	{
		bool _useDarkTheme;

		public NotesIcon()
		{
			HeightRequest = 30;
			WidthRequest = 30;
			Source = ImageSource.FromResource(Application.Current.Resources["NotesIcon"].ToString());
		}

		public bool UseDarkTheme
		{
			get { return _useDarkTheme; }
			set
			{
				_useDarkTheme = value;
				if (value)
					Source = ImageSource.FromResource(GlobalConstants.IconPaths.Notes);
				else
					Source = ImageSource.FromResource(GlobalConstants.IconPaths.NotesLight);
			}
		}
	}
}
