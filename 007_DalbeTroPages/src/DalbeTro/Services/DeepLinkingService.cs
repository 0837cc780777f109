/*
 * Builds an https URL on Constants.ReplyUrlHostName with the path "link", and a query made from
 * two optional dictionaries. It returns the URL as an already completed task, so awaiting it does
 * no real work. Serialized entries come first, then plain ones. Keys and values are
 * percent-encoded, and a null value becomes an empty parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DalbeTro.Common;
using FenraVel.Common.PCL.Contracts.Services.DeepLinking;
using FenraVel.Common.PCL.Contracts.Services.Serializer;

namespace DalbeTro.Services
{
    /// <summary>
    /// Builds an app link on the app's reply host; each value becomes a query parameter, the first
    /// dictionary's values serialized, the second's as text.
    /// </summary>
    public class DeepLinkingService : IDeepLinkingService
    {
        private readonly ISerializer _serializer;

        public DeepLinkingService(ISerializer serializer)
        {
            _serializer = serializer;
        }

        public Task<string> CreateDeepLink(Dictionary<string, object> objectsToSerializeAndSend = null, Dictionary<string, object> objectsToSend = null)
        {
            var parameters = (objectsToSerializeAndSend ?? new Dictionary<string, object>())
                .Select(p => new KeyValuePair<string, string>(p.Key, _serializer.Serialize(p.Value)))
                .Concat((objectsToSend ?? new Dictionary<string, object>())
                    .Select(p => new KeyValuePair<string, string>(p.Key, Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));

            // When both dictionaries share a key, both entries are kept, in order. Escaping turns
            // a value such as a b&c into a%20b%26c.
            var query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));

            // With no entries at all, the query is empty.
            var link = new UriBuilder(Uri.UriSchemeHttps, Constants.ReplyUrlHostName) { Path = "link", Query = query };

            return Task.FromResult(link.Uri.AbsoluteUri);
        }
    }
}
