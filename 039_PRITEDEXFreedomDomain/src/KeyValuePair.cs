/*
 * Immutable pairing of a string key with any object value for IKeyValuePair users; both may be
 * null.
 */
using System;

namespace PRITEDEX.Freedom.Domain
{
	public class KeyValuePair : IKeyValuePair
	{
		private String	_key		= null;
		private Object	_value		= null;

		public KeyValuePair(String key, Object value)
		{
			_key		= key;
			_value		= value;
		}

		public String Key
		{
            get { return _key; }
		}

		public Object Value
		{
            get { return _value; }
		}
	}
}
