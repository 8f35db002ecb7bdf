using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;
using System;

namespace PRITEDEX.Freedom.DataAccess.Mappers {
	public static class DeviceMapper {
		private static readonly string DEVICE_TABLE_SYSTEM_SETTINGS = "SystemSettings";

		private static readonly string SETTING_KEY						= "key";
		private static readonly string SETTING_VALUE					= "value";

		/// <summary>
		/// Reads the same setting as SYNC_TRANSFER_GET_COM_PORT, but qualified with the DeviceRoute
		/// schema so it hits the database opened on devicePath.
		/// </summary>
		private static readonly string SYNC_TRANSFER_GET_COM_PORT_DEVICE			= String.Format("SELECT {1} FROM DeviceRoute.{0} WHERE {2} = '{3}' ", DEVICE_TABLE_SYSTEM_SETTINGS, SETTING_VALUE, SETTING_KEY, "COM_PORT");
		private static readonly string SYNC_TRANSFER_GET_COM_PORT						= String.Format("SELECT {1} FROM {0} WHERE {2} = '{3}' ", DEVICE_TABLE_SYSTEM_SETTINGS, SETTING_VALUE, SETTING_KEY, "COM_PORT");

		public static DeviceVersion GetDeviceType(string devicePath) {
			DeviceType deviceType = DeviceType.Unknown;
			string comPort = string.Empty;

			//read device type from device database
			try {
				using (GarvelinDataTransaction transaction = DatabaseConnector.BeginTransaction(DataType.DEVICE, "DeviceRoute", devicePath)) {
					// ToString on a null scalar throws; the catch then leaves comPort empty, so
					// the default database is tried.
					comPort = transaction.ExecuteScalar(SYNC_TRANSFER_GET_COM_PORT_DEVICE).ToString();
				}
			} catch (Exception e) {
				Logging.Instance.LogError("Error querying device type on database.", e);
			}

			//If no com port on device database then read from default device database
			try {
				if (string.IsNullOrEmpty(comPort)) {
					comPort = DatabaseConnector.ExecuteScalar(DataType.DEVICE, SYNC_TRANSFER_GET_COM_PORT, false).ToString();
				}

				// Only a port starting with "com2" (any case) gives Type1; any other non-empty
				// value gives Type2.
				if (comPort.StartsWith("com2", StringComparison.CurrentCultureIgnoreCase)) {
					deviceType = DeviceType.Type1;
				} else {
					deviceType = DeviceType.Type2;
				}
			} catch (Exception e) {
				// If both lookups fail, deviceType stays UNKNOWN.
				Logging.Instance.LogError("Error querying com port on device database.", e);
			}
			return new DeviceVersion(deviceType);
		}
	}
}
