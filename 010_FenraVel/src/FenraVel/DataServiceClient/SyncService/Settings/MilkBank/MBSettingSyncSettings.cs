/*
 * Gives the base sync settings the set name "MBSettings" and a query builder that reads MBSettings
 * from the context with MBSettingChilds expanded.
 */
using System.Data.Services.Client;

namespace FenraVel.DataServiceClient.SyncService.Settings.MilkBank
{
  public class MBSettingSyncSettings : FenraVel.DataServiceClient.SyncService.Settings.Base.SyncEntitySettings<MBSetting>
  {
    public MBSettingSyncSettings()
      : base("MBSettings",

      delegate(FenraVelEntities c) { return c.MBSettings.Expand("MBSettingChilds"); })
    { }
  }
}
