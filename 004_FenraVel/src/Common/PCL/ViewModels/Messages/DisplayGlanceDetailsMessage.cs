/*
 * Asks for details of a glance item to be shown. It pairs the item with a readonly detail action.
 */
using FenraVel.Models.Enums.Setting;
using FenraVel.ViewModels.Main.GlanceParts;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class DisplayGlanceDetailsMessage
    {
		public GlanceItem GlanceItem { get; set; }

        public readonly GlanceItemDetailActionEnum Action;

		public DisplayGlanceDetailsMessage(GlanceItem glanceItem, GlanceItemDetailActionEnum action)
		{
		    Action = action;
			GlanceItem = glanceItem;
		}
	}
}
