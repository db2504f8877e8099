/*
 * Stores string values by name, plus an ordered list of child containers, and offers typed
 * accessors that convert to and from text. The whole tree can be saved to or loaded from
 * line-based text in the application's isolated storage. Typed getters parse the stored string and
 * fall back to the type's default, or to a supplied default, when the name is missing. Setters
 * store the value's ToString form under the current culture, so the stored text depends on device
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;

namespace Vellalia.Core.Serialization
{
	public class PersistentContainer
	{
		private List<PersistentContainer> items = new List<PersistentContainer>();
		private Dictionary<string, string> values = new Dictionary<string, string>();

		/// <summary>
		/// Reading a missing name returns null instead of throwing. Writing replaces any existing
		/// value.
		/// </summary>
		public string this[string name]
		{
			get
			{
				string result;
				values.TryGetValue(name, out result);
				return result;
			}
			set
			{
				values[name] = value;
			}
		}

		public string AsString(string name)
		{
			return this[name];
		}

		public void AsString(string name, string value)
		{
			this[name] = value;
		}

		public string AsStringDef(string name, string def)
		{
			string s;
			if(values.TryGetValue(name, out s))
				return s;
			return def;
		}

		/// <summary>
		/// A missing or unparseable value gives 0, because TryParse sets the out value to 0 when it
		/// fails.
		/// </summary>
		public int AsInteger(string name)
		{
			int result = 0;
			int.TryParse(this[name], out result);
			return result;
		}

		/// <summary>
		/// The default applies only when the name is missing: it is turned into text and parsed
		/// back. A value that is present but unparseable gives 0.
		/// </summary>
		public int AsIntegerDef(string name, int def)
		{
			string s = AsStringDef(name, def.ToString());
			int i = 0;
			int.TryParse(s, out i);
			return i;
		}

		public void AsInteger(string name, int value)
		{
			this[name] = value.ToString();
		}

		public float AsFloat(string name)
		{
			float result = 0;
			float.TryParse(this[name], out result);
			return result;
		}

		public float AsFloatDef(string name, float def)
		{
			string s = AsStringDef(name, def.ToString());
			float f = 0;
			float.TryParse(s, out f);
			return f;
		}

		public void AsFloat(string name, float value)
		{
			this[name] = value.ToString();
		}

		public TimeSpan AsTimeSpan(string name)
		{
			TimeSpan result = TimeSpan.Zero;
			TimeSpan.TryParse(AsString(name), out result);
			return result;
		}

		/// <summary>
		/// An empty or unparseable stored value also falls back to def here, unlike the other Def
		/// getters.
		/// </summary>
		public TimeSpan AsTimeSpanDef(string name, TimeSpan def)
		{
			string s = AsStringDef(name, "");
			if (s != "")
			{
				TimeSpan ts;
				if(TimeSpan.TryParse(s, out ts))
				{
					return ts;
				}
				return def;
			}
			return def;
		}

		public void AsTimeSpan(string name, TimeSpan value)
		{
			this[name] = value.ToString();
		}

		public bool AsBoolean(string name)
		{
			bool result = false;
			bool.TryParse(this[name], out result);
			return result;
		}

		public bool AsBooleanDef(string name, bool def)
		{
			string s = AsStringDef(name, def.ToString());
			bool b = false;
			bool.TryParse(s, out b);
			return b;
		}

		public void AsBoolean(string name, bool value)
		{
			this[name] = value.ToString();
		}

		public DateTime AsDateTime(string name)
		{
			// A missing or unparseable value gives DateTime.MinValue.
			DateTime result = new DateTime();
			DateTime.TryParse(this[name], out result);
			return result;
		}

		public DateTime AsDateTimeDef(string name, DateTime def)
		{
			string s = AsStringDef(name, def.ToString());
			DateTime dt;
			DateTime.TryParse(s, out dt);
			return dt;
		}

		public void AsDateTime(string name, DateTime value)
		{
			this[name] = value.ToString();
		}

		public PersistentContainer AddContainer()
		{
			PersistentContainer result = new PersistentContainer();
			items.Add(result);
			return result;
		}

		public PersistentContainer Items(int index)
		{
			return items[index];
		}

		public int ItemCount
		{
			get
			{
				return items.Count;
			}
		}

		public void Clear()
		{
			items.Clear();
			values.Clear();
		}

		public void SaveToStream(StreamWriter stream)
		{
			stream.WriteLine(items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				items[i].SaveToStream(stream);
			}

			stream.WriteLine(values.Count);
			foreach (KeyValuePair<string, string> kv in values)
			{
				stream.WriteLine(kv.Key);
				stream.WriteLine(kv.Value);
			}
		}

		/// <summary>
		/// Clears first, then reads in the same order SaveToStream writes. A count line that does
		/// not parse reads as 0, and a key that appears twice throws from Dictionary.Add.
		/// </summary>
		public void LoadFromStream(StreamReader stream)
		{
			Clear();
			int itemCount = 0;
			int.TryParse(stream.ReadLine(), out itemCount);
			for (int i = 0; i < itemCount; i++)
			{
				PersistentContainer pc = AddContainer();
				pc.LoadFromStream(stream);
			}

			int.TryParse(stream.ReadLine(), out itemCount);
			for (int i = 0; i < itemCount; i++)
			{
				string key = stream.ReadLine();
				string value = stream.ReadLine();
				values.Add(key, value);
			}
		}
		
		/// <summary>
		/// Serialises into memory first, then writes the bytes with CreateFile, which replaces an
		/// existing file of the same name.
		/// </summary>
		public void SaveToFile(string fileName)
		{
			byte[] byteArray;
			using(var memoryStream = new System.IO.MemoryStream())
			{
				using(StreamWriter writer = new StreamWriter(memoryStream))
				{
					SaveToStream(writer);
					writer.Flush();
					memoryStream.Position = 0;
					byteArray = new byte[memoryStream.Length];
					memoryStream.Read(byteArray, 0, (int)memoryStream.Length);
				}
			}
			
			using(IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				using (IsolatedStorageFileStream file = storage.CreateFile(fileName))
				{
					file.Write(byteArray, 0, byteArray.Length);
				}
			}
		}
		
		/// <summary>
		/// When the file is absent, returns false and leaves the current contents untouched.
		/// Otherwise the contents are replaced by what the file holds.
		/// </summary>
		public bool LoadFromFile(string fileName)
		{
			byte[] data;
			using(IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if(storage.FileExists(fileName))
				{
					using(IsolatedStorageFileStream file = storage.OpenFile(fileName, System.IO.FileMode.Open))
					{
						data = new byte[file.Length];
						file.Read(data, 0, (int)file.Length);
					}
					using(MemoryStream memoryStream = new MemoryStream(data))
					{
						using(StreamReader reader = new StreamReader(memoryStream))
						{
							LoadFromStream(reader);
							return true;
						}
					}
				}
			}
			return false;
		}
		
		public static bool FileExists(string fileName)
		{
			using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				return storage.FileExists(fileName);
			}
		}
	}
}
