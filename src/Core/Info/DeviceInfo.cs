using System;

using Vellalia.Core.Serialization;

namespace Vellalia.Core.Info
{
	public class DeviceInfo
	{
		private static string anid;

		/// <summary>
		/// A stable id of this installation: made at the first run and kept.
		/// </summary>
		public static string ANID
		{
			get
			{
				if (anid == null)
				{
					PersistentContainer pc = new PersistentContainer();
					if (!pc.LoadFromFile("device.dat"))
					{
						pc.AsString("ANID", Guid.NewGuid().ToString("N"));
						pc.SaveToFile("device.dat");
					}
					anid = pc.AsString("ANID");
				}
				return anid;
			}
		}
	}
}
