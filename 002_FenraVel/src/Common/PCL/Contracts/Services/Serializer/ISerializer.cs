/*
 * Turns an object into a string and back into a typed value.
 */
namespace FenraVel.Common.PCL.Contracts.Services.Serializer
{
    public interface ISerializer
    {
        string Serialize(object item);

        T Deserialize<T>(string objectAsString);
    }
}
