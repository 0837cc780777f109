/*
 * Gives this stack-layout panel a parameterless constructor, which only builds its declared
 * layout.
 */
using FenraVel.Common.PCL.Common;
using DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts.AllFeedings;
using System;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts
{
	public partial class AllFeedingsStatsPanel : StackLayout, IDisposable
    {
		#region Constructors
	    public AllFeedingsStatsPanel()
	    {
		    // Loads the declared child views; without this call the panel stays empty.
		    InitializeComponent();
	    }
		#endregion
    }
}
