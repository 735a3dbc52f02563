/*
 * Loads a level's TMX map from Resources under "Levels/" and tallies counts from tile properties
 * on specific named layers, then passes itself to the caller's callback. The constructor zeroes
 * every counter, stores the level number as given, and hands OnMapLoaded to X_UniTMX.Map as its
 * completion handler. When the asset is missing it calls OnMapLoaded with null directly, which
 * returns without ever invoking the callback. The counters are only complete once the callback has
 * run.
 */
using System;
using UnityEngine;

namespace Match3 {
    public class MatchMapDataLoader 
    {
        /// <summary>
        /// Invoked once, at the end of OnMapLoaded, and only when a map was actually loaded.
        /// </summary>
        Action<MatchMapDataLoader> _readCompleteCallback;

        public int ResourseVeinsCount;
        public int RocksCount;
        public int GroundTilesCount;
        public int TreasureChestsCount;
        public bool IsGoldChest;
        public int CratesAndDirts;
        public BoardType LevelType;
        public ScoresData Scores;
        public int LevelNumber;
        public int FewestMoves;

        /// <summary>
        /// The level number is not read from the map; it is whatever the caller passes, 0 by
        /// default.
        /// </summary>
        public MatchMapDataLoader(string levelName, Action<MatchMapDataLoader> readCompleteCallback, int levelNumber = 0)
        {
            _readCompleteCallback = readCompleteCallback;
            ResourseVeinsCount = 0;
            RocksCount = 0;
            GroundTilesCount = 0;
            TreasureChestsCount = 0;
            CratesAndDirts = 0;
            LevelNumber = levelNumber;
            FewestMoves = 0;
            IsGoldChest = false;

            // A level name such as "level_5" is loaded from the resource path "Levels/level_5".
            TextAsset asset = Resources.Load<TextAsset>("Levels/" + levelName);
            if (asset != null)
                new X_UniTMX.Map(asset.name, asset.text, true, OnMapLoaded);
            else
                OnMapLoaded(null);
        }

        void OnMapLoaded(X_UniTMX.Map map)
        {
            // Set before the null check, so even a failed load leaves the type as Normal.
            LevelType = BoardType.Normal;
            // With no map there are no scores to report, so the callback is not invoked.
            if (map == null)
                return;
            // The map must have a "scores" property.
            Scores = new ScoresData(map.GetPropertyAsInt("scores"));

            // FewestMoves stays 0 when the map lacks this property.
            if (map.HasProperty("fewestmoves"))
                FewestMoves = map.GetPropertyAsInt("fewestmoves");

            // Any value other than "cave" or "challenge", or a missing property, keeps the Normal
            // type.
            if (map.HasProperty("leveltype"))
            {
                string levelType =  map.GetPropertyAsString("leveltype");
                if (levelType == "cave")
                    LevelType = BoardType.Cave;
                if (levelType == "challenge")
                    LevelType = BoardType.Challenge;
            }

            // Every layer is checked against all the names below, and names are compared without
            // their index suffix, so several layers sharing a base name all add to the same
            // counter.
            foreach (X_UniTMX.TileLayer tileLayer in map.Layers)
            {
                // Counts each non-null tile that has a "veintype" property, whatever its value.
                if (tileLayer.NameWithoutIndex == "Resource veins")
                {
                    for (int x = 0; x < tileLayer.Tiles.Width; x++)
                    {
                        for (int y = 0; y < tileLayer.Tiles.Height; y++)
                        {
                            X_UniTMX.Tile tile = tileLayer.Tiles[x, y];
                            if (tile != null && tile.HasProperty("veintype"))
                                ResourseVeinsCount++;
                        }
                    }
                }


                // Every tile with "ChestType" counts as a chest; one "goldenkey" chest is enough
                // to set IsGoldChest, and nothing here clears it again.
                if (tileLayer.NameWithoutIndex == "TreasureChests")
                {
                    for (int x = 0; x < tileLayer.Tiles.Width; x++)
                    {
                        for (int y = 0; y < tileLayer.Tiles.Height; y++)
                        {
                            X_UniTMX.Tile tile = tileLayer.Tiles[x, y];
                            if (tile != null && tile.HasProperty("ChestType"))
                            {
                                TreasureChestsCount++;

                                if (tile.GetPropertyAsString("ChestType") == "goldenkey")
                                    IsGoldChest = true;
                            }
                        }
                    }
                }

                // Tiles on "Items" carrying "isRune" are what RocksCount counts.
                if (tileLayer.NameWithoutIndex == "Items")
                {
                    for (int x = 0; x < tileLayer.Tiles.Width; x++)
                    {
                        for (int y = 0; y < tileLayer.Tiles.Height; y++)
                        {
                            X_UniTMX.Tile tile = tileLayer.Tiles[x, y];
                            if (tile != null && tile.HasProperty("isRune"))
                                RocksCount++;
                        }
                    }
                }

                // Both layers are scanned, so a cell with ground on "Main" and on "New" counts
                // twice; dirt on one and grass on the other at the same x,y adds 2.
                if (tileLayer.NameWithoutIndex == "Main" ||
                    tileLayer.NameWithoutIndex == "New")
                {
                    for (int x = 0; x < tileLayer.Tiles.Width; x++)
                    {
                        for (int y = 0; y < tileLayer.Tiles.Height; y++)
                        {
                            X_UniTMX.Tile tile = tileLayer.Tiles[x, y];
                            if (tile != null && tile.HasProperty("cell_type"))
                            {
                                string celltype = tile.GetPropertyAsString("cell_type");
                                
                                if( celltype == "dirt" ||
                                    celltype == "grass" ||
                                    celltype == "sand")
                                    GroundTilesCount++;
                            }
                        }
                    }
                }

                // Only crate, ground and topground cell types on "Blockers" add to CratesAndDirts;
                // other blocker types are ignored.
                if (tileLayer.NameWithoutIndex == "Blockers")
                {
                    for (int x = 0; x < tileLayer.Tiles.Width; x++)
                    {
                        for (int y = 0; y < tileLayer.Tiles.Height; y++)
                        {
                            X_UniTMX.Tile tile = tileLayer.Tiles[x, y];
                            if (tile != null && tile.HasProperty("cell_type"))
                            {
                                string celltype = tile.GetPropertyAsString("cell_type");
                                
                                if( celltype == "crate" ||
                                    celltype == "ground" ||
                                    celltype == "topground" )
                                    CratesAndDirts++;
                            }
                        }
                    }
                }
            }

            // Runs only after every layer has been scanned, so the receiver sees final totals.
            _readCompleteCallback.Invoke(this);
        }
    }
}
