/*
 * Loads the game's static configuration into public collections, mostly from XML text assets under
 * Resources, plus one file under StreamingAssets and a few lists filled in code. Load calls each
 * loader once in a fixed order. Each loader replaces its own collection. Several loaders parse
 * their XML into the nested enums declared here, so an element naming an unknown enum member
 * throws. The item loader uses a forward-only XmlReader; the others load an XmlDocument and find
 * elements by tag name anywhere in the document.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Globalization;

public class GameData
{
    public Dictionary<ETrophyType, TrophyData> XMLtrophiesData;
    public CollectibleItemsData XMLItemsData;
    public Dictionary<string, List<Vector3> > XMLSplineData;
    public Dictionary<PowerUpType, PowerUpData> XMLPowerUpData;
    public Dictionary<ShopItemType, ShopItemData> XMLshopItemsData;
    public Dictionary<string, DialogsData> XMLdialogsData;
    public Dictionary<string, TutorialData> XMLtutorialsData;
    public List<string> CharactersNames;
    public List<FakePointsData> XMLfakePointsData;
    public List<string> XMLhelpPagesData;
    public List<BattleEnemyLogicDifficult> EnemiesAiLevels;
    public Dictionary<string, List<float> > XMLIntroOutroData;
    //
    // More Games
    //
    public bool ShowMoreGames;
	public bool ShowLogo;
    public List<string> MoreGamesLinks;
    //
    // Upgrades Data
    //
    public List<string> UpgradesList;
    public Dictionary<string, int> UpgradesPrices;
    //
    // Scores And Moves
    //
    public List<int> Scores;
    public List<int> Moves;

    public GameData() {
        CharactersNames = new List<string>();
    }

    /// <summary>
    /// Because the loaders run in sequence, an exception in one of them stops every loader after
    /// it. A missing asset is one such case: Resources.Load then returns null and reading its text
    /// throws.
    /// </summary>
    public void Load() {
        LoadMapData();
        LoadShopItemsData();
        LoadDialogsData();
        LoadIntroOutroData();
        LoadTutorialsData();
        LoadPowerUpsData();
        LoadSplineData();
        LoadItemsData();
        LoadFakePointsData();
        LoadHelpPagesData();
        LoadMoreGamesData();
        LoadTrophiesData();
        LoadUpgradesList();
        LoadScoresAndMoves();
        LoadEnemiesAiLevels();
    }

    public enum DailyRewardType
    {
        DRT_Gold,
        DRT_PhoenixFeather,
        DRT_SlotTocken,
        DRT_GoldKey,
        DRT_PowerUp,
        DRT_Artifact
    }

    private void LoadItemsData()
    {
        XMLItemsData = new CollectibleItemsData();
        TextAsset dataAsset = Resources.Load( "Data/ItemsData" , typeof(TextAsset)) as TextAsset;
        // The reader streams the asset. Once it is inside Items, the inner loop reads on to the
        // end of the document and picks up each Item start element it meets.
        var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(dataAsset.text));
        while(reader.Read()) {
            if(reader.IsStartElement("Items")) {			
                reader.ReadStartElement("Items");
                while(reader.Read()) {
                    if(reader.IsStartElement("Item")) {
                        CollectibleItemData itemData = new CollectibleItemData();
                        itemData.ItemType = (GameData.ItemType)(Enum.Parse(typeof(GameData.ItemType) , reader.GetAttribute("type" )));
                        // The flags match only the exact text "True", so "true" or a missing
                        // attribute reads as false.
                        itemData.InSilverTreasureChests	= reader.GetAttribute("silvertc")=="True" ? true : false;
                        itemData.InGoldTreasureChests	= reader.GetAttribute("goldtc")=="True" ? true : false;
                        itemData.InGroundTiles			= reader.GetAttribute("ground")=="True" ? true : false;
                        itemData.InRocks				= reader.GetAttribute("rocks")=="True" ? true : false;
                        itemData.InCrates				= reader.GetAttribute("crates")=="True" ? true : false;
                        // A missing cost means cost 0 and not sellable. A present cost must parse
                        // as an integer, and only a positive value makes the item sellable. For
                        // example, cost="0" gives Cost 0 with IsCanSell false.
                        if( reader.GetAttribute("cost")!=null ) {
                            itemData.Cost = Convert.ToInt32(reader.GetAttribute("cost"));
                            itemData.IsCanSell = itemData.Cost>0;
                        }
                        else
                        {
                            itemData.IsCanSell = false;
                            itemData.Cost = 0;
                        }
                        XMLItemsData.AddItem(itemData);
                    }
                }
            }
        }
    }

    private void LoadSplineData() {
        XMLSplineData = new Dictionary<string, List<Vector3> >();
        TextAsset dataAsset = Resources.Load( "Data/Splines" , typeof(TextAsset)) as TextAsset;
        // Expected layout: ASpline holds Spline elements; each has a Name, an APoint list of
        // PointF entries with X and Y, and a Category.
        var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(dataAsset.text));
        while(reader.Read()) {
            if(reader.IsStartElement("ASpline")) {		
                reader.ReadStartElement("ASpline");
                while(reader.ReadToNextSibling("Spline")) {
                    List<Vector3> spline = new List<Vector3>();
                    reader.ReadToFollowing("Name");
                    string name = reader.ReadElementContentAs(typeof(string) , null) as string;

                    reader.ReadToFollowing("APoint");
                    reader.ReadStartElement("APoint");
                    // Each PointF becomes a point with z = 0. The extra Read steps past what is
                    // left of the point before the next PointF sibling is sought.
                    while(reader.ReadToNextSibling("PointF")) {  
                        reader.ReadToFollowing("X");
                        float x = reader.ReadElementContentAsFloat();

                        reader.ReadToFollowing("Y");
                        float y = reader.ReadElementContentAsFloat();

                        spline.Add(new Vector3(x, y, 0));
                        reader.Read();
                    }
                    // Splines are keyed by name, so a later spline with the same name replaces an
                    // earlier one.
                    XMLSplineData[name] = spline;

                    reader.ReadToFollowing("Category");
                    // Category is read only to move past it; its value is discarded.
                    reader.ReadElementContentAsString();
                    reader.Read();
                }
            }
        }
    }

    public enum PowerUpType
    {
        None,
        Boots,
        Bomb,
        Lightning,
        Tornado,
        Morningstar,
        Fire,
    }

    private void LoadPowerUpsData() {
        XMLPowerUpData = new Dictionary<PowerUpType, PowerUpData>();
        TextAsset dataAsset = Resources.Load( "Data/PowerUps" , typeof(TextAsset)) as TextAsset;
        var reader = XmlReader.Create(new System.IO.StringReader(dataAsset.text));
        while(reader.Read()) 
        {
            if(reader.IsStartElement("powerups"))
            {			
                reader.ReadStartElement("powerups");
                while(reader.Read()) {
                    if(reader.IsStartElement("powerup")) {
                        PowerUpData powerUpData = new PowerUpData();
                        // An unknown type name makes Enum.Parse throw. Duplicate types overwrite,
                        // so the last powerup element wins.
                        powerUpData.Type = (PowerUpType)(Enum.Parse(typeof(PowerUpType) , reader.GetAttribute("type")));
                        powerUpData.AttachIconToCursor = reader.GetAttribute("attachIconToCursor")=="True"?true:false;
                        // Convert.ToInt32 on a missing attribute (null) yields 0, so a power-up
                        // without goldBarCosts costs nothing.
                        powerUpData.GoldBarsCosts = Convert.ToInt32(reader.GetAttribute("goldBarCosts"));
                        powerUpData.RunWithoutClick = reader.GetAttribute("runWithoutClick")=="True"?true:false;
                        XMLPowerUpData[powerUpData.Type] = powerUpData;
                    }
                }
            }
        }
    }

    public enum RewardType
    {
        RT_Upgrade = 1,
        RT_Gold = 2,
        RT_Extractor = 3,
        RT_PowerUp = 4,
		RT_Blacksmith = 5,
		RT_SlotTocken = 6,
        RT_Casino = 7,
        RT_DowsingRod = 8,
        RT_CraftItem = 9,
		RT_Bomb = 10,
		RT_Morningstar = 11,
        RT_MorningstarUpgrade=12,
        RT_ShieldGamePiece2=13,
        RT_ShieldGamePiece3=14,
        RT_ShieldGamePiece4=15,
        RT_Live=16,
        RT_RoyalCommendation=17,
    };

    public enum AudioClips
    {
        rewarding_chime_2,
        slow_machine_slot_stop,
        slow_machine_coin_drop,
        slot_machine_level_pull
    }

    public void LoadMapData() {
    }

    public enum ItemType
    {
        /// <summary>
        /// Members after None are numbered by declaration order, starting at 0. Inserting or
        /// reordering members changes their numbers and can break IsItemInstaCharger's range check.
        /// </summary>
        None = -1,

        //Currency
        PhoenixFeather,
		TradeTicket,
		SlotToken,
		gold_treasure_chest_key,
		silver_treasure_chest_key,
		treasure_map,

        //Rare
        gold_nugget,
		diamond,
		silver_ore,
		rune_dust,
		mystic_crystal,
        obsidian_shard,
		arcane_cinders,

        //Artifacts
        HouseWinderfall,
        HouseEstergate,
        HouseBrandywood,
        HouseStormwake,
        FirebrandsAmulet,
        RuneOfAriel,
        RuneOfPersephone,
        RuneOfTheSunnyDale,
        RuneOfDHoffryn,
        RuneOfKobol,
        RuneOfRagnar,
        RuneOfEvangelion,
        RuneOfAnatoray,
        RuneOfDisith,
        RuneOfArcadia,

        //pickups
		Insta_bomb,
		Insta_jump,
		Insta_lightning,
		Insta_tornado,
		Insta_morningstar,
		Insta_fire,

        //Outback - time out of chests
        OB_battleshield,
		OB_grapplinghook,
		OB_woodplanks,
		OB_pickaxe,
        OB_lantern,
		OB_paintbrush,
		OB_cogs,
		OB_magicwand,
		OB_machete,
		OB_pipewrench,
		OB_mirror,
		OB_doorkey,
		OB_crowbar,
		OB_file,

        //gems
		triangle_gem,
		diamond_gem,
		circle_gem,
		oval_gem
}

    public static ItemType GetInventoryItemFromString(string itemName)
    {
        // Linear scan over every enum member, compared case-insensitively. For example,
        // "INSTA_BOMB" returns Insta_bomb and an unmatched name returns None. A null name throws,
        // because ToLower is called on it.
        var items = Enum.GetValues(typeof(ItemType)).Cast<ItemType>();
        foreach (var _i in items)
        {
            if (_i.ToString().ToLower()==itemName.ToLower())
                return _i;
        }
        return ItemType.None;
    }

    public static string GetStringFromInventoryItem(ItemType item)
    {
        return item.ToString();
    }

    public static bool IsItemInstaCharger(ItemType itemId)
    {
        // Relies on the six Insta_ members being declared next to each other, from Insta_bomb
        // through Insta_fire.
        return itemId >= ItemType.Insta_bomb && itemId <= ItemType.Insta_fire;
    }

	public enum ShopItemType
	{
		None = -1,

        //rares
		BagOfGold,
		SatchelOfGold,
		BoxOfGold,
		CrateOfGold,
		ChestOfGold,
		StorehouseOfGold,

        //secret tab
		PhoenixFeather,
		PhoenixFeathers3,
		PhoenixFeathers5,
		PhoenixFeathers9,
		GoldChestKey,
		SlotToken,
		SlotTokens3,
		SlotTokens10,
		TradeTicket,
		TradeTickets3,
		TradeTickets10
	}



    private void LoadShopItemsData() {
        XMLshopItemsData = new Dictionary<ShopItemType, ShopItemData>();
        TextAsset dataAsset = Resources.Load( "Data/Shop/shopitemsdata" , typeof(TextAsset)) as TextAsset;
        var document = new XmlDocument();
        document.LoadXml( dataAsset.text );
        XmlNodeList itemNodes = document.GetElementsByTagName("item");
        foreach ( XmlNode itemNode in itemNodes ) {
            ShopItemType shopItemKey = (ShopItemType)Enum.Parse( typeof(ShopItemType), itemNode.Attributes["id"].Value);

            // The three trade-ticket ids are parsed but left out of the dictionary, so lookups for
            // them find nothing.
            if(
                shopItemKey==ShopItemType.TradeTicket ||
                shopItemKey==ShopItemType.TradeTickets3 ||
                shopItemKey==ShopItemType.TradeTickets10) {
                continue;
            }

            ShopItemData item = new ShopItemData();
            item.Id = shopItemKey;
            // All of these attributes are required except bestdeal, and a missing one throws.
            // The cost is parsed with the invariant culture, so a decimal cost such as "0.99"
            // does not depend on the device locale.
            item.Amount = int.Parse(itemNode.Attributes["amount"].Value);
            item.Tab = int.Parse(itemNode.Attributes["tab"].Value);
            item.CostType = itemNode.Attributes["costtype"].Value;
            item.Cost = float.Parse(itemNode.Attributes["cost"].Value, CultureInfo.InvariantCulture);
            // Only the presence of bestdeal counts; its value is ignored.
            item.BestDeal = (itemNode.Attributes["bestdeal"]!=null);
            item.Stone = int.Parse(itemNode.Attributes["stone"].Value);
            item.Wood = int.Parse(itemNode.Attributes["wood"].Value);
            // A repeated id overwrites the earlier entry.
            XMLshopItemsData[shopItemKey] = item;
        }
    }

	private void LoadDialogsData()
	{
		XMLdialogsData = new Dictionary<string, DialogsData>();

        TextAsset dataAsset = Resources.Load("Data/Dialogs/dialogsdata", typeof(TextAsset)) as TextAsset;
		var document = new XmlDocument();
		document.LoadXml(dataAsset.text);
		XmlNodeList speechNodes = document.GetElementsByTagName("speeches");
		foreach (XmlNode node in speechNodes)
		{
			string name = node.Attributes["name"].Value;

			DialogsData data = new DialogsData();
			data.Name = name;
			// Defaults: backid 0, and skipping allowed when canskip is absent. A present canskip
			// counts as true only if it is exactly "true".
			data.BackId = (node.Attributes["backid"] != null ? int.Parse(node.Attributes["backid"].Value) : 0);
			data.CanSkip = (node.Attributes["canskip"] != null ? (node.Attributes["canskip"].Value == "true") : true);

			// Every child node becomes a speech in document order. Absent attributes default to a
			// "big" bubble, place 0, and null for the others.
			foreach (XmlNode speechNode in node.ChildNodes)
			{
				Speech speech = new Speech();
				speech.text = (speechNode.Attributes["text"] != null ? speechNode.Attributes["text"].Value : null);
				speech.bubbleSize = (speechNode.Attributes["bubblesize"] != null ? speechNode.Attributes["bubblesize"].Value : "big");
				speech.place = (speechNode.Attributes["place"] != null ? int.Parse(speechNode.Attributes["place"].Value) : 0);
				speech.side = (speechNode.Attributes["side"] != null ? speechNode.Attributes["side"].Value : null);
				speech.speaker = (speechNode.Attributes["speaker"] != null ? speechNode.Attributes["speaker"].Value : null);
				speech.add = (speechNode.Attributes["add"] != null ? speechNode.Attributes["add"].Value : null);
				speech.portrait = (speechNode.Attributes["portrait"] != null ? speechNode.Attributes["portrait"].Value : null);

				data.Speeches.Add(speech);
			}

			// Dialogs are keyed by name, and a later dialog with the same name replaces the
			// earlier one.
			XMLdialogsData[name] = data;
		}
	}

    private void LoadIntroOutroData() {
        XMLIntroOutroData = new Dictionary<string, List<float>>();
        TextAsset dataAsset = Resources.Load( "Data/Dialogs/introoutrodata" , typeof(TextAsset)) as TextAsset;
        var document = new XmlDocument();
        document.LoadXml( dataAsset.text );
        XmlNodeList speechNodes = document.GetElementsByTagName("subtitles");
        foreach ( XmlNode node in speechNodes ) {
            string name = node.Attributes["name"].Value;
            // Several subtitles elements with the same name are merged, with their delays appended
            // to one list in document order.
            if(!XMLIntroOutroData.ContainsKey(name)) {
                XMLIntroOutroData.Add(name, new List<float>());
            }
            foreach ( XmlNode speechNode in node.ChildNodes ) {
                if(speechNode.Attributes["delay"] != null) {
                    XMLIntroOutroData[name].Add(float.Parse(speechNode.Attributes["delay"].Value, CultureInfo.InvariantCulture));
                } else {
                    // A child without a delay gets the default value 2.
                    XMLIntroOutroData[name].Add(2);
                }
            }
        }
    }

    private void LoadTutorialsData() {
        XMLtutorialsData = new Dictionary<string, TutorialData>();
        TextAsset dataAsset = Resources.Load( "Data/Tutorials/tutorialsdata" , typeof(TextAsset)) as TextAsset;
        var document = new XmlDocument();
        document.LoadXml( dataAsset.text );
        XmlNodeList itemNodes = document.GetElementsByTagName("item");
        foreach ( XmlNode itemNode in itemNodes ) {
            TutorialData item = new TutorialData();
            item.Id = itemNode.Attributes["id"].Value;
            item.Type = itemNode.Attributes["type"].Value;
            // Every attribute is required and a missing one throws. Coordinates are parsed with
            // the invariant culture, and isarrow must be exactly lowercase "true" to be set.
            item.X = float.Parse(itemNode.Attributes["x"].Value, CultureInfo.InvariantCulture);
            item.Y = float.Parse(itemNode.Attributes["y"].Value, CultureInfo.InvariantCulture);
            item.IsArrow = itemNode.Attributes["isarrow"].Value=="true";
            item.Align = itemNode.Attributes["align"].Value;
            XMLtutorialsData[item.Id] = item;
        }
    }

    private void LoadFakePointsData() {
        XMLfakePointsData = new List<FakePointsData>();
        TextAsset dataAsset = Resources.Load( "Data/Map/fakepointsdata" , typeof(TextAsset)) as TextAsset;
        var document = new XmlDocument();
        document.LoadXml( dataAsset.text );
        // Each i element anywhere in the document becomes one entry. Its children's perc values
        // are collected in order and must parse as floats.
        XmlNodeList itemNodes = document.GetElementsByTagName("i");
        foreach ( XmlNode itemNode in itemNodes ) {
            FakePointsData item = new FakePointsData();
            item.Percentages = new List<float>();
            foreach ( XmlNode innerNode in itemNode.ChildNodes ) {
                item.Percentages.Add(float.Parse(innerNode.Attributes["perc"].Value, CultureInfo.InvariantCulture));
            }
            XMLfakePointsData.Add(item);
        }
    }

    private void LoadTrophiesData() {
        XMLtrophiesData = new Dictionary<ETrophyType, TrophyData>();
        TextAsset dataAsset = Resources.Load( "Data/TrophiesData" , typeof(TextAsset)) as TextAsset;
        var document = new XmlDocument();
        document.LoadXml( dataAsset.text );
        XmlNodeList itemNodes = document.GetElementsByTagName("trophy");


        foreach ( XmlNode itemNode in itemNodes ) {
            string id = itemNode.Attributes["id"].Value;
            // Enum.Parse throws on an id that is not an ETrophyType member.
            ETrophyType parseId = (ETrophyType)System.Enum.Parse(typeof(ETrophyType) , id);;
            TrophyData item = new TrophyData();
            item.Reward = int.Parse(itemNode.Attributes["reward"].Value);
            item.Param = int.Parse(itemNode.Attributes["param"].Value);
            // bool.Parse accepts "true" or "false" in any letter case and throws on anything else.
            item.IsSingle = bool.Parse(itemNode.Attributes["issingle"].Value);

            // Dictionary.Add throws on a repeated id, unlike the indexer writes in the other
            // loaders.
            XMLtrophiesData.Add(parseId, item);
        }
    }

    private void LoadCharactersNames() {
        CharactersNames = new List<string>();
        CharactersNames.Add("KILLIAN");
        CharactersNames.Add("OGDEN");
        CharactersNames.Add("COLETTE");
        CharactersNames.Add("TRISTIE");
        CharactersNames.Add("CABOT");
        CharactersNames.Add("STACIA");
        CharactersNames.Add("VAUGHN");
        CharactersNames.Add("FINNERICK");
        CharactersNames.Add("AMADEUS");
        CharactersNames.Add("DERMOT");
        CharactersNames.Add("LULU");
    }

    private void LoadHelpPagesData() {
        XMLhelpPagesData = new List<string>();
        // Fixed strings, each holding two numbers separated by a space, kept in list order.
        XMLhelpPagesData.Add("1 2");
        XMLhelpPagesData.Add("3 4");
        XMLhelpPagesData.Add("5 6");
        XMLhelpPagesData.Add("7 8");
        
        XMLhelpPagesData.Add("48 49");
        XMLhelpPagesData.Add("43 40");
        XMLhelpPagesData.Add("45 13");
        XMLhelpPagesData.Add("14 27");
        XMLhelpPagesData.Add("12 10");
        XMLhelpPagesData.Add("38 52");
        XMLhelpPagesData.Add("26 18");
        XMLhelpPagesData.Add("29 53");
    }

    public void LoadMoreGamesData() {
        XmlDocument xmlDoc = new XmlDocument();
        // Unlike the other loaders, this one reads a file path under StreamingAssets instead of a
        // Resources asset.
        string filepath = Application.streamingAssetsPath +  "/more_games.xml";
        xmlDoc.Load(filepath);
        XmlNodeList showValues = xmlDoc.GetElementsByTagName("show");
        // With several show elements the last one wins. With none, ShowMoreGames keeps its current
        // value. The same holds for showlogo below.
        foreach (XmlNode node in showValues) {
            ShowMoreGames = node.InnerText == "true";
        }
 	    XmlNodeList showLogoValues = xmlDoc.GetElementsByTagName("showlogo");
        foreach (XmlNode node in showLogoValues) {
            ShowLogo = node.InnerText == "true";
        }

        MoreGamesLinks = new List<string>();
        XmlNodeList itemNodes = xmlDoc.GetElementsByTagName("link");
        foreach (XmlNode itemNode in itemNodes) {            
            // Each link element must have a path attribute; links keep document order.
            MoreGamesLinks.Add(itemNode.Attributes["path"].Value);
        }
    }

    public void LoadUpgradesList() {
        UpgradesList = new List<string>();
        UpgradesPrices = new Dictionary<string, int>();
        TextAsset dataAsset = Resources.Load("Data/upgradesdata", typeof(TextAsset)) as TextAsset;
        var document = new XmlDocument();
        document.LoadXml(dataAsset.text);
        XmlNodeList itemNodes = document.GetElementsByTagName("i");
        foreach (XmlNode itemNode in itemNodes) {
            string upgradeKey = itemNode.Attributes["name"].Value;
            UpgradesList.Add(upgradeKey);
            // The name is added to the ordered list before the price map, so a repeated name
            // throws here after it has already been added to the list.
            UpgradesPrices.Add(upgradeKey, int.Parse(itemNode.Attributes["price"].Value));            
        }
    }

    public void LoadScoresAndMoves() {
        Scores = new List<int>();
        Moves = new List<int>();
        TextAsset dataAsset = Resources.Load("Data/scores_and_moves", typeof(TextAsset)) as TextAsset;
        var document = new XmlDocument();
        document.LoadXml(dataAsset.text);
        XmlNodeList itemNodes = document.GetElementsByTagName("i");
        // Scores and Moves are filled in step, one entry each per i element, so the same index in
        // both lists refers to the same element.
        foreach (XmlNode itemNode in itemNodes) {            
            Scores.Add(int.Parse(itemNode.Attributes["score"].Value));
            Moves.Add(int.Parse(itemNode.Attributes["moves"].Value));
        }
    }

    public void LoadEnemiesAiLevels() {
        EnemiesAiLevels = new List<BattleEnemyLogicDifficult>();
        // Sixty entries in fixed order, indexed from 0. For example, index 6 is Easy and indices
        // 50 through 59 are all Hardest.
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Stupid);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Stupid);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Stupid);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Stupid);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Stupid);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Stupid);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Easy);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Stupid);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Easy);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Stupid);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Easy);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Easy);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Easy);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Easy);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Easy);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Strong);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Strong);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Strong);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Strong);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Strong);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Strong);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Normal);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Strong);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Medium);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
        EnemiesAiLevels.Add(BattleEnemyLogicDifficult.Hardest);
}
}
