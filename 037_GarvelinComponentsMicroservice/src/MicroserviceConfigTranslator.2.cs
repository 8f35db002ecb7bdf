/*
 * Turns deserialized discovery DTOs into MicroserviceConfig objects. Each DTO is converted on its
 * own, and one that fails is logged and skipped instead of stopping the whole batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talnotix.Core;

namespace Garvelin.Components.Microservice
{
	public static class MicroserviceConfigTranslator
	{
		public static IEnumerable<MicroserviceConfig> ToMicroserviceConfig(this IEnumerable<MicroserviceConfigDTO> dtos, ITalnotixLogManager logger = null)
		{
			// A null input gives null, not an empty list, while an empty input gives an empty
			// list.
			if (dtos == null)
			{
				return null;
			}
			var microserviceConfigs = new List<MicroserviceConfig>();
			foreach (var dto in dtos)
			{
				// A DTO with null Addresses or Endpoints throws here, and that throw is caught, so
				// only that DTO is lost. An empty Addresses list instead gives a null Url.
				try
				{
					var name = dto.Name;
					// only grab the first hostname rather than them all e.g. 'http://localhost:9757'
					var url = dto.Addresses.FirstOrDefault();

					// individual microservice config
					var microserviceConfig = new MicroserviceConfig(name, url);
					foreach (var endpoint in dto.Endpoints)
					{
						// AddEnpointPath returns false for a name already present regardless of
						// case, so the first path is kept.
						if (!microserviceConfig.AddEnpointPath(endpoint.Name, endpoint.Path))
						{
							// ignore duplicates
							logger?.Log(TalnotixLogLevel.Warn, $"MicroserviceConfigTranslator.ToMicroserviceConfig: Endpoint already exists name={endpoint.Name}, path={endpoint.Path}");
						}
					}
					microserviceConfigs.Add(microserviceConfig);
				}
				catch (Exception ex)
				{
					logger?.Log(TalnotixLogLevel.Warn, $"MicroserviceConfigTranslator.ToMicroserviceConfig: Failed to translate microservice config, error: {ex.Message}");
				}
			}
			return microserviceConfigs;
		}
	}
}
