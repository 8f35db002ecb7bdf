/*
 * Wraps calls to a remote asset service. Each public method first asks the context's network
 * manager whether the network is reachable, then gets the endpoint URL from the discovery manager.
 * It then sends the request with the discovery manager's GetAuth as the auth callback, and returns
 * the parsed list, the success flag, or null/false. The constructor requires the discovery,
 * network and JSON services to be registered in the context before it runs. A missing URL is
 * logged as a warning. Exceptions go to HandleUnexpected, which either swallows them, leaving the
 * default result, or causes a rethrow.
 */
using Renmeza.ClientServices.TransportJson;
using Renmeza.ServiceInterface;
using OBBETIX.Standard.RESTServices;
using Garvelin.Components.Common.Extensions;
using Talnotix.Core.Extensions;
using Garvelin.Components.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Renmeza.ClientServices
{
    public class AssetManagerV2 : ITalnotixAssetManager
    {
        /// <summary>
        /// Names looked up in the discovery table's endpoint dictionary for the asset service; the
        /// lookup there compares endpoint names exactly, so spelling and case must match the
        /// discovery data.
        /// </summary>
        public class Endpoints
        {
            public static string GetAsset = "get asset";
            public static string PostAsset = "post assets";
            public static string DeleteAsset = "delete assets";
            public static string PostOperationAsset = "post operation";
            public static string DeleteOperationAsset = "delete operation";
            public static string PatchAsset = "patch asset by id";
        }

        /// <summary>
        /// Parameter names used when building the GetAssetList request.
        /// </summary>
        public class Params
        {
            public static string OrganisationId = "OrganisationId";
            public static string OperationId = "operationId";
            public static string Capability = "capability";
        }
        public const string ASSET_CAPABILITY_LOCATION = "location";
        public const string ASSET_CAPABILITY_VIDEO = "video";
        private readonly ITalnotixContext _actx;
        public string Tag { get; }
        public bool DebugModule { get; set; }

        public AssetManagerV2(ITalnotixContext actx, string tag = "AssetMgr")
        {
            // A null context is rejected with ArgumentException before any service validation
            // runs.
            _actx = actx ?? throw new ArgumentException();
            Tag = tag;
            //Check assumption
            _actx.ValidateService<ITalnotixDiscoveryManager>();
            _actx.ValidateService<ITalnotixNetworkManager>();
            _actx.ValidateService<ITalnotixJsonManager>();
        }

        public List<AssetInfoV2> GetAssetList(string organisationId)
        {
            // Passing null means the capability parameter is left out, because the three-argument
            // overload only adds non-blank filters.
            return GetAssetList(organisationId, null);
        }

        public List<AssetInfoV2> GetAssetList(string organisationId, string capability)
        {
            return GetAssetList(organisationId, capability, null);
        }
        public List<AssetInfoV2> GetAssetList(string organisationId, string capability, string operationId)
        {
            // Only organisationId is validated; capability and operationId may be null or blank,
            // which simply omits them from the request.
            _actx.ValidateParamStr(organisationId, nameof(organisationId));

            // Stays null when the network is unreachable, the URL is missing, the body is blank or
            // an exception is swallowed; an empty list only comes from the server returning an
            // empty JSON array.
            List<AssetInfoV2> assets = null;
            try
            {
                string body = null;

                // When unreachable, the method returns null without logging anything.
                if (_actx.GetNetManager().IsReachable())
                {
                    string url = _actx.GetDiscoveryManager().GetAddress(TalnotixDiscoveryKey.GarvelinAssetManager, Endpoints.GetAsset);
                    if (url != null)
                    {
                        // Example: organisationId "A", capability "video", operationId null gives
                        // two pairs, OrganisationId=A and capability=video, passed to SendRequest.
                        var nvc = new System.Collections.Specialized.NameValueCollection();
                        nvc.Add(Params.OrganisationId, organisationId);
                        if (!string.IsNullOrWhiteSpace(operationId))
                        {
                            nvc.Add(Params.OperationId, operationId);
                        }
                        if (!string.IsNullOrWhiteSpace(capability))
                        {
                            nvc.Add(Params.Capability, capability);
                        }
                        // GetAuth is passed as a delegate rather than called here, so the network
                        // manager decides when to obtain the token.
                        body = _actx.GetNetManager().SendRequest(url, nvc, HttpMethod.Get, _actx.GetDiscoveryManager().GetAuth);
                        if (!string.IsNullOrWhiteSpace(body))
                        {
                            assets = _actx.GetJson().DeserializeObject<List<AssetInfoV2>>(body);
                        }
                    }
                    else
                    {
                        _actx.Warn("assets url null, orgId: " + organisationId, Tag);
                    }
                }
            }
            catch (Exception x)
            {
                // A false return from HandleUnexpected rethrows with the original stack; a true
                // return falls through and returns whatever assets held.
                if (!_actx.HandleUnexpected("GetAssetList", x, Tag)) { throw; }
            }
            return assets;
        }
        /// <summary>
        /// operationId is not validated here. A null assetIds throws inside the try and is routed
        /// through HandleUnexpected. The result is true only when PostApi reports success.
        /// </summary>
        public bool AddOperationAssets(int userId, string operationId, IList<Guid> assetIds)
        {
            bool result = false;
            try
            {
                if (_actx.GetNetManager().IsReachable())
                {
                    string url = _actx.GetDiscoveryManager().GetAddress(TalnotixDiscoveryKey.GarvelinAssetManager, Endpoints.PostOperationAsset);
                    if (url != null)
                    {
                        // Guids are sent as their default string form, and the user id is sent as
                        // its decimal string.
                        var input = new AddAssetsToOperationInputDTO
                        {
                            OperationId = operationId,
                            ChangedBy = userId.ToString(),
                            AssetIds = assetIds.Select(assetId => assetId.ToString()).ToArray()
                        };
                        var res = _actx.GetNetManager().PostApi(url, input, null, null, _actx.GetDiscoveryManager().GetAuth);
                        result = res.IsSuccess;
                    }
                    else
                    {
                        _actx.Warn("post operation assets url null", Tag);
                    }
                }
            }
            catch (Exception x)
            {
                if (!_actx.HandleUnexpected("AddOperationAssets", x, Tag)) { throw; }
            }
            return result;
        }
        /// <summary>
        /// The operation id goes into the URL path instead of the body; the body carries only the
        /// deleting user and the asset ids.
        /// </summary>
        public bool RemoveOperationAssets(int userId, string operationId, IList<Guid> assetIds)
        {
            bool result = false;
            try
            {
                if (_actx.GetNetManager().IsReachable())
                {
                    // GetAddress replaces "{operationId}" in the endpoint path with this value.
                    // Example: path "/ops/{operationId}/assets" with "42" becomes
                    // "/ops/42/assets". A null value removes the placeholder, since string.Replace
                    // with null deletes matches.
                    var nvc = new System.Collections.Specialized.NameValueCollection { { "operationId", operationId } };
                    string url = _actx.GetDiscoveryManager().GetAddress(TalnotixDiscoveryKey.GarvelinAssetManager, Endpoints.DeleteOperationAsset, nvc);
                    if (url != null)
                    {
                        var input = new DeleteAssetsFromOperationInputDTO
                        {
                            DeletedBy = userId.ToString(),
                            AssetIds = assetIds.Select(assetId => assetId.ToString()).ToArray()
                        };
                        var res = _actx.GetNetManager().DeleteApi(url, input, null, null, _actx.GetDiscoveryManager().GetAuth);
                        result = res.IsSuccess;
                    }
                    else
                    {
                        _actx.Warn("delete operation assets url null", Tag);
                    }
                }
            }
            catch (Exception x)
            {
                if (!_actx.HandleUnexpected("RemoveOperationAssets", x, Tag)) { throw; }
            }
            return result;
        }

        /// <summary>
        /// Builds a single-property change that sets displayName to alias; alias is not validated,
        /// so null or blank values are sent as given.
        /// </summary>
        public bool UpdateAssetAlias(int userId, Guid assetId, string alias)
        {
            bool result = false;
            try
            {
                if (_actx.GetNetManager().IsReachable())
                {
                    // Fills "{assetId}" in the endpoint path; the same id is also repeated inside
                    // the request body.
                    var nvc = new System.Collections.Specialized.NameValueCollection { { "assetId", assetId.ToString() } };
                    string url = _actx.GetDiscoveryManager().GetAddress(TalnotixDiscoveryKey.GarvelinAssetManager, Endpoints.PatchAsset, nvc);
                    if (url != null)
                    {
                        var input = new UpdateAssetInputDTO
                        {
                            AssetId = assetId,
                            ChangedBy = userId.ToString(),
                            ChangeArray = new List<UpdatePropertyInputDTO>()
                            {
                                new UpdatePropertyInputDTO
                                {
                                    Name = "displayName",
                                    Value = alias
                                }
                            }
                        };
                        // Success is judged only by PatchApi's IsSuccess; the response content is
                        // not read.
                        var res = _actx.GetNetManager().PatchApi(url, input, null, null, _actx.GetDiscoveryManager().GetAuth);
                        result = res.IsSuccess;
                    }
                    else
                    {
                        _actx.Warn("patch assets url null", Tag);
                    }
                }
            }
            catch (Exception x)
            {
                if (!_actx.HandleUnexpected("UpdateAssetAlias", x, Tag)) { throw; }
            }
            return result;
        }
    }
}
