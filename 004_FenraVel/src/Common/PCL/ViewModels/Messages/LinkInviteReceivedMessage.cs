/*
 * Carries a received LinkInvite to subscribers; the property remains settable after construction.
 */
using FenraVel.Common.PCL.Models.Setting.Sharing;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class LinkInviteReceivedMessage
    {
        public LinkInvite LinkInvite { get; set; }

        public LinkInviteReceivedMessage(LinkInvite linkInvite)
        {
            LinkInvite = linkInvite;
        }
    }
}
