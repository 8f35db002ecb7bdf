/*
 * Builds two identifying strings. DeviceID asks the Windows CE kernel through KernelIoControl for
 * the HAL device id and formats it as hex. MachineID reads the baseboard serial number, the
 * processor id and a cleaned disk PNPDeviceID through WMI, and joins them with hyphens. Both
 * properties recompute their value on each access.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;


namespace PRITEDEX.Freedom.DataAccess
{
	class MachineIDHelper
	{
		static int FILE_DEVICE_HAL = 0X101;
		static int FILE_ANY_ACCESS = 0;
		static int METHOD_BUFFERED = 0;
		/// <summary>
		/// Packs device type, access, function code 21 and transfer method into one control code,
		/// using the usual device-type, access, function and method bit layout.
		/// </summary>
		static int IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) |
		   ((21) << 2) | (METHOD_BUFFERED);

		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern bool KernelIoControl(int IoControlCode, IntPtr InputBuffer,
			int InputBufferSize, byte[] OutputBuffer, int OutputBufferSize,
			ref int BytesReturned);

		public static string DeviceID
		{
			get { return GetDeviceID(); }
		}

		public static string MachineID
		{
			get { return GetMachineID(); }
		}

		/// <summary>
		/// Returns null if the call fails. Bytes 4, 12 and 16 hold offsets: nIsszBase points to 10
		/// bytes printed as an 8-4-4-4 hex group, and nPreSdbid with nPreSdbsz give a byte range
		/// appended as two hex digits per byte.
		/// </summary>
		private static string GetDeviceID()
		{
			byte[] OutputBuffer = new byte[256];
			int BytesReturned = 0;

			int OutBufferLength = OutputBuffer.Length;
			if (!KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, OutputBuffer,
				OutBufferLength, ref BytesReturned))
			{
				return null;
			}

			int nIsszBase = BitConverter.ToInt32(OutputBuffer, 4);
			int nPreSdbid = BitConverter.ToInt32(OutputBuffer, 12);
			int nPreSdbsz = BitConverter.ToInt32(OutputBuffer, 16);

			StringBuilder strDeviceID = new StringBuilder();
			strDeviceID.Append(String.Format("{0:X8}-{1:X4}-{2:X4}-{3:X4}-",
				BitConverter.ToInt32(OutputBuffer, nIsszBase),
				BitConverter.ToInt16(OutputBuffer, nIsszBase + 4),
				BitConverter.ToInt16(OutputBuffer, nIsszBase + 6),
				BitConverter.ToInt16(OutputBuffer, nIsszBase + 8)));

			for (int i = nPreSdbid; i < (nPreSdbid + nPreSdbsz); i++)
			{
				strDeviceID.Append(String.Format("{0:X2}", OutputBuffer[i]));
			}
			return strDeviceID.ToString();
		}

		private static string GetMachineID()
		{
			StringBuilder _sbResult = new StringBuilder();

			_sbResult.Append(GetInfo("Win32_BaseBoard", "SerialNumber"));
			// 將主機板的ID當做第一段MachineID

			_sbResult.Append('-');
			_sbResult.Append(GetInfo("Win32_Processor", "ProcessorId"));
			// 將CPU的ProcessID當做第二段MachineID

			_sbResult.Append('-');
			string _strTemp = GetInfo("Win32_DiskDrive", "PNPDeviceID");
			string[] _pnpParts = _strTemp.Split('\\');
			// Example: "A\B\4&1.0" keeps its last part "4&1.0", which becomes "410"; if no disk is
			// found, the empty string splits into one empty part.
			_strTemp = _pnpParts[_pnpParts.Length - 1].Replace(".", string.Empty).Replace("&", string.Empty);
			_sbResult.Append(_strTemp);
			// 將硬碟的PNPDeviceID當做第三段MachineID

			return _sbResult.ToString();
		}


		/// <summary>
		/// Runs a WMI query for one property of a class and returns the first result's value as
		/// text, or an empty string when there is no result.
		/// </summary>
		private static string GetInfo(string Key, string Property)
		{
			StringBuilder _sbResult = new StringBuilder();

			ManagementObjectSearcher _mosSearcher = new ManagementObjectSearcher(
				String.Format(@"select {0} from {1}", Property, Key));

			foreach (ManagementObject _moObject in _mosSearcher.Get())
			{
				_sbResult.Append(_moObject.Properties[Property].Value);
				break;
			}
			return _sbResult.ToString();
		}

	}
}
