using System;
using System.IO;

namespace Vellalia.Core.Info
{
	public class DeviceInfo
	{
		private static string anid;

		/// <summary>
		/// The id of this machine, as Android's is the device's: /etc/machine-id, else the machine's name.
		/// </summary>
		public static string ANID
		{
			get
			{
				if (anid == null)
					anid = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				return anid;
			}
		}
	}
}
