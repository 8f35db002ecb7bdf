/*
 * Starts and stops video streams through the video service. Each call validates its inputs,
 * resolves the endpoint URL through the discovery manager, and sends a GET built from the same
 * common parameters. It returns the raw response body, or null when the URL is missing, the body
 * is blank or an exception is swallowed. No reachability check is made here, unlike the asset
 * calls.
 */
using Renmeza.ServiceInterface;
using Garvelin.Components.Common.Extensions;
using Talnotix.Core.Extensions;
using Garvelin.Components.Common;
using System;
using System.Net.Http;
namespace Renmeza.ClientServices
{
    public class VideoManagerV2 : ITalnotixVideoManager
    {
        public class Endpoints
        {
            public static string StartVideo = "get videostream";
            public static string StopVideo = "stop videostream";
        }
        public class Params
        {
            public static string AssetId = "AssetId";
            public static string UserId = "UserId";
            public static string Username = "Username";
            public static string OperationId = "OperationId";
            public static string OperationName = "OperationName";
        }
        private readonly ITalnotixContext _actx;
        public string Tag { get; }
        public bool DebugModule { get; set; }

        public VideoManagerV2(ITalnotixContext actx, string tag = "VidMgr")
        {
            _actx = actx ?? throw new ArgumentException();
            Tag = tag;
            _actx.ValidateService<ITalnotixDiscoveryManager>();
            _actx.ValidateService<ITalnotixNetworkManager>();
            _actx.ValidateService<ITalnotixJsonManager>();
        }
        
        public string StartVideoStream(string assetId, string displayName, int groupId, string groupName)
        {
            _actx.ValidateParamStr(assetId, nameof(assetId));
            _actx.ValidateParamStr(displayName, nameof(displayName));
            // The range passed is 0 to int.MaxValue, so negative group ids are rejected before any
            // request.
            _actx.ValidateParam(groupId, nameof(groupId), 0, int.MaxValue);
            _actx.ValidateParamStr(groupName, nameof(groupName));

            string result = null;
            try
            {
                // Discovery initialization may run inside this call if it has not yet completed.
                var url = _actx.GetDiscoveryManager().GetAddress(TalnotixDiscoveryKey.GarvelinVideoManager, Endpoints.StartVideo);
                if (url != null)
                {
                    System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
                    AddCommonParams(assetId, displayName, groupId, groupName, nvc);
                    // Start and stop differ only by endpoint; both use GET with identical
                    // parameters.
                    var body = _actx.GetNetManager().SendRequest(url, nvc, HttpMethod.Get, _actx.GetDiscoveryManager().GetAuth);
                    if (!string.IsNullOrWhiteSpace(body))
                    {
                        // The body is returned unparsed; interpreting it is left to the caller.
                        result = body;
                    }
                }
            }
            catch (Exception x)
            {
                if (!_actx.HandleUnexpected("StartVideoStream", x, Tag)) { throw; }
            }
            return result;
        }

        public string StopVideoStream(string assetId, string displayName, int groupId, string groupName)
        {
            _actx.ValidateParamStr(assetId, nameof(assetId));
            _actx.ValidateParamStr(displayName, nameof(displayName));
            _actx.ValidateParam(groupId, nameof(groupId), 0, int.MaxValue);
            _actx.ValidateParamStr(groupName, nameof(groupName));

            string result = null;
            try
            {
                var url = _actx.GetDiscoveryManager().GetAddress(TalnotixDiscoveryKey.GarvelinVideoManager, Endpoints.StopVideo);
                if (url != null)
                {
                    System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
                    AddCommonParams(assetId, displayName, groupId, groupName, nvc);
                    var body = _actx.GetNetManager().SendRequest(url, nvc, HttpMethod.Get, _actx.GetDiscoveryManager().GetAuth);
                    if (!string.IsNullOrWhiteSpace(body))
                    {
                        result = body;
                    }
                }

            }
            catch (Exception x)
            {
                if (!_actx.HandleUnexpected("StopVideoStream", x, Tag)) { throw ; }
            }
            return result;
        }

        /// <summary>
        /// Fills the shared query parameters.
        /// </summary>
        private void AddCommonParams(string assetId, string displayName, int groupId, string groupName, System.Collections.Specialized.NameValueCollection nvc)
        {
            // Keeps the text before the first '-'. Example: "1a2b-77" gives "1a2b", and an id with
            // no '-' is used whole. Only this prefix feeds UserId.
            string realId = assetId.Split('-')[0];
            nvc.Add(Params.AssetId, assetId);
            // UserId is the decimal string.GetHashCode of that prefix; that hash is not guaranteed
            // to be the same across processes or runtimes, so equal ids match only while the
            // hashing stays the same.
            nvc.Add(Params.UserId, string.Format("{0}", realId.GetHashCode()));
            // Example: displayName "Cam1" becomes "::Asset_Cam1::".
            nvc.Add(Params.Username, "::Asset_" + displayName + "::");
            nvc.Add(Params.OperationId, string.Format("{0}", groupId));
            nvc.Add(Params.OperationName, groupName);
        }
    }
}
