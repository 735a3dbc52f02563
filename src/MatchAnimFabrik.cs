using System.Text;
using UnityEngine;

/// <summary>
/// Various game prefebs instantiators.
/// </summary>
public class MatchAnimFabrik
{
    /// <summary>
    /// Common instantiator that creates object from resourses by it's name and transform it
    /// </summary>
    /// <returns>The object with name.</returns>
    /// <param name="name">Name.</param>
    /// <param name="parent">Parent.</param>
    /// <param name="transformParent">Transform the parent.</param>
    /// <param name="keepPrefabPosition">Keep prefab position.</param>
    public static GameObject InstantiateObjectWithName(string name, GameObject parent, bool transformParent = true, bool keepPrefabPosition = false)
    {
        var parentPos = Vector3.zero;
        
        if (parent != null)
        {
            parentPos = parent.transform.position;
        }

        var prefab = Resources.Load<GameObject>(name);
        if (prefab == null)
        {
            Debug.LogError("InstantiateObjectWithName: can't find resourse with name " + name);
        }
        
        // Instantiate is called even when the prefab was not found, so a wrong resource path logs
        // the error above and then throws on prefab.transform.
        var obj = UnityEngine.Object.Instantiate(prefab,
            keepPrefabPosition ? prefab.transform.position : parentPos,
                                  prefab.transform.rotation);

        if (parent != null) 
        {
            obj.transform.SetParent(parent.transform, transformParent);
        }

        return obj;
    }

    /// <summary>
    /// Instantiate chip object by it's type and sets parent
    /// </summary>
    /// <returns>The chip object.</returns>
    /// <param name="chipType">Chip type.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateChipObject(ChipType chipType, GameObject parent)
    {
        string name = string.Empty;

        // Chip types up to MaxChipsCount are upgradeable and get a numbered variant suffix; higher
        // types use the enum member name in the path, e.g. "Chip_" plus the name as ToString gives
        // it.
        if ((int)chipType <= MatchConsts.MaxChipsCount)
        {
            // Board chips always load the first variant (suffix 1) no matter the player's upgrade
            // level, unlike the UI chips and GetChipSprite.
            int up = 0;
            StringBuilder sb = new StringBuilder("Prefabs/Match3/Board/Chips/Chip_");
            sb.Append((int)chipType);
            sb.Append("_");
            sb.Append(up + 1);
            name = sb.ToString();
        }
        else
        {
            name = string.Format("Prefabs/Match3/Board/Chips/Chip_{0}", chipType);
        }

        var obj = InstantiateObjectWithName(name, parent);

        return obj;
    }

    /// <summary>
    /// Instantiate chip object by it's type and sets parent
    /// </summary>
    /// <returns>The UI chip object.</returns>
    /// <param name="chipType">Chip type.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateChipUIObject(ChipType chipType, GameObject parent = null)
    {
        string name = string.Empty;
        
        if ((int)chipType <= MatchConsts.MaxChipsCount)
        {
            // ChipUpgrades is indexed from zero while chip types start at 1, so type 3 reads
            // ChipUpgrades[2]. A stored upgrade of 0 selects the "_1" prefab, e.g. "UIChip_3_1".
            int up = GameManager.Instance.Player.ChipUpgrades[(int)chipType - 1];

            StringBuilder sb = new StringBuilder("Prefabs/Match3/Board/UIChips/UIChip_");
            sb.Append((int)chipType);
            sb.Append("_");
            sb.Append(up + 1);
            name = sb.ToString();
        }
        else
        {
            name = string.Format("Prefabs/Match3/Board/UIChips/UIChip_{0}", chipType);
        }

        var obj = InstantiateObjectWithName(name, parent);

        return obj;
    }

