/*
 * Loads game tables from comma-separated text files under ./Data into one shared AssetLoader
 * instance. Init stores the given loader in Instance, then calls LoadFile once per table; LoadFile
 * reads the whole file and hands it to ParseText. ParseText builds one object per data row and
 * fills its public fields by column position through reflection. Init then copies the rows into
 * dictionaries keyed by an id column, or keeps them as plain lists. LoadFile is virtual, so a
 * subclass passed to Init can supply the text from another source while reusing ParseText.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using Hashtable=System.Collections.Generic.Dictionary<object, object>;

namespace Common
{
	public class AssetLoader
	{
		/// <summary>
		/// Set by Init before any table loads, so it is already non-null while LoadFile runs.
		/// </summary>
		public static AssetLoader Instance = null;

		/// <summary>
		/// Each dictionary is keyed by the row's ID field unless Init says otherwise.
		/// </summary>
		public Dictionary<int, Lever> skills = new Dictionary<int, Lever>();
		public Dictionary<int, Buffs> buffs = new Dictionary<int, Buffs>();
		public Dictionary<int, Effect> effects = new Dictionary<int, Effect>();
		public Dictionary<int, Role> roles = new Dictionary<int, Role>();
		public Dictionary<int, Animal> animals = new Dictionary<int, Animal>();
		public Dictionary<int, GuessInfo> guessLevel = new Dictionary<int, GuessInfo>();
		/// <summary>
		/// Keys are domainAbbr in lower case.
		/// </summary>
		public Dictionary<string, Countries> countries = new Dictionary<string, Countries>();
		/// <summary>
		/// Init replaces these lists with the loaded ones rather than appending to them.
		/// </summary>
		public List<Item> items = new List<Item>();
		public List<Level> levels = new List<Level>();
		public List<Gift> gifts = new List<Gift>();
		public List<Gift> firstCharge = new List<Gift>();
		
		/// <summary>
		/// A null loader leaves Instance and every table untouched. Tables load in a fixed order,
		/// and a failure stops the tables after it from loading.
		/// </summary>
		public static void Init(AssetLoader loader)
		{
			if (loader != null)
			{
				Instance = loader;
				// Dictionary.Add throws on a repeated ID, and nothing here catches it.
				List<Role> roleSet = Instance.LoadFile<Role>("roles");
				for (int ix = 0; ix < roleSet.Count; ix++)
					Instance.roles.Add(roleSet[ix].ID, roleSet[ix]);
				
				List<Lever> skillSet = Instance.LoadFile<Lever>("skills");
				for (int ix = 0; ix < skillSet.Count; ix++)
					Instance.skills.Add(skillSet[ix].ID, skillSet[ix]);

				List<Buffs> buffsSet = Instance.LoadFile<Buffs>("buffs");
				for (int ix = 0; ix < buffsSet.Count; ix++)
					Instance.buffs.Add(buffsSet[ix].ID, buffsSet[ix]);

				List<Effect> effectsSet = Instance.LoadFile<Effect>("effects");
				for (int ix = 0; ix < effectsSet.Count; ix++)
					Instance.effects.Add(effectsSet[ix].ID, effectsSet[ix]);
	
				// Animals are keyed by mapId, not by an ID column.
				List<Animal> animalSet = Instance.LoadFile<Animal>("animals");
				for (int ix = 0; ix < animalSet.Count; ix++)
					Instance.animals.Add(animalSet[ix].mapId, animalSet[ix]);
				
				// Guess rows are keyed by their level number.
				List<GuessInfo> guessSet = Instance.LoadFile<GuessInfo>("guess");
				for (int ix = 0; ix < guessSet.Count; ix++)
					Instance.guessLevel.Add(guessSet[ix].level, guessSet[ix]);
				
				List<Countries> countrySet = Instance.LoadFile<Countries>("countries");
				for (int ix = 0; ix < countrySet.Count; ix++)
				{
					// Rows with no abbreviation are dropped. Lower-casing makes the key match
					// whatever case the file uses.
					if (!string.IsNullOrEmpty(countrySet[ix].domainAbbr))
					{
						countrySet[ix].domainAbbr = countrySet[ix].domainAbbr.ToLower();
						// For a repeated abbreviation the first row is kept and later ones are
						// only logged.
						if (!Instance.countries.ContainsKey(countrySet[ix].domainAbbr))
							Instance.countries.Add(countrySet[ix].domainAbbr, countrySet[ix]);
						else
							Log.Debug("already exists " + countrySet[ix].domainAbbr);
					}
				}

				Instance.levels = Instance.LoadFile<Level>("levels");
				Instance.items = Instance.LoadFile<Item>("items");
				Instance.gifts = Instance.LoadFile<Gift>("gifts");
				Instance.firstCharge = Instance.LoadFile<Gift>("charge");
			}
		}
		
		/// <summary>
		/// The path is relative to the working directory, and a missing file throws out of Init.
		/// </summary>
		protected virtual List<T> LoadFile<T>(string file) where T:IData, new()
		{
			List<T> set = new List<T>();
			TextReader reader = new StreamReader("./Data/" + file + ".txt");
			string str = reader.ReadToEnd();
			reader.Close();
			this.ParseText(file, set, str);
			return set;
		}
		
		protected void ParseText<T>(string file, List<T> map, string text) where T:IData , new()
		{
			// With "\r\n" endings, splitting on both characters leaves an empty entry between
			// lines. For example, "a\r\nb\r\nc" gives a, empty, b, empty, c.
			string[] lines = text.Split(new char[] {'\r', '\n'});
			int ignoreNum = 0;
			for (int ix = 0; ix < lines.Length; ix++)
			{
				if (string.IsNullOrEmpty(lines[ix]))
				{
					ignoreNum++;
					continue;
				}

				// ignoreNum counts the blank entries seen so far, so this skips the first two
				// non-empty lines. In the example, "a" (0<2) and "b" (2<3) are skipped, and "c"
				// (4<4 false) is parsed.
				if (ix < 2 + ignoreNum)
					continue;
				
				T obj = new T();
				// Column n goes to the nth field GetFields returns. Surplus columns or surplus
				// fields are ignored, and cells cannot contain commas.
				FieldInfo[] fields = obj.GetType().GetFields();
				string[] items = lines[ix].Split(new char[] {','});
				for (int iz = 0; iz < items.Length && iz < fields.Length; iz++)
				{
					try
					{
						// The branch is chosen by the field's current value. A field that is null
						// after construction makes GetType throw, so it is skipped. Any parse
						// failure likewise leaves that field at its initializer value.
						object formObj = fields[iz].GetValue(obj);
						if (formObj.GetType() == typeof(Int32))
						{
							// An empty numeric cell sets 0 and overrides the field's initializer.
							// Only a missing column keeps the initializer.
							int value = string.IsNullOrEmpty(items[iz]) ? 0 : Int32.Parse(items[iz]);
							fields[iz].SetValue(obj, value);
						}
						else if (formObj.GetType() == typeof(UInt32))
						{
							uint value = string.IsNullOrEmpty(items[iz]) ? (uint)0 : UInt32.Parse(items[iz]);
							fields[iz].SetValue(obj, value);
						}
						else if (formObj.GetType() == typeof(UInt16))
						{
							ushort value = string.IsNullOrEmpty(items[iz]) ? (ushort)0 : UInt16.Parse(items[iz]);
							fields[iz].SetValue(obj, value);
						}
						else if (formObj.GetType() == typeof(float))
						{
							float value = string.IsNullOrEmpty(items[iz]) ? 0f : float.Parse(items[iz]);
							fields[iz].SetValue(obj, value);
						}
						else if (formObj.GetType() == typeof(double))
						{
							double value = string.IsNullOrEmpty(items[iz]) ? 0d : double.Parse(items[iz]);
							fields[iz].SetValue(obj, value);
						}
						else if (formObj.GetType() == typeof(bool))
						{
							// Booleans are written as integers, and any nonzero value means true.
							int value = string.IsNullOrEmpty(items[iz]) ? 0 : Int32.Parse(items[iz]);
							fields[iz].SetValue(obj, value != 0);
						}
						else if (formObj.GetType() == typeof(byte))
						{
							byte value = string.IsNullOrEmpty(items[iz]) ? (byte)0 : byte.Parse(items[iz]);
							fields[iz].SetValue(obj, value);
						}
						else if (formObj.GetType() == typeof(string))
						{
							fields[iz].SetValue(obj, items[iz]);
						}
						else if (formObj.GetType() == typeof(Int64))
						{
							fields[iz].SetValue(obj, Int64.Parse(items[iz]));
						}
						else if (formObj.GetType() == typeof(Int16))
						{
							short value = string.IsNullOrEmpty(items[iz]) ? (short)0 : Int16.Parse(items[iz]);
							fields[iz].SetValue(obj, value);
						}
						else if (formObj.GetType() == typeof(Role.Type))
						{
							// Enum.Parse accepts either the member name or its numeric value.
							fields[iz].SetValue(obj, Enum.Parse(typeof(Role.Type), items[iz]));
						}
						else if (formObj.GetType() == typeof(Scope))
						{
							fields[iz].SetValue(obj, Enum.Parse(typeof(Scope), items[iz]));
						}
						else if (formObj.GetType() == typeof(Item.Type))
						{
							fields[iz].SetValue(obj, Enum.Parse(typeof(Item.Type), items[iz]));
						}
						else if (formObj.GetType() == typeof(Level.Mode))
						{
							fields[iz].SetValue(obj, Enum.Parse(typeof(Level.Mode), items[iz]));
						}
					}
					catch (Exception)
					{
					}
				}
				map.Add(obj);
			}
		}
	}
}
