/*
 * Code-behind for a cBasePage subclass whose constructor only loads the controls declared in its
 * XAML.
 */
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Main.Parts
{
	public partial class DeleteProfileAndDataCompletePage : cBasePage
	{
		public DeleteProfileAndDataCompletePage()
		{
			InitializeComponent();
		}
	}
}