    /// <summary>
    /// Instantiate empty tile.
    /// </summary>
    /// <param name="boardPos">Board position.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateEmptyTileObject(BoardPos boardPos, GameObject parent, int chipsSet)
    {
        // Column CHIPS_TYPES_ON_BOARD of a chips set row holds the tile atlas id; the next column
        // holds how many tile variants exist for that atlas.
        var baseAtlasId = Consts.CHIPS_SETS[chipsSet, Consts.CHIPS_TYPES_ON_BOARD];

        // Random.Range with int arguments excludes the upper bound, so with 4 variants the suffix
        // is 0 to 3. A variant count of 0 makes Range return 0.
        var name = "Prefabs/Match3/Board/Tiles/BaseTileLight_" + baseAtlasId.ToString() + "_" + UnityEngine.Random.Range(0, Consts.CHIPS_SETS[chipsSet, Consts.CHIPS_TYPES_ON_BOARD+1]).ToString();

        var obj = InstantiateObjectWithName(name, parent);
        // Light, dark and seamless tiles are all renamed "BaseTile", so anything finding the tile
        // by name cannot tell the three kinds apart.
        obj.name = "BaseTile"; 
        return obj;
    }

    /// <summary>
    /// Instantiate empty tile dark for obstacles background.
    /// </summary>
    /// <param name="boardPos">Board position.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateEmptyTileObjectDark(BoardPos boardPos, GameObject parent, int chipsSet)
    {
        var baseAtlasId = Consts.CHIPS_SETS[chipsSet, Consts.CHIPS_TYPES_ON_BOARD];

        var name = "Prefabs/Match3/Board/Tiles/BaseTileDark_" + baseAtlasId.ToString() + "_" + UnityEngine.Random.Range(0, Consts.CHIPS_SETS[chipsSet, Consts.CHIPS_TYPES_ON_BOARD + 1]).ToString();

        var obj = InstantiateObjectWithName(name, parent);
        obj.name = "BaseTile";
        return obj;
    }

