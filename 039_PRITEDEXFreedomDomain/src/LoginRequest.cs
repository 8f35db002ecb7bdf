/*
 * Carries login and registration details and packs them into one Base64 text field for transport.
 * Only Compressed is a data member, so the serialized form holds just that string. CreateBase64
 * returns the packed text without storing it, and DecodeBase64 fills the six properties back from
 * such text.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace PRITEDEX.Freedom.Domain
{
	[DataContract]
	public class LoginRequest
	{
		#region Variables declaration

		private string _email;
		private string _password;
		private string _firstname;
		private string _lastname;
		private string _registryValue;
		private string _deviceId;
		private string _encrypted;

		#endregion

		#region Property declaration

		public string Email
		{
			get { return _email; }
			set { _email = value; }
		}

		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		public string Firstname
		{
			get { return _firstname; }
			set { _firstname = value; }
		}

		public string Lastname
		{
			get { return _lastname; }
			set { _lastname = value; }
		}

		public string RegistryValue
		{
			get { return _registryValue; }
			set { _registryValue = value; }
		}

		public string DeviceId
		{
			get { return _deviceId; }
			set { _deviceId = value; }
		}

		[DataMember]
		public string Compressed
		{
			get { return _encrypted; }
			set { _encrypted = value; }
		}

		public string CreateBase64()
		{
			// Each of the six values is followed by a newline, with null becoming empty, and the
			// text is then UTF-8 and Base64 encoded; Email "a" with everything else empty packs
			// "a\n\n\n\n\n\n".
			return EncodeTo64(Email + "\n" + Password + "\n" + Firstname + "\n" +
				Lastname + "\n" + RegistryValue + "\n" + DeviceId + "\n");
		}

		public void DecodeBase64(string str)
		{
			string[] strs = DecodeFrom64(str).Split('\n');

			// Splitting packed text gives seven parts, the last one empty because of the trailing
			// newline; fewer than six parts leaves every property unchanged.
			if (strs.Length >= 6)
			{
				Email = strs[0];
				Password = strs[1];
				Firstname = strs[2];
				Lastname = strs[3];
				RegistryValue = strs[4];
				DeviceId = strs[5];
			}
		}
    
		static string EncodeTo64(string toEncode)
		{
			byte[] toEncodeAsBytes = Encoding.UTF8.GetBytes(toEncode);
			return Convert.ToBase64String(toEncodeAsBytes);
		}

		static string DecodeFrom64(string encodedData)
		{
			// Throws FormatException when the input is not valid Base64.
			byte[] encodedDataAsBytes = Convert.FromBase64String(encodedData);
			return Encoding.UTF8.GetString(encodedDataAsBytes);
		}

		#endregion
	}
}
