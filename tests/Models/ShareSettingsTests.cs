using System;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using Xunit;

namespace DalbeTro.Tests.Models
{
    /// <summary>
    /// The shares a family gave: an update from the cloud replaces the stored share, and its
    /// status decides whether it is pending or active.
    /// </summary>
    public class ShareSettingsTests
    {
        [Fact]
        public void AcceptedUpdateMovesAShareFromPendingToActive()
        {
            var settings = new ShareSettings();
            var id = Guid.NewGuid();
            settings.AddOrUpdateShareToMyFamily(new FamilyShare { Id = id, Name = "Grandma", ShareStatus = FamilyShareStatusEnum.Pending });

            Assert.Single(settings.PendingInvites);
            Assert.Empty(settings.ActiveShares);

            settings.AddOrUpdateShareToMyFamily(new FamilyShare { Id = id, Name = "Grandma", ShareStatus = FamilyShareStatusEnum.Accepted });

            Assert.Single(settings.AllSharesFromMyFamily);
            Assert.Empty(settings.PendingInvites);
            Assert.Single(settings.ActiveShares);

            settings.RemoveShareFromMyFamily(new FamilyShare { Id = id });
            Assert.Empty(settings.AllSharesFromMyFamily);
        }
    }
}
