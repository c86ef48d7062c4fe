/*
 * Writes a level's description, special tiles and living balls to an indented XML file, and reads
 * that layout back from an XmlDocument into a model and a LevelDescription. The document has a
 * level root with a data element (description attributes plus a nested description text), a grid
 * element with m, n and one t child per non-Normal tile, and a balls element with one b child per
 * ball giving its tile and owner. Balls are placed by looking tiles up by id, so the grid has to
 * be loaded before any ball loader runs. The description reader falls back to a default for every
 * attribute except name.
 */
using UnityEngine;
using System;
using System.Xml;
using System.IO;
using System.Globalization;

using NetworkedCombatEngine;
using MonsterBallModel;

/// <summary>
/// Map editor saver and loader
/// </summary>
public static class MapSaveLoad                   
{
    public static readonly string filePath;
    /// <summary>
    /// Save map to xml file
    /// </summary>
    public static void SaveMap(MBModel model, LevelDescription description, string fileName)
    {
        //  Init writer settings
        XmlWriterSettings ws = new XmlWriterSettings();
        ws.Indent = true;
        ws.IndentChars = "    ";
        using (XmlWriter writer = XmlWriter.Create(fileName, ws))
        {
            try
            {
                // Each start call below is paired with an end call, and the nesting must match the
                // //level/data, //level/grid and //level/balls paths the loaders select.
                writer.WriteStartElement("level");
                //  Write description of map
                writer.WriteStartElement("data");
                writer.WriteStartAttribute("name");
                writer.WriteString(description.Name);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("author");
                writer.WriteString(description.Author);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("rating");
                writer.WriteValue(description.Rating);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("mode");
                writer.WriteValue((int)description.GameMode);
                writer.WriteEndAttribute();
                // Write white and secret gens probabilities
                writer.WriteStartAttribute("white_ball_prob");
                // WriteValue writes doubles in XML's culture-independent form with a period
                // separator, which matches the en-US parsing in LoadDescription.
                writer.WriteValue(description.WhiteBallProbability);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("secret_prob");
                writer.WriteValue(description.SecretProbability);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("max_secrets");
				writer.WriteValue(description.MaxSecrets);
                writer.WriteEndAttribute();
                // The description text is a child element of data rather than an attribute, and
                // LoadDescription reads it back through InnerText.
                writer.WriteStartElement("description");
                writer.WriteString(description.Description);
                writer.WriteEndElement();
                writer.WriteEndElement();
                //  Write grid
                writer.WriteStartElement("grid");
                // m and n become the arguments of Grid.Init on load, and the tile ids written
                // below only point at the right tiles in a grid of this same shape.
                writer.WriteStartAttribute("m");
                writer.WriteValue(model.Grid.M);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("n");
                writer.WriteValue(model.Grid.N);
                writer.WriteEndAttribute();
                foreach (MBTileModel tile in model.Grid.Tiles)
                {
                    // Normal tiles are skipped, so an 8 by 8 board with three special tiles writes
                    // just three t elements; on load the remaining tiles keep whatever Grid.Init
                    // gave them.
                    if (tile.Type != TileType.Normal)
                    {
                        writer.WriteStartElement("t");
                        writer.WriteStartAttribute("id");
                        writer.WriteValue(tile.Id);
                        writer.WriteEndAttribute();
                        writer.WriteStartAttribute("tp");
                        writer.WriteValue((int)tile.Type);
                        writer.WriteEndAttribute();
                        // tg is written even when the tag is empty, because LoadGrid reads it
                        // without a null check.
                        writer.WriteStartAttribute("tg");
                        writer.WriteString(tile.Tag);
                        writer.WriteEndAttribute();
                        writer.WriteEndElement();
                    }                    
                }
                writer.WriteEndElement();
                //  Write units
                writer.WriteStartElement("balls");
                foreach (MonsterBallUnit unit in model.Units)
                {
                    // Dead units are left out, so the saved map places only balls still in play.
                    if (unit.IsDead())
                    {
                        continue;
                    }
                    writer.WriteStartElement("b");
                    // t holds the tile id and p the owner id; the editor loader reads 1 as green
                    // and any other value as red, while game loading selects balls by exact p
                    // value.
                    writer.WriteStartAttribute("t");
                    writer.WriteValue(unit.TileId);
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("p");
                    writer.WriteValue(unit.OwnerId);
                    writer.WriteEndAttribute();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
            }
            finally
            {
            }
        }
    }

    /// <summary>
    /// The grid comes first because LoadBallsForEditor looks tiles up by id in the freshly
    /// initialised grid; the description does not depend on the model and is read last.
    /// </summary>
    public static void LoadForEditor(XmlDocument xmldoc, MBModel model, out LevelDescription description)
    {
        LoadGrid(xmldoc, model);
        LoadBallsForEditor(xmldoc, model);
        LoadDescription(xmldoc, out description);        
    }

    /// <summary>
    /// Reade and load grid
    /// </summary>
    public static void LoadGrid(XmlDocument xmldoc, MBModel model)
    {
        XmlNode gridNode = xmldoc.SelectSingleNode("//level/grid");
        int m = Convert.ToInt32(gridNode.Attributes["m"].Value);
        int n = Convert.ToInt32(gridNode.Attributes["n"].Value);
        // Passing MBTileModel as the tile type is what lets the as MBTileModel casts here and in
        // the ball loaders yield tiles with Tag and Type setters.
        model.Grid.Init(m, n, typeof(MBTileModel));
        foreach (XmlNode node in gridNode.ChildNodes)
        {
            int tileId = Convert.ToInt32(node.Attributes["id"].Value);
            int tileType = Convert.ToInt32(node.Attributes["tp"].Value);
            string tag = node.Attributes["tg"].Value;
            MBTileModel tile = model.Grid.GetTile(tileId) as MBTileModel;
            // Type goes through MBTileModel's setter, which also clears Secret when the type is
            // Normal.
            tile.Tag = tag;
            tile.Type = (TileType)tileType;
        }
    }

    /// <summary>
    /// Read and load units for editor
    /// </summary>
    private static void LoadBallsForEditor(XmlDocument xmldoc, MBModel model)
    {
        XmlNode ballsNode = xmldoc.SelectSingleNode("//level/balls");
        // These local players exist only to give editor balls an owner: id 1 tagged green and id 2
        // tagged red, each with 0 action points.
        Player greenPlayer = new Player(1, "green", "green", 0);
        Player redPlayer = new Player(2, "red", "red", 0);
        foreach (XmlNode node in ballsNode.ChildNodes)
        {
            int tileId = Convert.ToInt32(node.Attributes["t"].Value);
            int ownerId = Convert.ToInt32(node.Attributes["p"].Value);
            MBTileModel tile = model.Grid.GetTile(tileId) as MBTileModel;
            MonsterBallUnit unit = null;
            // Owner id 1 goes to green, and every other value (not only 2) goes to red; every
            // editor ball gets maxUnitAP and 5 lives.
            if (ownerId == 1)
            {
                unit = model.AddUnit(greenPlayer, MonsterBallInit.maxUnitAP, 5);
            }
            else
            {
                unit = model.AddUnit(redPlayer, MonsterBallInit.maxUnitAP, 5);
            }
            tile.PoseUnit(unit);            
        }
    }

    /// <summary>
    /// Read and load units
    /// </summary>
    /// <param name="pl">Текущий игрок.</param>
    public static void LoadBalls(XmlDocument xmldoc, Player pl, int plId, MBModel model)
    {
        /* В этом варианте каждый шар получает случайное количество жизней,
         * заданное через конфигурацию Random */
        XmlNodeList nodes = xmldoc.SelectNodes("//level/balls/b[@p=" + plId + "]");
        // Each of the n values starts at 2, and GetRandomValues then adds about 2n more in small
        // steps, capping each value at 6. For 3 balls, about 6 is added on top of the starting 6,
        // so the balls average near 4 lives.
        float[] lifes = MonsterBallHelper.GetRandomValues(nodes.Count, 2 * nodes.Count, 2, 6);
        LoadBallsWithLifes(xmldoc, pl, plId, model, lifes);
    }

    /// <summary>
    /// lifes is read by position, in document order of this player's b elements, so it needs at
    /// least one entry per matching ball. Each value is rounded to the nearest integer, with halves
    /// going to even, before it becomes the unit's life.
    /// </summary>
    public static void LoadBallsWithLifes(XmlDocument xmldoc, Player pl, int plId, MBModel model, float[] lifes)
    {
        /* В этом варианте выбранное игроком количество жизни у него
         * распределяется по шарам не по тестовым конфигурационным
         * случайным параметрам а устанавливается управляемым образом. */
        XmlNodeList nodes = xmldoc.SelectNodes("//level/balls/b[@p=" + plId + "]");
        int i = 0;
        foreach (XmlNode node in nodes)
        {
            int tileId = Convert.ToInt32(node.Attributes["t"].Value);
            MBTileModel tile = model.Grid.GetTile(tileId) as MBTileModel;
            MonsterBallUnit unit = model.AddUnit(pl, MonsterBallInit.maxUnitAP, Convert.ToInt32(Math.Round(lifes[i])));
            // The tile takes the owning player's tag, whereas the editor loader leaves tile tags
            // as the grid section set them.
            tile.Tag = pl.Tag;
            tile.PoseUnit(unit);
            i++;
        }
    }

    /// <summary>
    /// Read and load map's description
    /// </summary>
    public static void LoadDescription(XmlDocument xmldoc, out LevelDescription description)
    {
        XmlNode dataNode = xmldoc.SelectSingleNode("//level/data");
        string name = dataNode.Attributes["name"].Value;
        // Every field except name is optional: author and description default to empty, rating to
        // 0, mode to Simple and date to the current time.
        string author = "";
        if (dataNode.Attributes["author"] != null)
        {
            author = dataNode.Attributes["author"].Value;
        }
        string desc = "";
        // The indexer on dataNode looks up a child element, not an attribute, which is where
        // SaveMap writes the text.
        if (dataNode["description"] != null)
        {
            desc = dataNode["description"].InnerText;
        }
        int rating = 0;
        if (dataNode.Attributes["rating"] != null)
        {
            rating = Convert.ToInt32(dataNode.Attributes["rating"].Value);
        }
        MonsterBallGame gameMode = MonsterBallGame.Simple; // set Simple mode by default
        if (dataNode.Attributes["mode"] != null)
        {
            int gameModeInt = Convert.ToInt32(dataNode.Attributes["mode"].Value);
            gameMode = (MonsterBallGame)gameModeInt;
        }        
        DateTime date = DateTime.Now;
        if (dataNode.Attributes["date"] != null)
        {
            // The date attribute counts milliseconds from the Unix epoch, and each millisecond
            // becomes TimeSpan.TicksPerMillisecond ticks. A value of 1500 therefore adds
            // 15,000,000 ticks, 1.5 seconds past the epoch.
            Int64 dateVal = Convert.ToInt64(dataNode.Attributes["date"].Value);
            date = new DateTime(1970, 1, 1);
            date = date.AddTicks(dateVal * TimeSpan.TicksPerMillisecond);
        }

        // When their attributes are absent, the two probabilities and MaxSecrets keep whatever the
        // new LevelDescription holds.
        description = new LevelDescription();
        description.Name = name;
        description.Author = author;
        description.Description = desc;
        description.Rating = rating;
        description.GameMode = gameMode;
        description.Date = date;

        // Read and init white balls probability
        if (dataNode.Attributes["white_ball_prob"] != null)
        {
            // The en-US number format makes a period the decimal separator, so 0.2 reads as two
            // tenths whatever the machine's culture is.
            NumberFormatInfo provider = new CultureInfo("en-US", false).NumberFormat;
            description.WhiteBallProbability = Double.Parse(dataNode.Attributes["white_ball_prob"].Value, provider);
        }
        // Read and init secret tiles probability
        if (dataNode.Attributes["secret_prob"] != null)
        {
            NumberFormatInfo provider = new CultureInfo("en-US", false).NumberFormat;
            description.SecretProbability = Double.Parse(dataNode.Attributes["secret_prob"].Value, provider);
        }
		// Read and init max secret tiles count
		if (dataNode.Attributes["max_secrets"] != null)
		{
			description.MaxSecrets = Convert.ToInt32(dataNode.Attributes["max_secrets"].Value);
		}        
    }	
}
