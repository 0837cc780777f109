using Newtonsoft.Json;
using FenraVel.Common.PCL.Contracts.Services.Serializer;

namespace DalbeTro.Android.Services.Data
{
    /// <summary>
    /// JSON serializer for the records the stores keep; collections a model builds in its
    /// constructor are replaced on load rather than appended to.
    /// </summary>
    public class SerializerService : ISerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind
        };

        public string Serialize(object item)
        {
            return JsonConvert.SerializeObject(item, Settings);
        }

        public T Deserialize<T>(string objectAsString)
        {
            if (string.IsNullOrWhiteSpace(objectAsString))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(objectAsString, Settings);
        }
    }
}
