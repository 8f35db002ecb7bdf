/*
 * Exposes an access token with its username, email and a settable lifespan.
 */
using System;

namespace Garvelin.Components.Authentication
{
    public interface IOAuthCredentials
    {
        string AccessToken { get; }

        string Username { get; }

        string Email { get; }

        TimeSpan AccessTokenLifespan { get; set; }
    }
}