    /// <summary>
    /// Instantiate seamless empty tile in certain set.
    /// </summary>
    /// <param name="boardPos">Board position.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateEmptySeamlessTileObject(BoardPos boardPos, GameObject parent,
                                                         int chipsSet, int tileIdX, int tileIdY)
    {
        var baseAtlasId = Consts.CHIPS_SETS[chipsSet, Consts.CHIPS_TYPES_ON_BOARD];

        // The two ids are joined with no separator, e.g. x=1, y=2 gives "..._12"; ids of 10 or
        // more would make names that can clash, such as (1,12) and (11,2).
        var name = "Prefabs/Match3/Board/Tiles/BaseTileSeamless_" + baseAtlasId.ToString() + "_" + tileIdX.ToString() + tileIdY.ToString();

        var obj = InstantiateObjectWithName(name, parent);
        obj.name = "BaseTile";
        return obj;
    }

    /// <summary>
    /// Instantiate ice object.
    /// </summary>
    /// <returns>The tile object.</returns>
    /// <param name="ice">Ice level.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateIceObject(int ice, GameObject parent)
    {
        // The level goes straight into the prefab name, so each ice level needs its own
        // "IceTile_N" prefab.
        var name = string.Format("Prefabs/Match3/Board/Tiles/IceTile_{0}", ice);
        var obj = InstantiateObjectWithName(name, parent);

        return obj;
    }

    /// <summary>
    /// Instantiate chain object.
    /// </summary>
    /// <returns>The tile object.</returns>
    /// <param name="ice">Chain level.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateChainObject(int ice, GameObject parent)
    {
        // The parameter is named ice but selects the chain prefab level, "ChainTile_N".
        var name = string.Format("Prefabs/Match3/Board/Tiles/ChainTile_{0}", ice);
        var obj = InstantiateObjectWithName(name, parent);

        return obj;
    }


    /// <summary>
    /// Instantiate background.
    /// </summary>
    /// <returns>The tile object.</returns>
    /// <param name="backname">Backname type.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateBackground(string backname, GameObject parent)
    {
        var name = string.Format("Prefabs/Match3/Board/Backgrounds/{0}", backname);
        var obj = InstantiateObjectWithName(name, parent);

        return obj;
    }

    /// <summary>
    /// Instantiate tile animation.
    /// </summary>
    /// <returns>The tile object.</returns>
    /// <param name="name">Name.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateTileAnimation(string name, GameObject parent)
    {
        name = string.Format("Prefabs/Effects/{0}", name);
        // Effects keep the position stored in the prefab and keep their local transform when
        // parented (worldPositionStays false), so the prefab offset becomes relative to the
        // parent.
        var obj = InstantiateObjectWithName(name, parent, false, true);

        return obj;
    }

    /// <summary>
    /// Instantiate board animation.
    /// </summary>
    /// <returns>The tile object.</returns>
    /// <param name="name">Name.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject InstantiateBoardEffect(string name, GameObject parent)
    {
        name = string.Format("Prefabs/Match3/Board/Effects/{0}", name);
        var obj = InstantiateObjectWithName(name, parent);

        return obj;
    }

    /// <summary>
    /// Instantiate object for ingame item.
    /// </summary>
    /// <returns>The inventory item.</returns>
    /// <param name="item">Item.</param>
    public static GameObject InstantiateInventoryItem(GameData.ItemType item, GameObject parent)
    {
        var itemName = GameData.GetStringFromInventoryItem(item);

        // Items are built in code rather than loaded from a prefab; parent must not be null here,
        // because its transform is read directly.
        GameObject go = new GameObject();
        go.name = "Item:" + itemName;
        go.transform.position = parent.transform.position;
        // Setting the position before parenting places the item at the parent's origin in world
        // space.
        go.transform.parent = parent.transform;
        var spriteRender = go.AddComponent<SpriteRenderer>();

        // The dictionary indexer throws if no sprite has been registered for this item type.
        Sprite sprite = GameManager.Instance.ItemSprites[item];
        spriteRender.sprite = sprite;

        return go;
    }

    /// <summary>
    /// Instantiate object for ingame rock item.
    /// </summary>
    /// <returns>The rock item.</returns>
    /// <param name="itemName">Item name.</param>
    public static GameObject InstantiateRockItem(string itemName, GameObject parent)
    {
        // Like inventory items, parent is dereferenced directly and must not be null.
        GameObject go = new GameObject();
        go.name = "Rock: " + itemName;
        go.transform.position = parent.transform.position;
        go.transform.parent = parent.transform;
        var spriteRender = go.AddComponent<SpriteRenderer>();

        Sprite sprite = GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.CELLS_ATLAS,
                                                                                    itemName);

        spriteRender.sprite = sprite;

        return go;
    }

    /// <summary>
    /// Instantiate unlocking animations for obstacles.
    /// </summary>
    /// <param name="obName">Obstacle animation name.</param>
    public static GameObject InstantiateObstacleUnlockAnim(string obName, GameObject parent)
    {
        var name = string.Format("Prefabs/Match3/ObstaclesAnims/{0}", obName);
        var obj = InstantiateObjectWithName(name, parent);

        return obj;
    }

    /// <summary>
    /// Instantiate lantern fader for the board
    /// </summary>
    public static GameObject InstantiateLanternFader(int lanternUpgrade, GameObject parent)
    {
        
        var name = string.Format("Prefabs/Match3/Board/lanterns/lantern_{0}_board", lanternUpgrade);
        // The lantern keeps its prefab position and, since worldPositionStays is true, that
        // position stays in world space after it is attached to the parent.
        var obj = InstantiateObjectWithName(name, parent, true, true);

        return obj;
    }

    /// <summary>
    /// Gets the sprite of chip by it's type and upgrade.
    /// </summary>
    /// <returns>The chip sprite.</returns>
    /// <param name="chipType">Chip type.</param>
	public static Sprite GetChipSprite(int chipType)
    {
        string name = string.Empty;

        // Atlas frames follow the same scheme as the UI chip prefabs: "chip_<type>_<upgrade+1>"
        // for upgradeable types, and "chip_<type>" as a plain number for the rest.
        if (chipType <= MatchConsts.MaxChipsCount)
        {
            // A chip type of 0 or less passes the check above and makes this index negative, which
            // throws.
            int up = GameManager.Instance.Player.ChipUpgrades[chipType - 1];

            name = string.Format("chip_{0}_{1}", chipType, up + 1);
        }
        else
        {
            name = string.Format("chip_{0}", chipType);
        }

        return GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.CHIPS_ATLAS, name);
    }
}
