// Stand-in for the maker's cloud registration and sync services: the service operations the cloud
// client calls by name. Each one computes its answer from the stored rows and the request's
// headers; none has a fixed answer.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Data.Services.Client.InProcessService
{
    internal static partial class CloudService
    {
        /// <summary>
        /// Maps operation names, matched case-sensitively, to static handlers that build each
        /// answer from the in-memory RowStore and the request. A handler reads the caller from
        /// request.Caller and its inputs from plain, compressed or time headers, then filters or
        /// changes rows in the store's named sets. After changing a set it calls Store.Changed with
        /// that set's name, and the rows it returns are mostly DeepClone copies, not the stored
        /// objects. Many handlers are iterators (yield), so their checks and writes run only when
        /// the caller enumerates the result. Missing or unknown input gives an empty sequence or a
        /// false or zero result, never an exception from the handler itself.
        /// </summary>
        private static readonly Dictionary<string, Func<Request, IEnumerable<JToken>>> Operations =
            new Dictionary<string, Func<Request, IEnumerable<JToken>>>(StringComparer.Ordinal)
            {
                // Registration service
                { "GetUserWithSessionId", GetUserWithSessionId },
                { "GetAuthTokenFromSessionId", GetAuthTokenFromSessionId },
                { "GetInviterUserName", GetInviterUserName },
                { "GetChildrenForFamilyShare", GetChildrenForFamilyShare },
                { "ProcessTransaction", ProcessTransaction },
                { "GetPurchaseDetails", GetPurchaseDetails },
                { "ReassignFamilyOnPurchaseDetail", ReassignFamilyOnPurchaseDetail },
                { "CanPerformDeleteProfileAndData", CanPerformDeleteProfileAndData },
                { "PerformDeleteProfileAndData", PerformDeleteProfileAndData },
                // Sync service
                { "GetShareByInviteCode", GetShareByInviteCode },
                { "RegisterForPushNotifications", RegisterForPushNotifications },
                { "UnRegisterForPushNotifications", UnRegisterForPushNotifications },
                { "HasUnassignedPumpingActivities", HasUnassignedPumpingActivities },
                { "MigrateUnassignedPumpingToFamily", MigrateUnassignedPumpingToFamily },
                { "AddMarketingTagToUser", AddMarketingTagToUser },
                { "GetHiddenEvents", GetHiddenEvents },
                { "RefreshSyncActivityList", RefreshSyncActivityList },
                { "RefreshSyncEntityList", RefreshSyncEntityList },
            };

        /// <summary>Entity set of each activity menu item (by number and by name), for the per-item download counts.</summary>
        private static readonly Dictionary<string, string> MenuItemSets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "1", "BottleFeedings" }, { "BottleFeeding", "BottleFeedings" },
            { "2", "BreastFeedings" }, { "BreastFeeding", "BreastFeedings" },
            { "3", "DiaperChanges" }, { "Diaper", "DiaperChanges" },
            { "4", "SolidFoodFeedings" }, { "SolidFoodFeeding", "SolidFoodFeedings" },
            { "5", "Sleepings" }, { "Sleeping", "Sleepings" },
            { "6", "Pumpings" }, { "Pumping", "Pumpings" },
            { "7", "TummyTimes" }, { "TummyTime", "TummyTimes" },
            { "8", "Cryings" }, { "Crying", "Cryings" },
            { "40", "Allergies" }, { "Allergy", "Allergies" },
            { "41", "DoctorVisits" }, { "DoctorVisit", "DoctorVisits" },
            { "42", "Illnesses" }, { "Illness", "Illnesses" },
            { "43", "MedicineCabinets" }, { "MedicineCabinet", "MedicineCabinets" },
            { "55", "ManualVaccines" }, { "ManualVaccine", "ManualVaccines" },
            { "56", "ManualVitalStats" }, { "ManualVitalStat", "ManualVitalStats" },
            { "57", "Milestones" }, { "Milestone", "Milestones" },
            { "58", "Supplements" }, { "Supplement", "Supplements" },
            { "120", "BathTimes" }, { "BathTime", "BathTimes" },
            { "121", "Massages" }, { "Massage", "Massages" },
            { "122", "NailClippings" }, { "NailClipping", "NailClippings" },
            { "133", "Playtimes" }, { "Playtime", "Playtimes" },
            { "134", "OralCares" }, { "OralCare", "OralCares" },
            { "135", "Outdoors" }, { "Outdoor", "Outdoors" },
            { "136", "Readings" }, { "Reading", "Readings" },
        };

        private const string PurchaseDetails = "PurchaseDetails";
        private const string PushRegistrations = "_PushRegistrations";
        private const string MarketingTags = "_MarketingTags";

        /// <summary>A new session for the user registered under the auth provider and token; nothing when none is.</summary>
        private static IEnumerable<JToken> GetUserWithSessionId(Request request)
        {
            var caller = request.Caller;
            if (caller.UserId == null || caller.SessionId != null)
            {
                yield break;
            }
            yield return NewSession(request.Store, caller.UserId, caller.Identity);
        }

        /// <summary>The auth token the session was opened with.</summary>
        private static IEnumerable<JToken> GetAuthTokenFromSessionId(Request request)
        {
            var caller = request.Caller;
            if (caller.UserId == null || caller.Identity == null)
            {
                yield break;
            }
            var identity = request.Store.Find(Identities, caller.Identity);
            if (identity != null && identity["Token"] != null)
            {
                yield return identity["Token"];
            }
        }

        /// <summary>The owner of the family a share (ShareFamilyUserId) belongs to.</summary>
        private static IEnumerable<JToken> GetInviterUserName(Request request)
        {
            var share = ShareOf(request, request.Header("ShareFamilyUserId"));
            var family = share == null ? null : RowById(request.Store, "Families", Str(share, "FamilyId"));
            var owner = family == null ? null : RowById(request.Store, "Users", Str(family, "MasterUserId"));
            if (owner != null)
            {
                yield return owner.DeepClone();
            }
        }

        /// <summary>The children a share (ShareFamilyUserId) gives access to; all of the family's when it names none.</summary>
        private static IEnumerable<JToken> GetChildrenForFamilyShare(Request request)
        {
            var share = ShareOf(request, request.Header("ShareFamilyUserId"));
            if (share == null)
            {
                return Enumerable.Empty<JToken>();
            }
            var familyChildren = request.Store.Set("Children").Where(c => Same(Str(c, "FamilyId"), Str(share, "FamilyId"))).ToList();
            var granted = request.Store.Set("ShareChildAccesses")
                .Where(a => Same(Str(a, "ShareFamilyUserId"), Str(share, "Id")))
                .Select(a => Str(a, "ChildId"))
                .ToList();
            var children = granted.Count == 0 ? familyChildren : familyChildren.Where(c => granted.Any(g => Same(g, Str(c, "Id"))));
            return children.Select(c => c.DeepClone()).ToList();
        }

        /// <summary>
        /// Records a store purchase (PurchaseResult: the store transaction the app got from the store)
        /// for the caller and the family named by FamilyId, and answers the stored purchase detail. A
        /// result with no store transaction id records nothing. The same transaction is recorded once.
        /// </summary>
        private static IEnumerable<JToken> ProcessTransaction(Request request)
        {
            var caller = request.Caller;
            var purchase = request.Compressed("PurchaseResult") as JObject;
            var transactionId = purchase == null ? null : Str(purchase, "TransactionId");
            if (caller.UserId == null || string.IsNullOrWhiteSpace(transactionId))
            {
                return Enumerable.Empty<JToken>();
            }
            var rows = request.Store.Set(PurchaseDetails);
            var existing = rows.FirstOrDefault(r => Str(r, "TransactionId") == transactionId);
            if (existing != null)
            {
                return Same(Str(existing, "UserId"), caller.UserId) ? new[] { existing.DeepClone() } : Enumerable.Empty<JToken>();
            }
            var familyId = request.Header("FamilyId");
            var id = Guid.NewGuid().ToString();
            var detail = new JObject
            {
                { "Id", id },
                { "UserId", caller.UserId },
                { "FamilyId", familyId == null || familyId == Guid.Empty.ToString() ? JValue.CreateNull() : new JValue(familyId) },
                { "AppPurchaseLevel", purchase["PurchaseLevel"] ?? new JValue(0) },
                { "TransactionId", transactionId },
                { "Sku", purchase["Sku"] },
                { "AppStore", purchase["AppStore"] },
                { "PurchasedOn", purchase["PurchaseDateTime"] },
                { "InstanceId", request.Header("InstanceId") },
                { "State", 1 }, // purchased
                { "IsDeleted", false },
                { "CreatedOn", Stamp(DateTime.UtcNow) },
                { "LastSyncedOn", Stamp(DateTime.UtcNow) },
                { EntityModel.KeyField, id },
                { EntityModel.SetField, PurchaseDetails },
                { EntityModel.TypeField, "PurchaseDetail" },
            };
            rows.Add(detail);
            request.Store.Changed(PurchaseDetails);
            return new[] { detail.DeepClone() };
        }

        /// <summary>The purchases of the caller and of the caller's families changed since LastSyncedOn.</summary>
        private static IEnumerable<JToken> GetPurchaseDetails(Request request)
        {
            var caller = request.Caller;
            if (caller.UserId == null)
            {
                return Enumerable.Empty<JToken>();
            }
            var since = request.Time("LastSyncedOn");
            return request.Store.Set(PurchaseDetails)
                .Where(r => caller.Is(r, "UserId") || caller.IsInFamily(Str(r, "FamilyId")))
                .Where(r => since == null || Time(r["LastSyncedOn"]) > since)
                .Select(r => r.DeepClone())
                .ToList();
        }

        /// <summary>Moves one of the caller's purchases (PurchaseDetailId) to one of the caller's families (FamilyId).</summary>
        private static IEnumerable<JToken> ReassignFamilyOnPurchaseDetail(Request request)
        {
            var caller = request.Caller;
            var familyId = request.Header("FamilyId");
            var detail = RowById(request.Store, PurchaseDetails, request.Header("PurchaseDetailId"));
            if (detail == null || !caller.Is(detail, "UserId") || !caller.IsInFamily(familyId))
            {
                return Enumerable.Empty<JToken>();
            }
            detail["FamilyId"] = familyId;
            detail["LastSyncedOn"] = Stamp(DateTime.UtcNow);
            request.Store.Changed(PurchaseDetails);
            return new[] { detail.DeepClone() };
        }

        /// <summary>
        /// Whether the user sent (User) is the caller and may be deleted: answered as the JSON of the
        /// delete-profile response. A user who is a member of a family shared to it, or whose own
        /// families are shared with others, is not deleted automatically.
        /// </summary>
        private static IEnumerable<JToken> CanPerformDeleteProfileAndData(Request request)
        {
            var found = DeleteTarget(request);
            var canDelete = found != null && !HasSharing(request, found);
            yield return DeleteResponse(found != null, canDelete, false);
        }

        /// <summary>Deletes the caller's user and every row of the families it owns, when it may be deleted.</summary>
        private static IEnumerable<JToken> PerformDeleteProfileAndData(Request request)
        {
            var found = DeleteTarget(request);
            if (found == null || HasSharing(request, found))
            {
                yield return DeleteResponse(found != null, false, false);
                yield break;
            }
            var store = request.Store;
            var userId = Str(found, "Id");
            var families = new HashSet<string>(store.Set("Families").Where(f => Same(Str(f, "MasterUserId"), userId)).Select(f => Str(f, "Id")), StringComparer.OrdinalIgnoreCase);
            var children = new HashSet<string>(store.Set("Children").Where(c => families.Contains(Str(c, "FamilyId") ?? "")).Select(c => Str(c, "Id")), StringComparer.OrdinalIgnoreCase);
            foreach (var set in store.SetNames().ToList())
            {
                var removed = store.Set(set).RemoveAll(r =>
                    (set == "Users" && Same(Str(r, "Id"), userId))
                    || (set == "Families" && families.Contains(Str(r, "Id") ?? ""))
                    || (set == "Children" && children.Contains(Str(r, "Id") ?? ""))
                    || families.Contains(Str(r, "FamilyId") ?? "")
                    || children.Contains(Str(r, "ChildId") ?? "")
                    || Same(Str(r, "UserId"), userId)
                    || Same(Str(r, "MemberId"), userId));
                if (removed > 0)
                {
                    store.Changed(set);
                }
            }
            yield return DeleteResponse(true, true, true);
        }

        /// <summary>
        /// The share with an invite code (ShareInviteCode), for the user about to accept it; from then
        /// on that user may read and update the share (to accept it).
        /// </summary>
        private static IEnumerable<JToken> GetShareByInviteCode(Request request)
        {
            var caller = request.Caller;
            var code = request.Header("ShareInviteCode");
            if (caller.UserId == null || code == null)
            {
                return Enumerable.Empty<JToken>();
            }
            var shares = request.Store.Set("ShareFamilyUsers")
                .Where(s => string.Equals(Str(s, "InviteCode"), code, StringComparison.OrdinalIgnoreCase))
                .ToList();
            foreach (var share in shares)
            {
                var key = caller.UserId + ":" + Str(share, "Id");
                if (request.Store.Find(Caller.ShareClaims, key) == null)
                {
                    request.Store.Set(Caller.ShareClaims).Add(new JObject { { EntityModel.KeyField, key }, { "UserId", caller.UserId }, { "ShareFamilyUserId", Str(share, "Id") } });
                    request.Store.Changed(Caller.ShareClaims);
                }
            }
            return shares.Select(s => s.DeepClone()).ToList();
        }

        /// <summary>Keeps the caller's push settings (PushRegistrationSettings) for its push installation.</summary>
        private static IEnumerable<JToken> RegisterForPushNotifications(Request request)
        {
            var caller = request.Caller;
            if (caller.UserId == null)
            {
                yield break;
            }
            var key = caller.UserId + ":" + (request.Header("PushInstallationId") ?? "");
            var rows = request.Store.Set(PushRegistrations);
            rows.RemoveAll(r => (string)r[EntityModel.KeyField] == key);
            rows.Add(new JObject
            {
                { EntityModel.KeyField, key },
                { "UserId", caller.UserId },
                { "PushInstallationId", request.Header("PushInstallationId") },
                { "Settings", request.Header("PushRegistrationSettings") },
            });
            request.Store.Changed(PushRegistrations);
        }

        private static IEnumerable<JToken> UnRegisterForPushNotifications(Request request)
        {
            var caller = request.Caller;
            if (caller.UserId == null)
            {
                yield break;
            }
            var installation = request.Header("PushInstallationId");
            if (request.Store.Set(PushRegistrations).RemoveAll(r => caller.Is(r, "UserId")
                    && (installation == null || Same(Str(r, "PushInstallationId"), installation))) > 0)
            {
                request.Store.Changed(PushRegistrations);
            }
        }

        /// <summary>Whether the caller has pumping rows that belong to no family.</summary>
        private static IEnumerable<JToken> HasUnassignedPumpingActivities(Request request)
        {
            yield return new JValue(UnassignedPumpings(request).Any());
        }

        /// <summary>Moves the caller's pumping rows with no family to FamilyIdToAssignToPumping.</summary>
        private static IEnumerable<JToken> MigrateUnassignedPumpingToFamily(Request request)
        {
            var familyId = request.Header("FamilyIdToAssignToPumping");
            if (!request.Caller.IsInFamily(familyId))
            {
                yield break;
            }
            var now = Stamp(DateTime.UtcNow);
            foreach (var row in UnassignedPumpings(request).ToList())
            {
                row["FamilyId"] = familyId;
                row["LastSyncedOn"] = now;
                request.Store.Changed("Pumpings");
            }
        }

        /// <summary>Keeps a marketing tag (MarketingTag) for the caller, once.</summary>
        private static IEnumerable<JToken> AddMarketingTagToUser(Request request)
        {
            var caller = request.Caller;
            var tag = request.Header("MarketingTag");
            if (caller.UserId == null || tag == null)
            {
                yield break;
            }
            var key = caller.UserId + ":" + tag;
            var rows = request.Store.Set(MarketingTags);
            if (request.Store.Find(MarketingTags, key) == null)
            {
                rows.Add(new JObject { { EntityModel.KeyField, key }, { "UserId", caller.UserId }, { "Tag", tag }, { "CreatedOn", Stamp(DateTime.UtcNow) } });
                request.Store.Changed(MarketingTags);
            }
        }

        /// <summary>Events of the caller's families that another user keeps to themselves, changed since LastSyncedOn.</summary>
        private static IEnumerable<JToken> GetHiddenEvents(Request request)
        {
            var caller = request.Caller;
            if (caller.UserId == null)
            {
                return Enumerable.Empty<JToken>();
            }
            var since = request.Time("LastSyncedOn");
            return request.Store.Set("Events")
                .Where(e => caller.IsInFamily(Str(e, "FamilyId")) && caller.IsHiddenFromCaller(e))
                .Where(e => since == null || Time(e["LastSyncedOn"]) > since)
                .Select(e => e.DeepClone())
                .ToList();
        }

        /// <summary>
        /// For each activity item sent (SyncActivityList), how many of its rows for that child or
        /// family changed since the item's LastSyncedOn by another instance: one string, the JSON list
        /// sent back with DownloadActivityCount filled in.
        /// </summary>
        private static IEnumerable<JToken> RefreshSyncActivityList(Request request)
        {
            var items = request.Compressed("SyncActivityList") as JArray;
            if (items == null || request.Caller.UserId == null)
            {
                yield break;
            }
            foreach (var item in items.OfType<JObject>())
            {
                string set;
                var menuItem = Str(item, "MenuItemId");
                var rows = menuItem != null && MenuItemSets.TryGetValue(menuItem, out set) ? request.Store.Set(set) : new List<JObject>();
                item["DownloadActivityCount"] = CountChanged(request.Caller, rows, item);
            }
            yield return new JValue(items.ToString(Formatting.None));
        }

        /// <summary>The same as RefreshSyncActivityList for entities (SyncEntityList), found by their type name (EntityName).</summary>
        private static IEnumerable<JToken> RefreshSyncEntityList(Request request)
        {
            var items = request.Compressed("SyncEntityList") as JArray;
            if (items == null || request.Caller.UserId == null)
            {
                yield break;
            }
            foreach (var item in items.OfType<JObject>())
            {
                var typeName = Str(item, "EntityName");
                var rows = typeName == null ? new List<JObject>() : request.Store.OfType(typeName);
                item["DownloadCount"] = CountChanged(request.Caller, rows, item);
            }
            yield return new JValue(items.ToString(Formatting.None));
        }

        private static int CountChanged(Caller caller, IEnumerable<JObject> rows, JObject item)
        {
            var since = Time(item["LastSyncedOn"]);
            var by = Str(item, "LastSyncedBy");
            var childId = Str(item, "ChildId");
            var familyId = Str(item, "FamilyId");
            var set = rows.Select(r => (string)r[EntityModel.SetField]).FirstOrDefault();
            return rows.Count(r =>
                caller.CanSee(set, r)
                && (childId == null || Same(Str(r, "ChildId"), childId))
                && (familyId == null || r["FamilyId"] == null || Same(Str(r, "FamilyId"), familyId))
                && (since == null || Time(r["LastSyncedOn"]) > since)
                && (by == null || Str(r, "LastSyncedBy") != by));
        }

        private static IEnumerable<JObject> UnassignedPumpings(Request request)
        {
            var caller = request.Caller;
            return request.Store.Set("Pumpings").Where(r => caller.UserId != null && Str(r, "FamilyId") == null && caller.Is(r, "CreatedByUserId"));
        }

        /// <summary>The caller's user row, when the user sent in the User header is the caller.</summary>
        private static JObject DeleteTarget(Request request)
        {
            var caller = request.Caller;
            var sent = request.Compressed("User") as JObject;
            if (caller.UserId == null || sent == null || !Same(Str(sent, "Id"), caller.UserId))
            {
                return null;
            }
            return RowById(request.Store, "Users", caller.UserId);
        }

        private static bool HasSharing(Request request, JObject user)
        {
            var userId = Str(user, "Id");
            var owned = new HashSet<string>(request.Store.Set("Families").Where(f => Same(Str(f, "MasterUserId"), userId)).Select(f => Str(f, "Id")), StringComparer.OrdinalIgnoreCase);
            return request.Store.Set("ShareFamilyUsers").Any(s => Str(s, "Status") == Caller.ShareAccepted
                && (Same(Str(s, "MemberId"), userId) || owned.Contains(Str(s, "FamilyId") ?? "")));
        }

        private static JToken DeleteResponse(bool wasUserFound, bool canDelete, bool wasDeletionSuccessful)
        {
            return new JValue(new JObject
            {
                { "WasUserFound", wasUserFound },
                { "CanDelete", canDelete },
                { "WasDeletionSuccessful", wasDeletionSuccessful },
            }.ToString(Formatting.None));
        }

        private static JObject ShareOf(Request request, string shareId)
        {
            // The share's id is what the invited user holds, so it needs no membership yet.
            return request.Caller.UserId == null ? null : RowById(request.Store, "ShareFamilyUsers", shareId);
        }

        private static JObject RowById(RowStore store, string set, string id)
        {
            return id == null ? null : store.Set(set).FirstOrDefault(r => Same(Str(r, "Id"), id));
        }
    }
}
