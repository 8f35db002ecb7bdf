/*
 * Result of a web client call: the returned data or a caught exception, which ThrowIfError
 * rethrows, plus the caller's userState.
 */
using System;
namespace Garvelin.Components.ThunderCloud.Client
{
    public class ThunderCloudWebClientResponse : IThunderCloudWebClientResponse
    {

        public object UserState { get; set; }


        public Exception Exception { get;set; }

        public byte[] Data { get; set; }

        public void ThrowIfError()
        {
            if (Exception != null)
            {
                throw Exception;
            }
        }
    }
}
