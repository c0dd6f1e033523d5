/*
 * Unit tests for the shared game data: a string-fed AssetLoader checks how tables are parsed, and
 * PlayerInfo is checked for items, held and battle pets, stars and pet growth, plus MD5 and an XML
 * round trip. Each table test calls Load, which parses the tables through AssetLoader.Init and
 * then clears the static AssetLoader.Instance. The item test puts its loader into Instance and
 * clears it again at the end. The assembly turns off parallel test runs.
 */
extern alias CommonLib;
using System;
using System.Collections.Generic;
using Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CommonTests
{
	// Feeds AssetLoader's own parser from strings, as AssetManager feeds it from Resources.
	class TextLoader : AssetLoader
	{
		/// <summary>
		/// Table name to table text; a name not in the map loads as an empty list.
		/// </summary>
		public Dictionary<string, string> files = new Dictionary<string, string>();

		protected override List<T> LoadFile<T>(string file)
		{
			var list = new List<T>();
			string text;
			if (files.TryGetValue(file, out text))
				ParseText(file, list, text);
			return list;
		}
	}

	static TextLoader Load(params string[] nameAndText)
	{
		var loader = new TextLoader();
		for (int i = 0; i < nameAndText.Length; i += 2)
			loader.files[nameAndText[i]] = nameAndText[i + 1];
		// Init parses the tables through this loader; Instance is then cleared so a test sees this
		// loader only if it sets Instance itself.
		AssetLoader.Init(loader);
		AssetLoader.Instance = null;
		return loader;
	}

	[Fact]
	public void TablesSkipTwoHeaderLinesAndFillFieldsInOrder()
	{
		// The roles table has two header lines and a blank line; the blank line yields no row, so
		// only keys 1001, 1003 and 1004 remain. In row 1003 the empty speed reads as 0 and blood
		// as 70.
		var loader = Load("roles", "ID,icon,name,tips,model,type,speed,blood\nint,string\n\n1001,i,Hog,,m,Ogre,1.5,\n1003,j,Kid,t,n,Boy,,70\n1004,k,Bad,,,Nobody,x,9",
			"countries", "a,b,c,d\n-,-,-,-\nChina,ZH,CN,86\nChina again,ZH,cn,87\n,,,1");
		Assert.Equal(new[] { 1001, 1003, 1004 }, loader.roles.Keys);
		var hog = loader.roles[1001];
		Assert.Equal("Hog", hog.name);
		Assert.Equal(Role.Type.Ogre, hog.type);
		Assert.Equal(1.5f, hog.speed);
		Assert.Equal(0, hog.blood);
		var kid = loader.roles[1003];
		Assert.Equal(Role.Type.Boy, kid.type);
		Assert.Equal(0f, kid.speed);
		Assert.Equal(70, kid.blood);
		Assert.Equal("t", kid.Clone().tips);
		// A bad value leaves that field at its default and the row still counts.
		var bad = loader.roles[1004];
		Assert.Equal(Role.Type.Ogre, bad.type);
		Assert.Equal(1f, bad.speed);
		Assert.Equal(9, bad.blood);
		// Country keys are lower-cased, the first row of a key wins, empty keys are dropped.
		Assert.Single(loader.countries);
		Assert.Equal(86, loader.countries["cn"].code);
	}

	[Fact]
	public void Md5GivesTheHexDigest()
	{
		// The well-known MD5 of "abc", as lowercase hex.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Encrypt.Md5("abc"));
	}

	[Fact]
	public void ItemsAddSubtractAndVanishAtZero()
	{
		var loader = Load("items", "h\nh\n105,Egg box,10,,,Egg,1,0,0");
		// AddItem and FindItem are given this loader through Instance; the finally block clears it
		// again.
		AssetLoader.Instance = loader;
		try
		{
			var p = new PlayerInfo();
			// Taking from an item the player doesn't have fails.
			Assert.False(p.AddItem(105, -1));
			Assert.True(p.AddItem(105, 3));
			Assert.True(p.AddItem(105, 2));
			Assert.Equal(5, p.FindItem(105).count);
			Assert.Same(p.FindItem(105), p.FindItem(Item.Type.Egg));
			Assert.Null(p.FindItem(Item.Type.Meat));
			// Taking 6 from 5 fails and leaves the count unchanged; taking exactly 5 removes the
			// item.
			Assert.False(p.AddItem(105, -6));
			Assert.Equal(5, p.FindItem(105).count);
			Assert.True(p.AddItem(105, -5));
			Assert.Null(p.FindItem(105));
		}
		finally
		{
			AssetLoader.Instance = null;
		}
	}

	[Fact]
	public void PetsGetUniqueUidsAndOnlyHeldPetsFillSlots()
	{
		var p = new PlayerInfo();
		var a = p.GenPets(1001);
		// The second argument makes this pet two hours old, as Age shows.
		var b = p.GenPets(1003, 2);
		Assert.NotEqual(a.uid, b.uid);
		Assert.Equal(1, p.IndexOfHoldPet(b.uid));
		Assert.InRange(b.Age.TotalHours, 1.99, 2.01);
		Assert.Equal(0, p.UsedPetsCount);
		// No pet has this uid, so it can't be placed.
		Assert.False(p.InsertUsedPet(0, a.uid + b.uid + 1));
		// Slot 3 is refused and slot 2 is accepted, so battle slots are 0 to 2.
		Assert.False(p.InsertUsedPet(3, a.uid));
		Assert.True(p.InsertUsedPet(2, a.uid));
		Assert.True(p.InsertUsedPet(0, b.uid));
		Assert.Equal(2, p.IndexOfUsedPet(a.uid));
		Assert.True(p.SwapUsedPet(0, 2));
		Assert.False(p.SwapUsedPet(1, 1));
		Assert.Equal(0, p.IndexOfUsedPet(a.uid));
		p.RemoveUsedPet(a.uid);
		// A removed pet leaves -1 in its slot.
		Assert.Equal(-1, p.usedPets[0]);
		Assert.Equal(1, p.UsedPetsCount);
		Assert.Equal(1, p.FindIndexRole(1003));
		// A first pet never takes uid 0, which marks an empty battle slot.
		for (int i = 0; i < 20000; i++)
		{
			// Clearing the held pets makes each call produce a first pet again.
			p.holdPets.Clear();
			Assert.NotEqual(0, p.GenPets(1001, 100).uid);
		}
	}

	[Fact]
	public void StarsAddUpOverPassedLevels()
	{
		var p = new PlayerInfo();
		p.passScenes.Add(new LevelInfo { levelID = 1, star = 3 });
		p.passScenes.Add(new LevelInfo { levelID = 2, star = 1 });
		Assert.Equal(4, p.Stars);
	}

	[Fact]
	public void PetGrowthShortensTheTimeLeft()
	{
		var pet = new PetInfo { birthday = DateTime.Now.Ticks };
		Assert.InRange(pet.Remaining(100), 99, 100);
		// With 100 as the first argument, growing reaches 75 and Remaining falls from about 100 to
		// about 25.
		pet.Growing(100, 0.25f);
		Assert.Equal(75d, pet.growing);
		Assert.InRange(pet.Remaining(100), 24, 25);
		pet.Growing(100, 0f);
		Assert.Equal(172d, pet.growing);
		Assert.Equal(0d, pet.Remaining(100));
		pet.Growing(100, 30f);
		Assert.Equal(202d, pet.growing);
		pet.Growing(100, -1f);
		Assert.Equal(202d, pet.growing);
		// A negative growing value becomes 0 on the next Growing call.
		pet.growing = -5;
		pet.Growing(100, 2f);
		Assert.Equal(0d, pet.growing);
		pet.level = 9;
		// A stored level above the cap reads back as MaxLevel.
		Assert.Equal(PetInfo.MaxLevel, pet.Level);
	}

	[Fact]
	public void PlayerRoundTripsThroughXml()
	{
		var p = new PlayerInfo { username = "Ann", gem = 12, arenaRank = 7 };
		p.AddItem(100, 4);
		p.GenPets(1001).hatching = 11;
		p.InsertUsedPet(1, p.holdPets[0].uid);
		p.passScenes.Add(new LevelInfo { levelID = 3, star = 2 });
		var back = CommonLib::Common.Serialize.DeserializeObjectXml<PlayerInfo>(CommonLib::Common.Serialize.SerializeObjectXml(p));
		Assert.Equal("Ann", back.username);
		Assert.Equal(12, back.gem);
		Assert.Equal(7, back.arenaRank);
		Assert.Equal(4, back.FindItem(100).count);
		Assert.Equal(p.holdPets[0].uid, back.usedPets[1]);
		Assert.Equal(11, back.holdPets[0].hatching);
		Assert.Equal(2, back.Stars);
	}
}
