/*
 * Marketing notification hooks called after registration completes and after an activity is saved,
 * both asynchronous.
 */
using System.Threading.Tasks;
using FenraVel.Contracts.Models.Activity;

namespace FenraVel.Common.PCL.Contracts.Services.MarketingNotification
{
    public interface IMarketingNotificationService
    {
        Task RegistrationComplete();
        Task ProcessNewActivitySaved(IActivity activity);   
    }
}
