/*
 * Wraps Newtonsoft.Json behind the context's JSON and serialization interfaces, turning failures
 * into logged errors and null or default results. Each public method logs an error on empty text
 * or a null object, logs Json.NET reader or writer exceptions, and passes any other exception to
 * the context's HandleUnexpected, rethrowing only when that returns false. Callers must therefore
 * check results for null or default.
 */
using Garvelin.Components.Common.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Garvelin.Components.Common
{
    public class TalnotixJsonNewton : ITalnotixJsonManager, ISerializationService
    {
        private ITalnotixContext _actx;
        
        public string Tag { get; }
        public bool DebugModule { get; set; }

        public TalnotixJsonNewton(ITalnotixContext actx, string tag = "Json")
        {
            _actx = actx ?? throw new ArgumentException();
            Tag = tag;
        }

        public T DeserializeObject<T>(string json)
        {
            // Whitespace-only text counts as empty, so "  " logs an error and yields default(T),
            // e.g. 0 for int.
            if (!string.IsNullOrWhiteSpace(json))
            {
                try
                {
                    return JsonConvert.DeserializeObject<T>(json);
                }
                catch (JsonReaderException exc)
                {
                    _actx.Error("Json parse failed: " + exc.Message, tag: Tag);
                }
                catch (Exception exc)
                {
                    if (!_actx.HandleUnexpected("DeserializeObject", exc, Tag))
                    {
                        // A bare throw keeps the original stack trace.
                        throw;
                    }
                }
            }
            else
            {
                _actx.Error("Json is empty", tag: Tag);
            }
            // Reached after any logged failure, including an unexpected exception that
            // HandleUnexpected absorbed.
            return default(T);
        }

        public string SerializeObject(object obj)
        {
            string json = null;
            if (obj != null)
            {
                try
                {
                    json = JsonConvert.SerializeObject(obj);
                    return json;
                }
                catch (JsonWriterException exc)
                {
                    _actx.Error("Json writer failed: " + exc.Message, tag: Tag);
                }
                catch (Exception exc)
                {
                    if (!_actx.HandleUnexpected("SerializeObject", exc, Tag))
                    {
                        throw;
                    }
                }
            }
            else
            {
                _actx.Error("Obj is null", tag: Tag);
            }
            return json;
        }

        public string GetField(string fieldName, string json)
        {
            string result = null;
            if (!string.IsNullOrWhiteSpace(json))
            {
                try
                {
                    var root = JObject.Parse(json);
                    // Only top-level properties of the root object are searched, and names match
                    // case-insensitively, so "id" finds "Id"; a missing property logs an error and
                    // returns null.
                    var prop = root.Property(fieldName, StringComparison.OrdinalIgnoreCase);
                    if (prop != null)
                    {
                        result = GetFieldValue(prop);
                    }
                    else
                    {
                        _actx.Error($"Null property value: {fieldName}", tag: Tag);
                    }
                }
                catch (JsonReaderException exc)
                {
                    _actx.Error("JObject parse failed: " + exc.Message, tag: Tag);
                }
                catch (Exception exc)
                {
                    if (!_actx.HandleUnexpected("DeserializeObject", exc, Tag))
                    {
                        throw;
                    }
                }
            }
            else
            {
                _actx.Error("GetField json is empty", tag: Tag);
            }
            return result;
        }

        private static string GetFieldValue(JProperty prop)
        {
            // JToken.ToString gives indented JSON for objects and arrays but bare text for string
            // values, so a string comes back without quotes.
            return prop.Value.ToString();
        }
    }
}
