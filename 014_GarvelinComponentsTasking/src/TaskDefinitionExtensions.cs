/*
 * Converts a TaskDefinitionDTO into a TaskDefinition. The id and timestamp are copied as they are,
 * and an AdditionalInfo pair list is built. GetAdditionalInfo puts Summary first and Description
 * second. After them come the pairs parsed, with the injected serializer, from the DTO's
 * AdditionalInfo string, which holds a JSON object.
 */
using Garvelin.Components.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Components.Tasking
{
    public static class TaskDefinitionExtensions
    {
        public static ITaskDefinition ToTaskDefinition(this TaskDefinitionDTO dto, ITalnotixJsonManager jsonSerializer)
        {
            return new TaskDefinition
            {
                TaskTimestamp = dto.TaskTimestamp,
                ExternalTaskId = dto.ExternalTaskId,
                AdditionalInfo = dto.GetAdditionalInfo(jsonSerializer)
            };
        }

        private static List<Tuple<string, string>> GetAdditionalInfo(this TaskDefinitionDTO dto, ITalnotixJsonManager jsonSerializer)
        {
            var result = new List<Tuple<string, string>>();

            // Null or empty text fields are left out rather than added with empty values.
            if( !string.IsNullOrEmpty(dto.Summary) )
            {
                result.Add(new Tuple<string, string>("Summary", dto.Summary));
            }

            if( !string.IsNullOrEmpty(dto.Description) )
            {
                result.Add(new Tuple<string, string>("Description", dto.Description));
            }

            // Example: Summary "Fix" plus AdditionalInfo {"due_date":"x"} yields ("Summary","Fix")
            // then ("due date","x").
            var additionalInfoPairs = DeserializeAdditionalInfo(dto.AdditionalInfo, jsonSerializer);
            if (additionalInfoPairs.Any())
            {
                result.AddRange(additionalInfoPairs);
            }

            return result;
        }


        private static List<Tuple<string, string>> DeserializeAdditionalInfo(string serializedAdditionInfo, ITalnotixJsonManager jsonSerializer)
        {
            var result = new List<Tuple<string, string>>();
            // Null or empty input returns an empty list without calling the serializer.
            if (string.IsNullOrEmpty(serializedAdditionInfo))
            {
                return result;
            }

            // A null result from the serializer counts as an empty object. Every underscore in a
            // key becomes a space, so "due_date" turns into "due date"; values pass through
            // unchanged.
            var pairs = (jsonSerializer.DeserializeObject<Dictionary<string, string>>(serializedAdditionInfo)
                         ?? new Dictionary<string, string>()).Select(kp => new Tuple<string, string>(
                kp.Key.Replace("_", " "),
                kp.Value));
            result.AddRange(pairs);
            return result;
        }
    }
}
