/*
 * Carries one NOTAM description as both raw and decoded text, fixed when built inside this
 * assembly, plus an optional danger-area string that may be null and only internal code can set.
 */
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams
{
    public class DecodedNotam
    {
        readonly public string DecodedDescription;
        readonly public string OriginalDescription;

        internal DecodedNotam(string originalDescripton, string decodededDescription)
        {
            this.DecodedDescription = decodededDescription;
            this.OriginalDescription = originalDescripton;
            
        }
        [CanBeNull]
        public string DangerArea { get; internal set; }
    }
}
