/*
 * Immutable credentials for one auth kind, either a bearer token or two basic parts, all set once
 * by the constructor.
 */
namespace Garvelin.Components.Common
{
    public class TalnotixAuthHolder
    {
        public string BearerToken { get; }
        public string BasicV1 { get; }
        public string BasicV2 { get; }
        /// <summary>
        /// The constructor always overwrites this initializer with its required kind argument.
        /// </summary>
        public TalnotixAuthKind Kind { get; } = TalnotixAuthKind.Bearer;

        public TalnotixAuthHolder(TalnotixAuthKind kind,
            string bearerToken = null,
            string basicV1 = null, string basicV2 = null)
        {
            Kind = kind; 
            BearerToken = bearerToken; 
            BasicV1 = basicV1; 
            BasicV2 = basicV2;
        }
    }
}
