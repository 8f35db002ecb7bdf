/*
 * Three encryption outcomes, numbered 0 to 2 in declaration order.
 */
namespace PRITEDEX.Freedom.Settings
{
    public enum EncryptionResult
    {
        OK,
        Failed,
        NotRequired
    }
}
