/*
 * A named subscription with start and expiry times and a settable validity flag.
 */
using System;

namespace PRITEDEX.Freedom.Domain
{

    public interface ISubscription
    {
        string Name { get; set; }
        DateTime Start { get; set; }
        DateTime Expiry { get; set; }
        bool Valid { get; set; }
    }
}
