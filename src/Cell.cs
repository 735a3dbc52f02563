/*
 * Holds the state and the display objects of one square of a match board. Initialize resets it to
 * an empty, disabled cell. OnAddTileToCell is then called once for each tile a tiled map places on
 * the square; each layer name sets types, area, obstacle and blocker data, and takes over or
 * replaces the map's tile object. After gameplay changes the type fields, the Update methods
 * rebuild or remove the matching chip, tile, ice, chain and item objects, and UpdateVisible
 * switches them on or off from Visible. Save copies the gameplay fields into a CellSaveData, and
 * Load writes them back and tidies leftover objects by comparing the old state with the new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes a click in the Unity scene view on any child sprite select this cell's object instead.
/// </summary>
[SelectionBase]
public class Cell : MonoBehaviour
{
    /// <summary>
    /// Drives the active state of every display object through UpdateVisibleGameObject; tiles on an
    /// area above 0 start false.
    /// </summary>
    public bool                 Visible;
    public bool                 VisibleOnMiniMap;

    public CellType             CellType;
    /// <summary>
    /// Taken from the layer index for obstacles, or set to the gems area index plus 1000 for
    /// portals; -1 means none.
    /// </summary>
    public int                  Obstacleid;
    /// <summary>
    /// Area the cell belongs to: -1 after Initialize, 0 for the main area, and values above 0 for
    /// areas whose objects start hidden.
    /// </summary>
    public int                  AreaIndex;
    /// <summary>
    /// Row of Consts.CHIPS_SETS that picks the art set used by CreateBasetileObject.
    /// </summary>
    public int                  ChipsSet;
    
    public ChipType             ChipType;
    /// <summary>
    /// Chain count: 0 for none, 1 for single, 2 for double, read from the chain tile's "type"
    /// property.
    /// </summary>
    public int                  Chain;
    public int                  GemBlockerType;
    /// <summary>
    /// Ice strength read from the tile's "broken" property; IsIce is true while it is above zero.
    /// </summary>
    public int                  Ice;
    public bool                 RemoveIceWithBomb;
    
    public TileType             TileType;
    public GameData.ItemType    HiddenItem;

    public bool                 ContainsUnderBlockerTile;

    /// <summary>
    /// Tile type that lay under a blocker when the blocker was placed; only meaningful while
    /// ContainsUnderBlockerTile is true.
    /// </summary>
    public TileType             UnderBlockerTileType;

    /// <summary>
    /// Locked is set for cells on areas above 0, and locked cells fail WillHaveChip.
    /// </summary>
    public bool                 Locked;
    public bool                 Enabled;
    public bool                 DisabledByObstacle;

    public bool                 Highlighted;

    public bool                 FallingIntoThisCell;

    public ZAction              MouseOverAction;
    public ZAction              FallingAction;
    
    private int                 _uniqueID = 0;

    /// <summary>
    /// Created only for "leveltile" cells; Shine and InitShineDelay do nothing while it is null.
    /// </summary>
    private MatchBoardTilesShining _shine;
    
    private BoardPos            _boardPos;

    /// <summary>
    /// True once an Obstacle or Portal tile was added; UpdateVisible then never fades
    /// CellGameObject.
    /// </summary>
    public bool ContainsObstacleArt = false;

    public CellAttributes        ChipAttributes;
    public CellAttributes        TileAttributes;

    public GameObject          ChipGameObject;
    /// <summary>
    /// Map tile drawn above the base tile; UpdateTileObject fades it out once the tile type returns
    /// to TT_None or TT_Normal_2.
    /// </summary>
    public GameObject          TileGameObject;
    /// <summary>
    /// Floor under the cell: either the map's own tile or one built by CreateBasetileObject.
    /// </summary>
    public GameObject          BaseTileObject;
    public GameObject          CellGameObject;
    public GameObject          ChestGameObject;
    public GameObject          FixedCellGameObject;
    public GameObject          BlockerGameObject;
    public GameObject          ItemInRockGameObject;
    
    /// <summary>
    /// Initialize leaves this null, unlike the two border lists, so every use checks it first.
    /// </summary>
    public List<GameObject>     RuneBordersObjects;
    /// <summary>
    /// Filled only from the "Edges" layer; IsBorder and IsEdge both test whether it is non-empty.
    /// </summary>
    public List<GameObject>     BorderGameObjects;
    public List<GameObject>     BorderEmbelishmentGameObjects;

    /// <summary>
    /// UpdateAnimations applies its offset to the chip until it reports done, then clears it.
    /// </summary>
    public CellTremble           ChipTremble;

    public bool                 DestroyedWithBombOrPowerup;

    /// <summary>
    /// Set when a chip object is made or a blocker or crate is placed here; Initialize is the only
    /// place that clears it.
    /// </summary>
    public bool ContainedChip = false;

      /// <summary>
      /// Palette of four colors filled in Awake, which SetRendererColor indexes through Oscillate.
      /// </summary>
      private List<Color> _baseTileColors;
    //- LifeTime ------------------------------------------------

    void Awake()
    {
        _baseTileColors = new List<Color>();

        // Each entry falls back to white if hexToColor cannot parse it.
        _baseTileColors.Add(hexToColor("#FFFFFF"));
        _baseTileColors.Add(hexToColor("#F1FFDF"));
        _baseTileColors.Add(hexToColor("#DFFFFD"));
        _baseTileColors.Add(hexToColor("#E1DFFF"));
    }

    /// <summary>
    /// Resets every field to an empty, disabled, invisible cell and creates the attribute objects
    /// and border lists that OnAddTileToCell adds to. It must therefore run before any tile is
    /// added. The unique id packs the position: (3, 7) gives 3 * 10000 + 7 = 30007, so ids stay
    /// distinct while y is below 10000.
    /// </summary>
    public void Initialize(BoardPos boardPos)
    {
        ChipsSet = 0;
        ContainedChip = false;

        ContainsObstacleArt = false;
        UnderBlockerTileType = TileType.TT_None;

        _boardPos = boardPos;

        Visible     = false;
        VisibleOnMiniMap  = false;

        CellType    = CellType.CT_Empty;
        Obstacleid  = -1;
        AreaIndex   = -1;

        ChipType    = ChipType.None;
        Chain       = 0;
        Ice         = 0;
        _uniqueID = boardPos.x * 10000 + boardPos.y;
        RemoveIceWithBomb = false;
        TileType    = TileType.TT_None;
        HiddenItem   = GameData.ItemType.None;

        ContainsUnderBlockerTile = false;

        Locked      = false;
        Enabled     = false;
        Highlighted = false;

        DestroyedWithBombOrPowerup = false;

        MouseOverAction = null;
        FallingAction = null;
        FallingIntoThisCell = false;

        TileAttributes   = new CellAttributes();
        ChipAttributes   = new CellAttributes();

        ChipGameObject   = null;
        BaseTileObject   = null;
        TileGameObject   = null;
        CellGameObject   = null;
        ChestGameObject  = null;
        FixedCellGameObject = null;
        BlockerGameObject = null;
        ItemInRockGameObject = null;
        BorderGameObjects = new List<GameObject>();
        BorderEmbelishmentGameObjects = new List<GameObject>();
        RuneBordersObjects   = null;
        ChipTremble      = null;
        _shine = null;
    }

    public int GetUniqueId()
    {
        return _uniqueID;
    }

    /// <summary>
    /// Takes the cell out of chip play when the map tile lacks the lowercase "accessible" property
    /// or has "obstacletype". Otherwise ChipType and Enabled are left as they are.
    /// </summary>
    private void CheckCellAccessible(X_UniTMX.Tile tile)
    {
        if (!tile.HasProperty("accessible") || tile.HasProperty("obstacletype"))
        {
            ChipType = ChipType.None;
            Enabled = false;
        }
    }

    public BoardPos BoardPos
    {
        get { return _boardPos; }
    }

    /// <summary>
    /// Acts only on a disabled cell whose tile type is a crate, dirt or top dirt blocker. If the
    /// tile added now is accessible and not an obstacle, the square becomes a crate cell holding a
    /// reserved chip. Otherwise the blocker tile type is replaced by TT_Normal_2.
    /// </summary>
    private void CheckForCrate(X_UniTMX.Tile tile)
    {
        if (!Enabled)
        {
            // it can be crate
            if ((TileType == TileType.TT_Crate) || (TileType == TileType.TT_Dirt) || (TileType == TileType.TT_TopDirt))
            {
                if (tile.HasProperty("accessible") && !tile.HasProperty("obstacletype"))
                {
                    CellType = CellType.CT_Crate;
                    Enabled = false;
                    ChipType = ChipType.Reserved;
                    ContainedChip = true;
                }
                else
                {
                    TileType = TileType.TT_Normal_2;
                }
            }
        }
    }

    // animated shining
    public void Shine()
    {
        if (_shine != null)
        {
            _shine.Shine();
        }
    }

    /// <summary>
    /// The delay grows with the distance from the area's top left corner, so tiles shine in a
    /// diagonal sweep. Example: a cell 6 columns right of and 9 rows below the corner gets (6 + 9)
    /// / 15 = 1.
    /// </summary>
    public void InitShineDelay(FieldAreaData area)
    {
        if (_shine != null)
        {
            int x = BoardPos.x - area.BoundRectTL.x;
            int y = BoardPos.y - area.BoundRectTL.y;
            _shine.Delay = (x + y) / 15f;
        }
    }

    /// <summary>
    /// Branches on the layer name with its index suffix removed. Results depend on call order,
    /// because later layers read the TileType, CellType, Enabled and AreaIndex set by earlier ones.
    /// A layer name not listed here changes nothing.
    /// </summary>
    public void OnAddTileToCell(X_UniTMX.Tile tile, X_UniTMX.TileLayer layer, int levelNumber)
    {
        string layerName = layer.NameWithoutIndex;
        int layerIndex = layer.Index;

        if (layerName == "Blockers")
        {
            ContainedChip = true;

            // Captured before the blocker overwrites TileType, so the floor under it can be
            // recorded. It is only found if a Main, New or HiddenArea tile was added first;
            // otherwise TileType is still TT_None.
            bool containsUnderBlockerTile = TileType >= TileType.TT_Normal_0 && TileType <= TileType.TT_Normal_2 || TileType == TileType.TT_LevelTile;
            TileType underBlockerTileType = TileType;

            // The checks below are separate ifs, but each compares the same single string, so at
            // most one blocker branch applies.
            string blockerType = tile.GetPropertyAsString("cell_type");
            bool setBlockerTile = false;

            if (blockerType == "grid")
            {
                CellType = CellType.CT_IronBars;
                TileType = TileType.TT_IronBars;
                setBlockerTile = true;
            }
            if (blockerType == "crate")
            {
                TileType = TileType.TT_Crate;
                setBlockerTile = true;
            }
            if (blockerType == "ground")
            {
                TileType = TileType.TT_Dirt;
                setBlockerTile = true;
            }
            if (blockerType == "topground")
            {
                TileType = TileType.TT_TopDirt;
                setBlockerTile = true;
            }
            if (blockerType == "gemblocker")
            {
                TileType = TileType.TT_GemBlocker;
                setBlockerTile = true;
                CellType = CellType.CT_GemBlocker;
                GemBlockerType = tile.GetPropertyAsInt("gem");
            }

            // Fog and web do not set setBlockerTile, so they keep their own CellType and reach the
            // sorting layer branch below, as ice and chain do.
            if (blockerType == "fog")
            {
                CellType = CellType.CT_Fog;
                ChipType = ChipType.AvailableForPlacement;
                Enabled = false;

                MatchAnimFabrik.InstantiateBoardEffect("FogTileEffect", tile.TileGameObject);
            }
            
            if (blockerType == "web")
            {
                CellType = CellType.CT_SpiderWeb;
                ChipType = ChipType.None;
                Enabled = false;
            }

            // Every solid blocker except gem blockers and iron bars is stored as a crate cell; all
            // of them disable the cell and reserve its chip slot.
            if (setBlockerTile)
            {
                if (CellType != CellType.CT_GemBlocker && CellType != CellType.CT_IronBars)
                {
                    CellType = CellType.CT_Crate;
                }
                Enabled = false;
                ChipType = ChipType.Reserved;

                if (containsUnderBlockerTile)
                {
                    ContainsUnderBlockerTile = containsUnderBlockerTile;
                    UnderBlockerTileType = underBlockerTileType;
                }
            }
            else
            {
                // Overlays that are not solid blockers are drawn on the "IceChain" sorting layer.
                var tileSpriteRenderer = tile.TileGameObject.GetComponent<SpriteRenderer>();
                tileSpriteRenderer.sortingLayerName = "IceChain";
            }


            // ice
            if (blockerType == "ice")
            {
                ChipType = ChipType.None;
                Ice = tile.GetPropertyAsInt("broken");
                Enabled = false;
            }
            // chain
            if (blockerType == "chain")
            {
                // A "type" other than "single" or "double" leaves Chain unchanged.
                var chainType = tile.GetPropertyAsString("type");
                if (chainType == "single")
                {
                    Chain = 1;
                }
                if (chainType == "double")
                {
                    Chain = 2;
                }
            }

            BlockerGameObject = tile.TileGameObject;

            Blocker blocker = BlockerGameObject.AddComponent<Blocker>();
            // For fog, web, ice and chain the Blocker component gets the floor tile type here,
            // since those branches do not change TileType.
            blocker.BlockerType = TileType;

            // Blockers show only while AreaIndex is 0 or -1, so tiles on areas above 0 start
            // hidden.
            BlockerGameObject.SetActive(AreaIndex <= 0);
            BlockerGameObject.layer = Consts.SUPER_MAP_LAYER;
        }

        else if ((layerName == "SecretCaveEntry"))
        {
            CellType = CellType.CT_SecretCaveEntrance;
            // Stores the layer index as the area; UpdateVisible never touches CellGameObject for
            // this cell type.
            AreaIndex = layer.Index;
            
            CellGameObject = tile.TileGameObject;
            CellGameObject.layer = Consts.SUPER_MAP_LAYER;
        }
        // tiles
        else if ((layerName == "Main") || (layerName == "New") || (layerName == "HiddenArea"))
        {
            // check area
            int areaIndex = 0;

            // Only the "New" layer gives an area above 0; Main and HiddenArea tiles count as area
            // 0 and start visible.
            if (layerName == "New")
            {
                areaIndex = layerIndex;
            }

            if (tile.HasProperty("cell_type"))
            {
                Enabled = true;

                AreaIndex = areaIndex;

                string cellType = tile.GetPropertyAsString("cell_type");

                // A layer can fix the chip set; otherwise the set is derived from the level and
                // area. Example: with 4 groups of 3 sets, level 7 and area 5 give group 7 % 4 = 3
                // and set 3 * 3 + 5 % 3 = 11.
                if (layer.HasProperty("ChipsSet"))
                {
                    ChipsSet = layer.GetPropertyAsInt("ChipsSet");
                }
                else
                {
                    int group = levelNumber % Consts.SETS_GROUPS_AMOUNT;
                    ChipsSet = group * Consts.SETS_IN_GROUP_AMOUNT + (AreaIndex % Consts.SETS_IN_GROUP_AMOUNT);
                }

                // Enabled was just set true, so this branch depends only on cellType being
                // "empty". The map tile is dropped and a generated base tile takes its place.
                if (cellType == "empty" || !Enabled)
                {
                    TileType = TileType.TT_Normal_2;

                    BaseTileObject = tile.TileGameObject;
                    BaseTileObject.name = "BaseTile";
                    if (BaseTileObject != null)
                        Destroy(BaseTileObject);

                    // Must follow the ChipsSet assignment above, since CreateBasetileObject reads
                    // it.
                    CreateBasetileObject();
                }
                else
                {
                    // The map tile serves as both base and top tile. CreateBasetileObject later
                    // replaces BaseTileObject for dirt, grass, sand and level tiles; any other
                    // cell_type keeps the existing TileType.
                    BaseTileObject = tile.TileGameObject;

                    bool shouldInstantiateBaseTile = false;

                    TileGameObject = tile.TileGameObject;

                    if (cellType == "dirt")
                    {
                        TileType = TileType.TT_Ground;
                        shouldInstantiateBaseTile = true;
                    }
                    else if (cellType == "grass")
                    {
                        TileType = TileType.TT_Grass;
                        shouldInstantiateBaseTile = true;
                    }
                    else if (cellType == "sand")
                    {
                        TileType = TileType.TT_Sand;
                        shouldInstantiateBaseTile = true;
                    }
                    else if (cellType == "leveltile")
                    {
                        TileType = TileType.TT_LevelTile;
                        TileGameObject.layer = Consts.SUPER_MAP_LAYER;
                        SpriteRenderer spriteRenderer = TileGameObject.GetComponent<SpriteRenderer>();
                        // A separate copy of the material for each cell lets every tile's shine
                        // run with its own delay without changing the others.
                        spriteRenderer.material = new Material(layer.BaseMap.ShiningMaterial);
                        _shine = gameObject.AddComponent<MatchBoardTilesShining>();
                        _shine.Material = spriteRenderer.material;

                        shouldInstantiateBaseTile = true;
                    }

                    if (shouldInstantiateBaseTile)
                    {
                        CreateBasetileObject();
                    }
                }

                // Set after the tile branches, so a CellType written by an earlier layer is
                // replaced here.
                CellType = CellType.CT_Normal;

                // A chip set by an earlier tile, such as Reserved from a blocker, is kept; only an
                // empty slot opens for placement.
                if (ChipType == ChipType.None)
                {
                    ChipType = ChipType.AvailableForPlacement;
                }
            }
            else
            {
                Enabled = false;
            }

            // visible
            if (areaIndex > 0)
            {
                Locked = true;
                Visible = false;
            }
            else
            {
                Visible = true;
            }

            if (TileGameObject != null)
            {
                TileGameObject.SetActive(Visible);
            }
            if (BaseTileObject != null)
            {
                BaseTileObject.SetActive(Visible);
            }
        }
        else if ((layerName == "Obstacle") || (layerName == "Portal"))
        {
            // An item-in-rock cell keeps its state when an obstacle tile with the capitalised
            // "Accessible" property lands on it.
            if (tile.HasProperty("Accessible"))
            {
                if (CellType == CellType.CT_ItemInRock)
                    return;
            }

            ContainsObstacleArt = true;

            // obstacle
            CellGameObject = tile.TileGameObject;
            CellGameObject.layer = Consts.SUPER_MAP_LAYER;

            CheckCellAccessible(tile);

            // CheckForCrate at the end can still turn this into a crate cell.
            CellType = CellType.CT_Obstacle;
            int areaIndex = layerIndex;
            if (layerName == "Portal")
            {
                // Portals get the gems area index plus 1000, for example 2 becomes 1002. This
                // separates them from plain obstacle ids while layer indices stay below 1000.
                areaIndex = layer.GetPropertyAsInt("GemsAreaIndex") + 1000;
            }
            else if (!tile.HasProperty("Accessible"))
            {
                DisabledByObstacle = true;
            }

            if (CellGameObject != null)
            {
                // Obstacle art starts inactive whatever its area.
                CellGameObject.SetActive(false);
            }

            Obstacleid = areaIndex;

            if (tile.HasProperty("Unlockable"))
            {
                TileAttributes.AddAttr(CellAttribute.CA_OB_OpenOnRepair);
            }
            if (tile.HasProperty("Accessible"))
            {
                TileAttributes.AddAttr(CellAttribute.CA_OB_Accessible);
            }
            if (tile.HasProperty("NoPopup"))
            {
                TileAttributes.AddAttr(CellAttribute.CA_NoPopup);
            }

            CheckForCrate(tile);
        }
        else if (layerName == "Resource veins")
        {
            // rv
            CellGameObject = tile.TileGameObject;

            CheckCellAccessible(tile);

            // Only an empty cell becomes a vein, so a type set by an earlier layer wins.
            if (CellType == CellType.CT_Empty)
            {
                CellType = CellType.CT_ResourceVein;
            }

            CheckForCrate(tile);

            // Builds a hidden sprite for the depleted vein at the cell's position. localPosition
            // is set while the object has no parent, which is world space, and reparenting keeps
            // that world position.
            FixedCellGameObject = new GameObject("RV-depleted");
            FixedCellGameObject.transform.localPosition = transform.position;
            FixedCellGameObject.transform.parent = transform;

            SpriteRenderer spriteRenderer = FixedCellGameObject.AddComponent<SpriteRenderer>();
            SpriteRenderer vein = CellGameObject.GetComponent<SpriteRenderer>();
            spriteRenderer.sortingLayerName = vein.sortingLayerName;
            spriteRenderer.sortingOrder = vein.sortingOrder;
            // Uses the tileset entry six ids past the vein tile's original id, drawn in the same
            // sorting layer and order as the vein.
            spriteRenderer.sprite = tile.TileSet.Tiles[tile.OriginalID + 6].TileSprite;

            FixedCellGameObject.SetActive(false);

            if (tile.HasProperty("accessible"))
            {
                TileAttributes.AddAttr(CellAttribute.CA_RV_Accessible);
            }
        }
        else if ((layerName == "TreasureChests"))
        {
            // treasure chests
            ChestGameObject = tile.TileGameObject;
            ChestGameObject.layer = Consts.SUPER_MAP_LAYER;

            // Any "ChestType" property, whatever its value, marks the chest with CA_TC_Start.
            if (tile.HasProperty("ChestType"))
            {
                TileAttributes.AddAttr(CellAttribute.CA_TC_Start);
            }
            
            CheckCellAccessible(tile);

            if (CellType == CellType.CT_Empty)
            {
                CellType = CellType.CT_TreasureChest;
            }

            CheckForCrate(tile);
        }
        else if ((layerName == "Grid Embellishments"))
        {
            // Embellishments take the layer index as the area, so only those with a layer index of
            // 0 or less start visible.
            AreaIndex = layerIndex;

            if( tile.HasProperty("LayerSubIndex") )
            {
                AreaIndex = layerIndex;      
            }

            if (tile.HasProperty("Animation"))
            {
                string animationName = tile.GetPropertyAsString("Animation");
                MatchAnimFabrik.InstantiateTileAnimation(animationName, tile.TileGameObject);
            }

            BorderEmbelishmentGameObjects.Add(tile.TileGameObject);

            tile.TileGameObject.SetActive(AreaIndex <= 0);

            CheckCellAccessible(tile);

            if (CellType == CellType.CT_Empty)
            {
                CellType = CellType.CT_Embelishment;
            }

            SpriteRenderer spRenderer = tile.TileGameObject.GetComponent<SpriteRenderer>();
            // A fixed sorting order of 500 draws embellishments over sprites with lower orders in
            // the same sorting layer.
            spRenderer.sortingOrder = 500;
            
            CheckForCrate(tile);
        }
        else
            // border
            if ((layerName == "Edges") || (layerName == "Edges Overlay") || (layerName == "Edges Embelishments"))
            {
                // Edge tiles overwrite AreaIndex with their layer index, so the last edge tile
                // added decides the cell's area.
                AreaIndex = layerIndex;

                tile.TileGameObject.SetActive(AreaIndex <= 0);
                tile.TileGameObject.layer = Consts.SUPER_MAP_LAYER;

                // Plain edges count for IsBorder and IsEdge; overlays and embellishments are only
                // shown and hidden with the cell.
                if (layerName == "Edges")
                {
                    BorderGameObjects.Add(tile.TileGameObject);
                }
                else
                {
                    BorderEmbelishmentGameObjects.Add(tile.TileGameObject);
                }
            }
            else
                if (layerName == "Items")
                {
                    // hidden items
                    if (tile.HasProperty("isRune") )
                    {
                        // A rune item marks the cell as an item in rock with its chip slot
                        // reserved; the map tile is discarded in every case.
                        CellType = CellType.CT_ItemInRock;
                        TileType = TileType.TT_Normal_2;
                        ChipType = ChipType.Reserved;
                    }
                
                    Destroy(tile.TileGameObject);
                }
            else
                    // chips
                    if (layerName == "Game Pieces")
                    {
                        if (tile.HasProperty("chip_type") )
                        {
                            // The property holds the enum's numeric value, and the chip object is
                            // built from it at once.
                            ChipType = (ChipType)tile.GetPropertyAsInt("chip_type");
                            UpdateChipObject();
                        }

                        Destroy(tile.TileGameObject);
                    }
    }

    /// <summary>
    /// Builds the generated floor tile for the cell and stores it in BaseTileObject. Chip sets
    /// flagged with 1 in Consts.CHIPS_SETS are seamless and pick a piece by position, repeating
    /// every 4 columns and 2 rows. Other sets use a light and dark checkerboard with random
    /// mirroring.
    /// </summary>
    public void CreateBasetileObject()
    {
        bool seamlessSets = (Consts.CHIPS_SETS[ChipsSet, Consts.CHIPS_TYPES_ON_BOARD + 2] == 1);

        if (seamlessSets)
        {
            // Example: cell (6, 3) uses piece (2, 1).
            int tile_x = BoardPos.x % 4;
            int tile_y = BoardPos.y % 2;

            BaseTileObject = MatchAnimFabrik.InstantiateEmptySeamlessTileObject(BoardPos, gameObject, ChipsSet, tile_x, tile_y);
            BaseTileObject.name = "BaseTile";
        }
        else
        {
            // A cell is dark exactly when x + y is odd. (0, 0) starts true and flips to false
            // because y is even, while (1, 0) starts false and flips to true.
            bool isDark = (BoardPos.x % 2) == 0;
            if (BoardPos.y % 2 == 0)
                isDark = !isDark;

            if (isDark)
            { // cells alternate light and dark tiles in a checkerboard pattern
                BaseTileObject = MatchAnimFabrik.InstantiateEmptyTileObjectDark(BoardPos, gameObject, ChipsSet);
                BaseTileObject.name = "BaseTile";
            }
            else
            {
                BaseTileObject = MatchAnimFabrik.InstantiateEmptyTileObject(BoardPos, gameObject, ChipsSet);
                BaseTileObject.name = "BaseTile";
            }

            // Each axis is mirrored with a one in two chance, since the integer Random.Range
            // excludes its upper bound.
            Vector3 randomFlipScale = Vector3.one;
            if (UnityEngine.Random.Range(0,2)== 0)
                randomFlipScale.x = -1;
            if (UnityEngine.Random.Range(0,2)==0)
                randomFlipScale.y = -1;
            BaseTileObject.transform.localScale = randomFlipScale;
        }

    }

    public bool IsChip()
    {
        // Relies on ChipType ordering: any value declared after None counts as a chip.
        return (ChipType > ChipType.None);
    }

    public bool IsIce()
    {
        return Ice > 0;
    }

    public bool IsChain()
    {
        return Chain > 0;
    }

    public bool IsGem()
    {
        return (ChipType == ChipType.PortalGem);
    }

    public bool IsGemBlockerKey()
    {
        // Inclusive range in enum order from BlueGemBlocker to GreenGemBlocker.
        return (ChipType >= ChipType.BlueGemBlocker && ChipType <= ChipType.GreenGemBlocker);
    }

    public bool IsBorder()
    {
        return BorderGameObjects.Count > 0;
    }

    public bool IsEdge()
    {
        return BorderGameObjects.Count > 0;
    }

    public bool IsCellGeometry()
    {
        return CellGameObject != null;
    }

    public bool IsBlocker()
    {
        // The same five tile types that OnAddTileToCell sets for solid blockers.
        return ((TileType == TileType.TT_Crate) || (TileType == TileType.TT_Dirt) || (TileType == TileType.TT_TopDirt) || (TileType == TileType.TT_GemBlocker) || (TileType == TileType.TT_IronBars));
    }

    public bool IsCrate()
    {
        return TileType == TileType.TT_Crate;
    }

    public bool IsIronBars()
    {
        return TileType == TileType.TT_IronBars;
    }

    public bool IsGlowingChip()
    {
        return ChipType == ChipType.Amphora || ChipType == ChipType.Bomb;
    }

    //- Animations ------------------------------------------------

    public void UpdateAnimations(float dt)
    {
        // Advances the tremble by dt and moves the chip to its offset. When the tremble is done,
        // the chip is recentred and the tremble dropped.
        if (ChipTremble != null)
        {
            ChipTremble.Update(dt);

            if (ChipGameObject != null)
            {
                ChipGameObject.transform.localPosition = ChipTremble.Offset;
            }

            // The chip object may already be gone when the tremble finishes.
            if (ChipTremble.IsDone())
            {
                if (ChipGameObject != null)
                {
                    ChipGameObject.transform.localPosition = Vector3.zero;
                }
                ChipTremble = null;
            }
        }
    }

    /// <summary>
    /// Rebuilds the chip display from ChipType. The old object is destroyed, and a new one is made
    /// only for types strictly between None and UnderChip; it starts hidden if the cell is hidden.
    /// ChipAttributes are cleared in every case.
    /// </summary>
    public void UpdateChipObject()
    {
        Destroy(ChipGameObject);

        if ((ChipType > ChipType.None) && (ChipType < ChipType.UnderChip))
        {
            ChipGameObject = MatchAnimFabrik.InstantiateChipObject(ChipType, gameObject);
            ChipGameObject.transform.localScale = new Vector3(1, 1, 1);
            ChipGameObject.SetActive(Visible);

            ContainedChip = true;
        }

        ChipAttributes.Reset();
    }

    /// <summary>
    /// Once TileType is TT_None or TT_Normal_2, the top tile fades over 0.2 seconds and destroys
    /// itself. The field is cleared at once, so later calls skip it.
    /// </summary>
    public void UpdateTileObject()
    {
        if (TileGameObject != null)
        {
            if ((TileType == TileType.TT_None) || (TileType == TileType.TT_Normal_2))
            {
                LeanTween.alpha(TileGameObject, 0, 0.2f).setDestroyOnComplete(true);
                TileGameObject = null;
            }
        }
    }

    /// <summary>
    /// Rebuilds the ice overlay after Ice has changed, destroying any current BlockerGameObject
    /// first. With playEffect, a particle plays for 5 seconds; a break sound marks ice reaching 0
    /// where an overlay existed, and a crack sound marks ice still left.
    /// </summary>
    public void UpdateIceObject(bool playEffect = false)
    {
        if (playEffect)
        {
            GameObject iceDestroyParticle = Resources.Load(@"Prefabs/Match3/TilesAnims/ice_destroy_anim", typeof(GameObject)) as GameObject;
            GameObject particleInstance = GameObject.Instantiate(iceDestroyParticle, gameObject.transform.position, Quaternion.identity);
            particleInstance.transform.parent = gameObject.transform;
            Destroy(particleInstance, 5f);
        }
        if (Ice == 0 && BlockerGameObject != null && playEffect)
        {
            MusicManager.playSingleSound("ice_break");
        }

        Destroy(BlockerGameObject);
        BlockerGameObject = null;
        
        if (Ice > 0)
        {
            if (playEffect)
            {
                MusicManager.playSingleSound("ice_crack");
            }
            
            BlockerGameObject = MatchAnimFabrik.InstantiateIceObject(Ice, gameObject);
        }

        if (BlockerGameObject != null)
        {
            BlockerGameObject.SetActive(Visible);
        }
    }

    /// <summary>
    /// Rebuilds the chain overlay for the current Chain value. board is only read when playEffect
    /// is true, which is why Load can pass null. With the effect, the single particle is used when
    /// Chain is 1 and the double one otherwise. The per-area statistic indexes AreaData by
    /// AreaIndex, so the cell needs a valid area.
    /// </summary>
    public void UpdateChainObject(MatchBoard board, bool playEffect = false)
    {
        if (playEffect)
        {
            string prefabName = "Prefabs/Match3/Board/Effects/Unlock_2_particle";
            if (Chain == 1)
            {
                prefabName = "Prefabs/Match3/Board/Effects/Unlock_1_particle";
            }
            
            GameObject chainBreakParticle = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
            GameObject particleInstance = GameObject.Instantiate(chainBreakParticle, gameObject.transform.position, Quaternion.identity);
            particleInstance.transform.parent = gameObject.transform;
		    
            Destroy(particleInstance, 5f);

            MusicManager.playSingleSound("chain_break");
            
            // hack
            board.MatchBoardData.BadgeStatistic.ClearedChains++;
            board.MatchBoardData.AreaData[AreaIndex].BadgeStatistic.ClearedChains++;
        }
        
        Destroy(BlockerGameObject);
        BlockerGameObject = null;
        if (Chain > 0)
        {
            BlockerGameObject = MatchAnimFabrik.InstantiateChainObject(Chain, gameObject);
        }
        
        if (BlockerGameObject != null)
        {
            BlockerGameObject.SetActive(Visible);
        }
    }

    /// <summary>
    /// Rebuilds the hidden item display from HiddenItem; with no item set, the cell ends up with
    /// none.
    /// </summary>
    public void UpdateItemInRock()
    {
        Destroy(ItemInRockGameObject);
        ItemInRockGameObject = null;

        if (HiddenItem != GameData.ItemType.None)
        {
            ItemInRockGameObject = MatchAnimFabrik.InstantiateInventoryItem(HiddenItem, gameObject);
            SpriteRenderer ren = ItemInRockGameObject.GetComponent<SpriteRenderer>();
            ren.sortingLayerName = "Blockers";

            // For item-in-rock cells the item is clipped to the tile area. When a top tile exists,
            // the tile, the item and the rune borders all move to Consts.SUPER_MAP_LAYER.
            if (CellType == CellType.CT_ItemInRock)
            {
                ItemInRockGameObject.AddComponent<TileAreaClip>();
                if (TileGameObject != null)
                {
                    TileGameObject.layer = Consts.SUPER_MAP_LAYER;
                    if (ItemInRockGameObject != null)
                    {
                        ItemInRockGameObject.layer = Consts.SUPER_MAP_LAYER;
                    }
                    if (RuneBordersObjects != null)
                    {
                        for (int i = 0; i < RuneBordersObjects.Count; i++)
                        {
                            RuneBordersObjects[i].layer = Consts.SUPER_MAP_LAYER;
                        }
                    }
                }
            }

            ItemInRockGameObject.SetActive(Visible);
        }
    }

    /// <summary>
    /// Syncs all display objects to Visible. With animated, sprites that are not fully transparent
    /// fade in from alpha 0.
    /// </summary>
    public void UpdateVisible(bool animated)
    {
        UpdateVisibleGameObject(ChipGameObject, animated);
        UpdateVisibleGameObject(BaseTileObject, animated);
        UpdateVisibleGameObject(TileGameObject, animated);

        if (CellType != CellType.CT_SecretCaveEntrance)
        {
            // Obstacle art is never faded, and secret cave entrances are skipped so they keep
            // their own active state.
            UpdateVisibleGameObject(CellGameObject, ContainsObstacleArt ? false : animated);
        }
        UpdateVisibleGameObject(BlockerGameObject, animated);
        UpdateVisibleGameObject(ItemInRockGameObject, animated);
        UpdateVisibleGameObject(ChestGameObject, animated);

        foreach (var t in BorderGameObjects)
        {
            UpdateVisibleGameObject(t, animated);
        }
        foreach (var t in BorderEmbelishmentGameObjects)
        {
            UpdateVisibleGameObject(t, animated);
        }
        if (RuneBordersObjects != null)
        {
            foreach (var t in RuneBordersObjects)
            {
                UpdateVisibleGameObject(t, animated);
            }
        }
    }

    /// <summary>
    /// Only sprites that are not fully transparent get the 0.7 second fade from 0 to 1. Earlier
    /// tweens on the object are cancelled first so they do not run against the new one. The active
    /// state follows Visible whether animated or not.
    /// </summary>
    private void UpdateVisibleGameObject(GameObject obj, bool animated)
    {
        if (obj != null)
        {
            if (animated)
            {
                SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    Color c = spriteRenderer.color;
                    if (c.a > 0)
                    {
                        LeanTween.cancel(obj);

                        c.a = 0;
                        spriteRenderer.color = c;

                        LeanTween.alpha(obj, 1, 0.7f);
                    }
                }
            }

            obj.SetActive(Visible);
        }
    }

    /// <summary>
    /// Returns the first direct child whose name begins with layerName, or null. A short name can
    /// also match a longer one.
    /// </summary>
    public GameObject GetGameObjectFromLayer(string layerName)
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.name.StartsWith(layerName))
            {
                return child.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Board position scaled by the cell size, with no board origin offset.
    /// </summary>
    public Vector2 GetScreenPosition()
    {
        return new Vector2(BoardPos.x * MatchConsts.CELL_SIZE.x, BoardPos.y * MatchConsts.CELL_SIZE.y);
    }

    /// <summary>
    /// Exchanges only the chip: its type, object and chip attributes. Ice, chains, tiles and
    /// blockers stay with their cells. Each chip object is reparented to its new cell and recentred
    /// at local zero.
    /// </summary>
    public void SwapChip(Cell otherCell)
    {
        // destination
        ChipType tmpChipType = ChipType;
        ChipType = otherCell.ChipType;
        otherCell.ChipType = tmpChipType;
        
        if (ChipGameObject != null)
        {
            ChipGameObject.transform.parent = otherCell.gameObject.transform;
        }
        
        if (otherCell.ChipGameObject != null)
        {
            otherCell.ChipGameObject.transform.parent = gameObject.transform;
        }

        GameObject tmpChipGameObject = ChipGameObject;
        ChipGameObject = otherCell.ChipGameObject;
        otherCell.ChipGameObject = tmpChipGameObject;

        // The copy is needed because this cell's attributes are reset before the other cell's are
        // copied in.
        CellAttributes tmpChipAttributes = new CellAttributes(ChipAttributes);
        ChipAttributes.Reset();
        ChipAttributes.AddAttr(otherCell.ChipAttributes);
        otherCell.ChipAttributes.Reset();
        otherCell.ChipAttributes.AddAttr(tmpChipAttributes);

        if (ChipGameObject)
        {
            ChipGameObject.transform.localPosition = Vector3.zero;
        }
        if (otherCell.ChipGameObject)
        {
            otherCell.ChipGameObject.transform.localPosition = Vector3.zero;
        }
    }

    public void PlayExplodeEffect()
    {
        // The explosion object is destroyed after 0.6 seconds.
        GameObject explodeObject = MatchAnimFabrik.InstantiateBoardEffect("ChipExplosion_3", gameObject);
        Destroy(explodeObject, 0.6f);
    }

    public bool WillHaveChip()
    {
        // True for enabled, unlocked cells with no chain or ice whose tile type lies between
        // TT_None and TT_Normal_2 in enum order, or is a level tile. Blockers and locked areas
        // fail.
        return ((Enabled == true) && (Locked == false) && (IsChain() == false) && (IsIce() == false) && (((TileType >= TileType.TT_None) && (TileType <= TileType.TT_Normal_2)) || (TileType == TileType.TT_LevelTile)));
    }

    /// <summary>
    /// Writes only these gameplay fields. ChipsSet, VisibleOnMiniMap, GemBlockerType, attributes
    /// and objects are not saved and keep their live values across a Load.
    /// </summary>
    public void Save(CellSaveData data)
    {
        data.Visible = Visible;

        data.CellType = CellType;
        data.Obstacleid = Obstacleid;
        data.AreaIndex = AreaIndex;

        data.ChipType = ChipType;
        data.Chain = Chain;
        data.Ice = Ice;

        data.TileType = TileType;
        data.HiddenItem = HiddenItem;

        data.ContainsUnderBlockerTile = ContainsUnderBlockerTile;
        data.UnderBlockerTileType = UnderBlockerTileType;

        data.Locked = Locked;
        data.Enabled = Enabled;
        data.ContainsObstacleArt = ContainsObstacleArt;

        data.BoardPos = _boardPos;
    }

    /// <summary>
    /// Restores a saved state and repairs the display. The old blocker flags are taken before the
    /// fields are overwritten, because each cleanup step compares what the cell had with what it
    /// gets. Returns true when a cell that had an item rock tile loads as TT_Normal_2.
    /// </summary>
    public bool Load(CellSaveData data)
    {
        bool iitr = false;
        
        bool isCrate = (CellType == CellType.CT_Crate);
        bool hasIce = (Ice > 0);
        bool isChain = (Chain > 0);
        bool isItr = (TileType == TileType.TT_ItemRock);
        bool isGemBlocker = (CellType == CellType.CT_GemBlocker);

        // A fog, iron bars or web object is removed only when the saved type differs from the
        // current one.
        if (CellType == CellType.CT_Fog)
        {
            if(data.CellType != CellType.CT_Fog)
            if (BlockerGameObject != null)
            {
                Destroy(BlockerGameObject);
                BlockerGameObject = null;
            }  
        } 
        else if (CellType == CellType.CT_IronBars)
        {
            if(data.CellType != CellType.CT_IronBars)
            if (BlockerGameObject != null)
            {
                Destroy(BlockerGameObject);
                BlockerGameObject = null;
            }  
        }             
        else if (CellType == CellType.CT_SpiderWeb)
        {
            if(data.CellType != CellType.CT_SpiderWeb)
            if (BlockerGameObject != null)
            {
                Destroy(BlockerGameObject);
                BlockerGameObject = null;
            }  
        }

        Visible = data.Visible;

        CellType = data.CellType;
        Obstacleid = data.Obstacleid;
        AreaIndex = data.AreaIndex;

        ChipType = data.ChipType;
        Chain = data.Chain;
        Ice = data.Ice;

        TileType = data.TileType;
        HiddenItem = data.HiddenItem;

        ContainsUnderBlockerTile = data.ContainsUnderBlockerTile;
        UnderBlockerTileType = data.UnderBlockerTileType;

        Locked = data.Locked;
        Enabled = data.Enabled;
        ContainsObstacleArt = data.ContainsObstacleArt;

        // update game objects
        UpdateChipObject();
        UpdateTileObject();
        if (CellType == CellType.CT_Normal)
        {
            if (ItemInRockGameObject != null)
            {
                Destroy(ItemInRockGameObject);
                ItemInRockGameObject = null;
            }
        }

        // Ice and chain objects are rebuilt only if the cell had them before, so a value that
        // dropped to 0 removes its object.
        if (hasIce)
        {
            UpdateIceObject();
        }

        if (isChain)
        {
            UpdateChainObject(null);
        }


        if (isItr && TileType == TileType.TT_Normal_2)
        {
            //ITR is present and was destroyed
            if (RuneBordersObjects != null)
            {
                // The rune borders are destroyed and the list is set to null, the same state
                // Initialize leaves.
                foreach (GameObject go in RuneBordersObjects)
                {
                    Destroy(go);
                }
                RuneBordersObjects.Clear();
                RuneBordersObjects = null;
            }
            iitr = true;
        }
        if (isGemBlocker && CellType != CellType.CT_GemBlocker)
        {
            if (BlockerGameObject != null)
            {
                Destroy(BlockerGameObject);
                BlockerGameObject = null;
            }

        }

        // Item-in-rock cells get their item rebuilt; a restored item rock tile moves back to the
        // super map layer with its rune borders.
        if (CellType == CellType.CT_ItemInRock)
        {
            UpdateItemInRock();
        }
        else if (TileType == TileType.TT_ItemRock)
        {
            // ITR is restored back
            if (TileGameObject != null)
            {
                TileGameObject.layer = Consts.SUPER_MAP_LAYER;
                if (RuneBordersObjects != null)
                {
                    for (int i = 0; i < RuneBordersObjects.Count; i++)
                    {
                        RuneBordersObjects[i].layer = Consts.SUPER_MAP_LAYER;
                    }
                }
            }
        }

        // A crate that the saved state no longer has loses its blocker object.
        if (CellType != CellType.CT_Crate)
        {
            if (isCrate && BlockerGameObject != null)
            {
                Destroy(BlockerGameObject);
                BlockerGameObject = null;
            }
        }

        // Visuals are refreshed for every cell, so hidden ones also switch their objects off.
        UpdateVisible(false);

        return iitr;
    }

    void TryToCancelTweenOnGameObject(GameObject go)
    {
        if (go != null)
        {
            LeanTween.cancel(go);
        }
    }

    /// <summary>
    /// Stops running tweens on the cell and on each of its single display objects; the border lists
    /// are not touched.
    /// </summary>
    public void UnInit()
    {
        TryToCancelTweenOnGameObject(this.gameObject);
        TryToCancelTweenOnGameObject(ChipGameObject);
        TryToCancelTweenOnGameObject(TileGameObject);
        TryToCancelTweenOnGameObject(BaseTileObject);
        TryToCancelTweenOnGameObject(CellGameObject);
        TryToCancelTweenOnGameObject(ChestGameObject);
        TryToCancelTweenOnGameObject(FixedCellGameObject);
        TryToCancelTweenOnGameObject(BlockerGameObject);
        TryToCancelTweenOnGameObject(ItemInRockGameObject);
    }

    /// <summary>
    /// Returns white when the string is not a valid HTML color.
    /// </summary>
    private Color hexToColor(string hex)
    {
        Color result = Color.white;

        if (ColorUtility.TryParseHtmlString(hex, out result))
        {
            return result;
        }

        return Color.white;
    }

    /// <summary>
    /// Folds an integer into a back-and-forth sequence between min and max. Example with min 0 and
    /// max 3: inputs 0 to 6 give 0, 1, 2, 3, 2, 1, 0.
    /// </summary>
    private int Oscillate(int input, int min, int max)
    {
        int range = max - min;
        return min + Mathf.Abs(((input + range) % (range * 2)) - range);
    }

    /// <summary>
    /// Tints obj from the palette by area index, so neighbouring areas get neighbouring colors.
    /// Objects without a SpriteRenderer are left unchanged.
    /// </summary>
    private void SetRendererColor(GameObject obj, int areaIndex)
    {
        int index = Oscillate(areaIndex, 0, _baseTileColors.Count - 1);

        SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();

        if (spriteRenderer != null)
        {
            spriteRenderer.color = _baseTileColors[index];
        }
    }
    
    /// <summary>
    /// Passes the flag to the chip's ChipAnimationController; without a chip or a controller
    /// nothing happens.
    /// </summary>
    public void UpdateAnimationShowing(bool state)
    {
        if (ChipGameObject != null)
        {
            var animController = ChipGameObject.GetComponent<ChipAnimationController>();
            if(animController)
            {
              animController.UpdateAnimationsState(state);
            }
        }
    }
}
