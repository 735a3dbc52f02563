/*
 * Holds one obstacle's unlock settings and runtime state: cells, center, connected areas, lock
 * button, particles and unlock flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleUnlockingData
{
   public int                       Id = -1;
   public int                       MinimapIconId = 0;
   public int                       ResourceCount = 0;
   public int                       UnlockedFromArea = -1;
   public bool                      Flipped = false;
   public ResourceType              ResourceType;
   public EMinigameType             Minigame = EMinigameType.None;
   public string                    Type;
   public string                    Item;
   public string                    Required = "Item";
   public string                    UnlockSound;
   public List<Cell>                Cells = new List<Cell>();
   public BoardPos                  Center;
   public BoardPos                  CellPosWithType = BoardPos.Zero;
   public bool                      Unlocked = false;
   public bool                      Unlocking = false;
   public GameObject                LockedButton = null;
   public HashSet<int>              ConnectedAreas = new HashSet<int>();
   public bool                      BlinkingLock = false;
   public List<ObstaclesParticlesData> ParticlesData = new List<ObstaclesParticlesData>(); 
   public bool CouldBeUnlocked()
   {
        // Portals always report false here. Every other type needs the player to hold at least one
        // obstacle item of the inventory kind parsed from Item.
        if (Type != "portal")
        {
         return Singleton<GameManager>.Instance.Player.GetObstcleItemsCount(GameData.GetInventoryItemFromString(Item)) > 0;
      }
        return false;
      }
};
