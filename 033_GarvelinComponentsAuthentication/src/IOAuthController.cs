/*
 * Declares a controller for OAuth credentials. It can fetch them, with an optional force flag,
 * reset them, reset the login mode and check a claims challenge for given scopes and account. It
 * also has a settable callback for when the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace Garvelin.Components.Authentication
{
    public interface IOAuthController
    {
        Task<IOAuthCredentials> GetOAuthCredentials(CancellationToken cancellationToken);
        Task<IOAuthCredentials> GetOAuthCredentials(CancellationToken cancellationToken, bool force);

        Task<bool> ResetOAuthCredentials(CancellationToken cancellationToken);

        Func<Task> OnUserCancelled { get; set; }
        Task<ClaimsResult> CheckClaimsChallenge(IEnumerable<string> scopes, string accountId, string claimsChallenge, CancellationToken cancellationToken);
        
        void ResetLoginMode(CancellationToken cancellationToken);
    }
}
