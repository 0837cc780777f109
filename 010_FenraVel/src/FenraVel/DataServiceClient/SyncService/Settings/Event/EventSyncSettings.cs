/*
 * Gives the base sync settings the set name "Events" and an unexpanded Events query; the entity
 * type is fully qualified because, inside the Settings.Event namespace, a bare Event would resolve
 * to that namespace.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.Event
{
    public class EventSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<FenraVel.DataServiceClient.SyncService.Event>
    {
        public EventSyncSettings()
            : base("Events",

            delegate(FenraVelEntities c) { return c.Events; })
        { }	
    }
}
