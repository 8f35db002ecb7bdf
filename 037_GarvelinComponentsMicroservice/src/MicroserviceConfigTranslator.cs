/*
 * Turns the discovery service's DTOs into MicroserviceConfig objects. Each DTO is translated on
 * its own, so one that throws is logged and skipped while the rest are still returned. Repeated
 * endpoint names are reported at warn level rather than treated as errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Components.Common;

namespace Garvelin.Components.Microservice
{
    public static class MicroserviceConfigTranslator
    {
        public static IEnumerable<MicroserviceConfig> ToMicroserviceConfig(this IEnumerable<MicroserviceConfigDTO> dtos, ITalnotixLogManager logger = null)
        {
            // A null input gives null, not an empty list.
            if (dtos == null)
            {
                return null;
            }

            var microserviceConfigs = new List<MicroserviceConfig>();
            foreach (var dto in dtos)
            {
                try
                {
                    var microserviceName = dto.Name;
                    var microserviceAddresses = dto.Addresses;
                    // Null Endpoints, a null endpoint name or two names that match exactly make
                    // ToDictionary throw, so that DTO is dropped by the catch below. The warning
                    // further down is therefore reached only for names differing just by case.
                    var endpointMap = dto.Endpoints.ToDictionary(endpointDto => endpointDto.Name, endpointDto => endpointDto.Path);
                    var microserviceConfig = new MicroserviceConfig(microserviceName, microserviceAddresses);
                    foreach (var ep in dto.Endpoints)
                    {
                        if (!microserviceConfig.AddEnpointPath(ep.Name, ep.Path) && logger != null)
                        {
                            logger.Log(TalnotixLogLevel.Warn,  $"MicroserviceConfigTranslator.ToMicroserviceConfig: Endpoint already exists name={ep.Name}, path={ep.Path}");
                        }
                    }

                    microserviceConfigs.Add(microserviceConfig);
                }
                catch (Exception e)
                {
                    // Without a logger the failed DTO is skipped silently.
                    if (logger != null)
                    {
                        logger.LogException($"MicroserviceConfigTranslator.ToMicroserviceConfig: Failed to translate microservice config", e);
                    }
                }
            }
            return microserviceConfigs;
        }
    }
}
