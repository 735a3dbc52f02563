/*
 * Serializable record of one treasure chest: its type, occupied cells, board position, owning
 * area, flip and opened state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TreasureChest
{
      public int Id = -1;
	   public TreasureChestType Type = TreasureChestType.TCT_ItemSilver;
	   public List<Cell> Cells = new List<Cell>();
	   public BoardPos Pos = BoardPos.Zero;
      public bool IsOpened = false;
      public int AreaIndex = -1;
	   public bool Flipped = false;
};
