/*
 * Wraps Json.NET to turn text into typed objects, turn objects into text, and read one top-level
 * field from a JSON object. Each method sends bad input and parser errors to the context's Error
 * log and returns a default or null instead of throwing. Other exceptions go to HandleUnexpected
 * and are rethrown only when it does not absorb them.
 */
using System;
using OBBETIX.Standard.RESTServices.Extensions;
using Garvelin.Components.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Talnotix.Core
	{
	public class TalnotixJsonNewton: ITalnotixJsonManager, ISerializationService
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
			// Null, empty or whitespace text is logged and returns default(T), for example null
			// for a class or 0 for int.
			if (!string.IsNullOrWhiteSpace(json))
				{
				try
					{
					T obj = JsonConvert.DeserializeObject<T>(json);
					return obj;
					}
				catch (JsonReaderException ex)
					{
					_actx.Error($"Json parse failed: " + ex.Message, null, Tag);
					return default(T);
					}
				catch (Exception ex)
					{
					if (!_actx.HandleUnexpected("DeserializeObject", ex, Tag))
						throw;
					return default(T);
					}
				}
			else
				{
				_actx.Error($"Json is empty", null, Tag);
				return default(T);
				}
			}

		public string SerializeObject(object obj)
			{
			if (obj != null)
				{
				try
					{
					string json = JsonConvert.SerializeObject(obj);
					return json;
					}
				catch (JsonWriterException ex)
					{
					_actx.Error($"Json writer failed: " + ex.Message, null, Tag);
					return null;
					}
				catch (Exception ex)
					{
					if (!_actx.HandleUnexpected("SerializeObject", ex, Tag))
						throw;
					return null;
					}
				}
			else
				{
				_actx.Error($"Obj is null", null, Tag);
				return null;
				}
			}

		public string GetField(string fieldName, string json)
			{
			string val = null;
			if (!string.IsNullOrWhiteSpace(json))
				{
				try
					{
					var jObj = JObject.Parse(json);
					// The property name is matched ignoring case, so "Id" finds "id"; only
					// top-level properties are searched.
					var jProp = jObj.Property(fieldName, StringComparison.OrdinalIgnoreCase);
					if (jProp != null)
						{
						// ToString gives a string value's plain text, while a nested object or
						// array comes back as JSON text.
						val = jProp.Value.ToString();
						}
					else
						{
						_actx.Error($"Null property value: " + fieldName, null, Tag);
						return null;
						}
					}
				catch (JsonReaderException ex)
					{
					// After a parse failure the method reaches the final return with val still
					// null.
					_actx.Error($"JObject parse failed: " + ex.Message, null, Tag);
					}
				catch (Exception ex)
					{
					if (!_actx.HandleUnexpected("DeserializeObject", ex, Tag))
						throw;
					}
				}
			else
				{
				_actx.Error($"GetField json is empty", null, Tag);
				}

			return val;
			}
		}
	}
