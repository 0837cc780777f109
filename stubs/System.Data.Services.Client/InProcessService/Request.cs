// Stand-in for the maker's cloud registration and sync services: one request's headers and the
// caller they name (by session, or by auth provider and token), and which rows that caller may see.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace System.Data.Services.Client.InProcessService
{
    internal sealed class Request
    {
        private readonly IDictionary<string, string> _headers;
        private Caller _caller;

        public Request(RowStore store, IDictionary<string, string> headers, Type elementType)
        {
            Store = store;
            _headers = headers;
            ElementType = elementType;
        }

        public RowStore Store { get; private set; }

        /// <summary>The type the client reads the answer into.</summary>
        public Type ElementType { get; private set; }

        public Caller Caller
        {
            get { return _caller ?? (_caller = new Caller(Store, this)); }
        }

        public string Header(string name)
        {
            string value;
            return _headers.TryGetValue(name, out value) && !string.IsNullOrEmpty(value) ? value : null;
        }

        public DateTime? Time(string name)
        {
            return CloudService.ParseTime(Header(name));
        }

        /// <summary>A header sent as gzip-compressed, Base64-encoded JSON.</summary>
        public JToken Compressed(string name)
        {
            var value = Header(name);
            if (value == null)
            {
                return null;
            }
            using (var input = new GZipStream(new MemoryStream(Convert.FromBase64String(value)), CompressionMode.Decompress))
            using (var reader = new StreamReader(input, Encoding.UTF8))
            using (var json = new Newtonsoft.Json.JsonTextReader(reader) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None, FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal })
            {
                return JToken.ReadFrom(json);
            }
        }
    }

    internal sealed class Caller
    {
        private readonly RowStore _store;
        private readonly Request _request;
        private HashSet<string> _familyIds;
        private Dictionary<string, string> _childFamilies;

        public Caller(RowStore store, Request request)
        {
            _store = store;
            _request = request;
            var sessionId = request.Header("UserSessionId") ?? request.Header("AuthSessionId");
            if (sessionId != null)
            {
                var session = store.Find(CloudService.Sessions, sessionId);
                if (session != null)
                {
                    SessionId = sessionId;
                    UserId = (string)session["UserId"];
                    Identity = (string)session["Identity"];
                }
                return;
            }
            var provider = request.Header("AuthProvider");
            Token = request.Header("AuthToken");
            if (provider != null && Token != null)
            {
                Identity = provider + ":" + Token;
                var known = store.Find(CloudService.Identities, Identity);
                UserId = known == null ? null : (string)known["UserId"];
            }
        }

        public string SessionId { get; private set; }

        /// <summary>The user the request is made for, or null when the headers name none.</summary>
        public string UserId { get; private set; }

        /// <summary>Auth provider and token ("provider:token"), the key a user registers under.</summary>
        public string Identity { get; private set; }

        public string Token { get; private set; }

        /// <summary>Families the user owns, is linked to through UserFamily, or joined through an accepted share.</summary>
        public HashSet<string> FamilyIds
        {
            get
            {
                if (_familyIds == null)
                {
                    _familyIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var link in _store.Set("UserFamilies").Where(r => Is(r, "UserId")))
                    {
                        Add(_familyIds, CloudService.Str(link, "FamilyId"));
                    }
                    foreach (var family in _store.Set("Families").Where(r => Is(r, "MasterUserId")))
                    {
                        Add(_familyIds, CloudService.Str(family, "Id"));
                    }
                    foreach (var share in _store.Set("ShareFamilyUsers").Where(r => Is(r, "MemberId") && CloudService.Str(r, "Status") == ShareAccepted))
                    {
                        Add(_familyIds, CloudService.Str(share, "FamilyId"));
                    }
                }
                return _familyIds;
            }
        }

        /// <summary>The value a share's Status holds once the member accepted it.</summary>
        internal const string ShareAccepted = "2";

        /// <summary>Shares a user looked up by invite code (and so may accept).</summary>
        internal const string ShareClaims = "_ShareClaims";

        /// <summary>An event only its creator may see.</summary>
        internal const string VisibilityJustMe = "1";

        public bool IsInFamily(string familyId)
        {
            return familyId != null && FamilyIds.Contains(familyId);
        }

        public string FamilyOfChild(string childId)
        {
            if (_childFamilies == null)
            {
                _childFamilies = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var child in _store.Set("Children"))
                {
                    var id = CloudService.Str(child, "Id");
                    if (id != null)
                    {
                        _childFamilies[id] = CloudService.Str(child, "FamilyId");
                    }
                }
            }
            string familyId;
            return childId != null && _childFamilies.TryGetValue(childId, out familyId) ? familyId : null;
        }

        /// <summary>Whether the row belongs to the caller: its user, its families, or their children.</summary>
        public bool CanSee(string set, JObject row)
        {
            if (UserId == null)
            {
                return false;
            }
            switch (set)
            {
                case "Users":
                    return Is(row, "Id");
                case "Families":
                    return IsInFamily(CloudService.Str(row, "Id"));
                case "UserFamilies":
                    return Is(row, "UserId");
                case "DeviceInfoes":
                    var deviceInfoId = _request.Header("DeviceInfoId");
                    return Is(row, "UserId") && (deviceInfoId == null || CloudService.Same(CloudService.Str(row, "Id"), deviceInfoId));
                case "ShareFamilyUsers":
                    return IsInFamily(CloudService.Str(row, "FamilyId")) || Is(row, "MemberId")
                        || _store.Find(ShareClaims, UserId + ":" + CloudService.Str(row, "Id")) != null;
            }
            if (IsHiddenFromCaller(row))
            {
                return false;
            }
            if (CloudService.Str(row, "FamilyId") != null)
            {
                return IsInFamily(CloudService.Str(row, "FamilyId"));
            }
            if (CloudService.Str(row, "ChildId") != null)
            {
                return IsInFamily(FamilyOfChild(CloudService.Str(row, "ChildId")));
            }
            foreach (var owner in new[] { "UserId", "CreatedByUserId", "MemberId" })
            {
                if (CloudService.Str(row, owner) != null)
                {
                    return Is(row, owner);
                }
            }
            return true;
        }

        /// <summary>A row another user marked as visible to themselves only.</summary>
        public bool IsHiddenFromCaller(JObject row)
        {
            return CloudService.Str(row, "Visibility") == VisibilityJustMe
                && CloudService.Str(row, "CreatedByUserId") != null
                && !Is(row, "CreatedByUserId");
        }

        public bool Is(JObject row, string field)
        {
            return CloudService.Same(CloudService.Str(row, field), UserId);
        }

        private static void Add(HashSet<string> set, string value)
        {
            if (value != null)
            {
                set.Add(value);
            }
        }
    }
}
