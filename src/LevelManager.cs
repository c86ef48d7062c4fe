using UnityEngine;
using System.Collections;
using System.Xml;
using MonsterBallModel;

/// <summary>
/// The levels held here (level XML strings): the built-in maps of MapStorage and the downloaded ones,
/// kept in PlayerPrefs with the player's own map ratings; and the active level.
/// </summary>
public class LevelManager
{
	public enum SortedBy
	{
		Name,
		Date,
		Rating
	}

	private static LevelManager instance;

	public static LevelManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LevelManager();
			}
			return instance;
		}
	}

	private ArrayList levels = new ArrayList();
	private ArrayList names = new ArrayList();
	private int activeIndex = -1;

	public LevelManager()
	{
		int count = PlayerPrefs.GetInt("levelsCount", -1);
		if (count == -1)
		{
			// first start: the built-in maps, by name
			Hashtable maps = new MapStorage().Maps;
			ArrayList keys = new ArrayList(maps.Keys);
			keys.Sort();
			foreach (string key in keys)
			{
				Add(maps[key] as string);
			}
			SaveLevels();
		}
		for (int i = 0; i < count; i++)
		{
			Add(PlayerPrefs.GetString("level" + i, ""));
		}
	}

	// level XML strings
	public IList Levels
	{
		get { return levels; }
	}

	// -1 = random board
	public int ActiveIndex
	{
		get { return activeIndex; }
		set { activeIndex = value; }
	}

	public void NextIndex()
	{
		activeIndex = levels.Count == 0 ? -1 : (activeIndex + 1) % levels.Count;
	}

	public bool HasLevel(string name)
	{
		return names.Contains(name);
	}

	public LevelDescription GetDescription(int index)
	{
		return Describe(levels[index] as string);
	}

	public void DeleteLevel(string name)
	{
		int index = names.IndexOf(name);
		levels.RemoveAt(index);
		names.RemoveAt(index);
		if (activeIndex >= levels.Count)
		{
			activeIndex = levels.Count - 1;
		}
		SaveLevels();
	}

	// levels: name -> level XML
	public void AddLevels(Hashtable newLevels)
	{
		foreach (string xml in newLevels.Values)
		{
			Add(xml);
		}
		SaveLevels();
	}

	// levels of the server: name -> level data; returns those not held here
	public Hashtable RemoveLocalLevels(Hashtable serverLevels)
	{
		Hashtable result = new Hashtable();
		foreach (string name in serverLevels.Keys)
		{
			if (!HasLevel(name))
			{
				result[name] = serverLevels[name];
			}
		}
		return result;
	}

	public LevelDescription[] LoadLevelDescriptions(Hashtable serverLevels)
	{
		LevelDescription[] descriptions = new LevelDescription[serverLevels.Count];
		int i = 0;
		foreach (SmartFoxClientAPI.Data.SFSObject level in serverLevels.Values)
		{
			descriptions[i] = Describe(NetworkedCombatEngine.RemoteMapper.MapObject(level)["data"] as string);
			i++;
		}
		return descriptions;
	}

	// name -> icon data (MapIconGenerator.GenerateIconForMapFromData)
	public Hashtable LoadLevelIcons(Hashtable serverLevels)
	{
		Hashtable icons = new Hashtable();
		foreach (string name in serverLevels.Keys)
		{
			icons[name] = NetworkedCombatEngine.RemoteMapper.MapObject(serverLevels[name] as SmartFoxClientAPI.Data.SFSObject)["icon"];
		}
		return icons;
	}

	public void SortDescriptionsByName(LevelDescription[] descriptions)
	{
		System.Array.Sort(descriptions, delegate(LevelDescription a, LevelDescription b) { return string.Compare(a.Name, b.Name); });
	}

	// newest first
	public void SortDescriptionsByDate(LevelDescription[] descriptions)
	{
		System.Array.Sort(descriptions, delegate(LevelDescription a, LevelDescription b) { return b.Date.CompareTo(a.Date); });
	}

	// best first
	public void SortDescriptionsByRating(LevelDescription[] descriptions)
	{
		System.Array.Sort(descriptions, delegate(LevelDescription a, LevelDescription b) { return b.Rating.CompareTo(a.Rating); });
	}

	// the player's own rating of the level, -1 = not voted yet
	public int GetLocalRating(int index)
	{
		if (index == -1)
		{
			return -1;
		}
		return PlayerPrefs.GetInt("mapRating_" + names[index], -1);
	}

	public void RateMap(int index, int rating)
	{
		if (index != -1)
		{
			PlayerPrefs.SetInt("mapRating_" + names[index], rating);
		}
	}

	private void Add(string xml)
	{
		levels.Add(xml);
		names.Add(Describe(xml).Name);
	}

	private void SaveLevels()
	{
		for (int i = 0; i < levels.Count; i++)
		{
			PlayerPrefs.SetString("level" + i, levels[i] as string);
		}
		PlayerPrefs.SetInt("levelsCount", levels.Count);
	}

	private static LevelDescription Describe(string xml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		LevelDescription description;
		MapSaveLoad.LoadDescription(doc, out description);
		return description;
	}
}
