/*
 * JSON wrapper whose ServiceList property Newtonsoft.Json reads from and writes to the
 * "serviceList" key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace OBBETIX.Standard.RESTServices.Models
{
    public class ServiceAddressList
    {
        #region Properties

        [JsonProperty("serviceList")]
        public List<ServiceAddress> ServiceList { get; set; }

        #endregion Properties
    }
}
