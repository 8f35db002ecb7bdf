/*
 * Result codes for REST calls: zero is success and the negative value marks a deserialisation
 * failure.
 */
namespace OBBETIX.Standard.RESTServices.Models.Enums
{
    public enum ABXRESTErrorCode
    {
        DeserializeError = -1,
        Success = 0,
        CouldNotContactEureka = 1003,
    }
}
