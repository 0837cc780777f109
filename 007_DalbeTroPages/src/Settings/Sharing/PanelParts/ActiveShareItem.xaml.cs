/*
 * Grid-based view whose content comes entirely from its XAML markup.
 */
using FenraVel.Resx.Settings.Sharing;

using DalbeTro.Common;
using static DalbeTro.Common.Constants;

using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
	public partial class ActiveShareItem : Grid
	{
		public ActiveShareItem()
		{
			// Loads the XAML-declared children; without it the grid stays empty.
			InitializeComponent();
		}
	}
}
