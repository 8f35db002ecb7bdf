/*
 * Credential kinds with fixed integer values, including two upper-bound markers, Maximum and
 * MaximumEx.
 */
namespace PRITEDEX.Freedom.Settings
{
    public enum CredentialType : int
    {
        Generic = 1,
        DomainPassword = 2,
        DomainCertificate = 3,
        DomainVisiblePassword = 4,
        GenericCertificate = 5,
        DomainExtended = 6,
        Maximum = 7,
        MaximumEx = 1007
    }
}
