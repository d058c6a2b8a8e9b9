/*
 * Declares turning an object into JSON text and JSON text back into a typed object.
 */
namespace CymeNia.Common.Serializers
{
    public interface IJsonSerializer
    {
        string Serialize(object value);

        T Deserialize<T>(string json);
    }
}
