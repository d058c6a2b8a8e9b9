using CymeNia.Common.Annotations;
using Newtonsoft.Json;

namespace CymeNia.Common.Serializers
{
    /// <summary>
    /// Json.NET with its defaults, so [DataContract]/[DataMember] names and [JsonConstructor] apply.
    /// </summary>
    [UsedImplicitly]
    public class NewtonsoftJsonSerializer : IJsonSerializer
    {
        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
