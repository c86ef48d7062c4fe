// Stands for the game's map server: a SmartFox server with the room "UpdatesRoom" whose extension "Updates"
// answers GetLevelsData (name -> level data and icon) and GetMap (name -> level XML). It serves the level XML
// files of the folder named by MapsDir (environment variable MONSTERBALL_MAPS_DIR); unset or missing = unreachable.
using System;
using System.Collections;
using System.IO;
using System.Xml;
using SmartFoxClientAPI.Data;

namespace SmartFoxClientAPI
{
	public class MapServer
	{
		private static string mapsDir;
		private string folder;
		private Hashtable rooms = new Hashtable();

		public static string MapsDir
		{
			get { return mapsDir != null ? mapsDir : Environment.GetEnvironmentVariable("MONSTERBALL_MAPS_DIR"); }
			set { mapsDir = value; }
		}

		public static MapServer Open()
		{
			string dir = MapsDir;
			if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
			{
				return null;
			}
			return new MapServer(dir);
		}

		private MapServer(string folder)
		{
			this.folder = folder;
			rooms["UpdatesRoom"] = new Room("UpdatesRoom");
		}

		public Room GetRoom(string name)
		{
			return rooms[name] as Room;
		}

		// Extension "Updates" of "UpdatesRoom": the answer carries the command in "_cmd" and the levels in "levels".
		public SFSObject HandleRequest(string room, string xtName, string cmd, Hashtable parameters)
		{
			SFSObject answer = new SFSObject();
			answer.Put("_cmd", cmd);
			SFSObject levels = new SFSObject();
			foreach (string file in Directory.GetFiles(folder, "*.xml"))
			{
				string xml = File.ReadAllText(file);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);
				XmlNode dataNode = doc.SelectSingleNode("//level/data");
				string name = dataNode.Attributes["name"].Value;
				if (cmd == "GetLevelsData")
				{
					SFSObject level = new SFSObject();
					level.Put("data", "<level>" + dataNode.OuterXml + "</level>");
					level.Put("icon", IconData(doc));
					levels.Put(name, level);
				}
				else if (cmd == "GetMap" && name == (string)parameters["name"])
				{
					levels.Put(name, xml);
				}
			}
			answer.Put("levels", levels);
			return answer;
		}

		// Icon data of a level: one char per tile id ('0' hole, '1' tile, 'g' green ball, 'r' red ball), then "_m_n".
		private static string IconData(XmlDocument doc)
		{
			XmlNode gridNode = doc.SelectSingleNode("//level/grid");
			int m = Convert.ToInt32(gridNode.Attributes["m"].Value);
			int n = Convert.ToInt32(gridNode.Attributes["n"].Value);
			char[] cells = new string('1', m * n).ToCharArray();
			foreach (XmlNode tile in gridNode.ChildNodes)
			{
				if (tile.Attributes["tp"].Value == "2")
				{
					cells[Convert.ToInt32(tile.Attributes["id"].Value)] = '0';
				}
			}
			foreach (XmlNode ball in doc.SelectSingleNode("//level/balls").ChildNodes)
			{
				cells[Convert.ToInt32(ball.Attributes["t"].Value)] = ball.Attributes["p"].Value == "1" ? 'g' : 'r';
			}
			return new string(cells) + "_" + m + "_" + n;
		}
	}
}
