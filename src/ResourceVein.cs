/*
 * Serializable record of a resource vein on the board, with its cells, shake settings and
 * remaining capacity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ResourceVein
{
	   public int Id = -1;
      public ResourceType Type;
	   public List<Cell> Cells = new List<Cell>();
	   public BoardPos Pos;
      public float ShakeStrength = 0;
      public float ShakeTime = 0;
      public int Capacity = 0;
      public bool Flipped = false;
      public int AreaIndex = -1;

      public ResourceVein()
      {

      }

      public bool IsEmpty()
      {
          // A vein is empty once Capacity reaches zero or goes negative.
          return Capacity <= 0;
      }

      public BoardPos CenterPos()
      {
          // Center is Pos offset by a third of ResourceVeinSize, using BoardPos arithmetic.
          return Pos + (MatchConsts.ResourceVeinSize / 3);
      }
};
