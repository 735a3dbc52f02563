/*
 * Builds and runs a picture-logic grid in which the player marks cells to match a hidden pattern,
 * guided by run-length clues along the left and top edges. A level load picks a level asset and
 * rebuilds the cell and clue slots only when the dimensions change, recycling old slots through
 * two pools. It then loads the solution into the field slots and derives each clue from that
 * solution. Field slots report presses back through UpdateDigits and EndDrag, and the static drag
 * fields they share carry a stroke from one pointer event to the next. Clue colours are refreshed
 * for each touched row and column, while the win test and final reveal run on pointer release,
 * load and restart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvisiblePaintingBoard : MinigameBase
{
    /// <summary>
    /// Distance in local units between neighbouring slot positions, used on both axes of the field
    /// and of both clue grids.
    /// </summary>
    private const int SLOTS_DX_DY = 31;

    /// <summary>
    /// Sprite sets chosen per line by the Update*Digits methods and indexed by the clue value
    /// itself, so each list needs an entry at every clue number a level produces; index 0 is never
    /// read.
    /// </summary>
    public List<Sprite> NotEnoughDigits;
    public List<Sprite> ToManyDigits;
    public List<Sprite> CorrectDigits;

    /// <summary>
    /// Local point on which the whole block, field plus clues, is centred before the level's Dx/Dy
    /// offsets are added.
    /// </summary>
    [Space] public int CenterX;
    public int CenterY;

    /// <summary>
    /// Dimensions the slot arrays were last built with; they are 0 until the first level loads,
    /// which makes RemoveField skip the still-null arrays.
    /// </summary>
    private int FIELD_SIZE;
    private int DIGITS_SIZE;

    public InvisiblePaintingLevelData LevelData;

    /// <summary>
    /// Player cells indexed [column, row]: i grows to the right and j grows downward.
    /// </summary>
    private InvisiblePaintingSlot[,] _slots;
    /// <summary>
    /// Deactivated slots waiting for reuse; field and clue slots come from different prefabs, so
    /// each kind has its own pool.
    /// </summary>
    private List<InvisiblePaintingSlot> _field_slots_pool = new List<InvisiblePaintingSlot>();
    /// <summary>
    /// Row clues, indexed [clue index, row]; index DIGITS_SIZE-1 is the clue column next to the
    /// field.
    /// </summary>
    private InvisiblePaintingSlot[,] _hd_slots;
    /// <summary>
    /// Column clues, indexed [column, clue index]; index DIGITS_SIZE-1 is the clue row next to the
    /// field.
    /// </summary>
    private InvisiblePaintingSlot[,] _vd_slots;
    private List<InvisiblePaintingSlot> _digit_slots_pool = new List<InvisiblePaintingSlot>();

    public GameObject FieldSlotPrefab;
    public GameObject DigitSlotPrefab;

    /// <summary>
    /// Stroke state written by a field slot on pointer down and read on pointer enter; because it
    /// is static, every board instance shares it.
    /// </summary>
    public static int DRAG_X = 0;
    public static int DRAG_Y = 0;
    public static bool DRAG_COLOR = false;
    public static bool IS_DRAG = false;

    public InvisiblePaintingLevelData[] InvisiblePaintingLevels;

    /// <summary>
    /// Deactivates every built slot and returns it to its pool; the arrays are left in place for
    /// RecreateField to replace.
    /// </summary>
    void RemoveField()
    {
        if (FIELD_SIZE > 0)
        {
            for (int i = 0; i < FIELD_SIZE; i++)
            {
                for (int j = 0; j < FIELD_SIZE; j++)
                {
                    _slots[i, j].gameObject.SetActive(false);
                    _field_slots_pool.Add(_slots[i, j]);
                }
            }

            for (int i = 0; i < DIGITS_SIZE; i++)
            {
                for (int j = 0; j < FIELD_SIZE; j++)
                {
                    _hd_slots[i, j].gameObject.SetActive(false);
                    _digit_slots_pool.Add(_hd_slots[i, j]);
                }
            }

            for (int i = 0; i < FIELD_SIZE; i++)
            {
                for (int j = 0; j < DIGITS_SIZE; j++)
                {
                    _vd_slots[i, j].gameObject.SetActive(false);
                    _digit_slots_pool.Add(_vd_slots[i, j]);
                }
            }
        }
    }

    void RecreateField()
    {
        // Top-left cell position. Subtracting half of (FIELD_SIZE - DIGITS_SIZE) slot widths
        // centres the block, clues included, on CenterX/CenterY. For example, FIELD_SIZE 10 and
        // DIGITS_SIZE 5 give (5*31)/2 = 77 by integer division, so l = CenterX - 77 + 15 + Dx. Dy
        // is subtracted because local y grows upward.
        int l = CenterX - ((FIELD_SIZE - DIGITS_SIZE) * SLOTS_DX_DY) / 2 + 15 + LevelData.Dx;
        int t = CenterY + ((FIELD_SIZE - DIGITS_SIZE) * SLOTS_DX_DY) / 2 - 15 - LevelData.Dy;

        _slots = new InvisiblePaintingSlot[FIELD_SIZE, FIELD_SIZE];
        for (int i = 0; i < FIELD_SIZE; i++)
        {
            for (int j = 0; j < FIELD_SIZE; j++)
            {                
                InvisiblePaintingSlot slot = CreateFieldSlot();
                Vector3 pos = new Vector3(l + i * SLOTS_DX_DY, t - j * SLOTS_DX_DY, 0);
                slot.transform.localPosition = pos;
                _slots[i, j] = slot;
            }
        }

        // Row clues sit DIGITS_SIZE slot widths to the left of the field and share its row
        // heights.
        int l2 = l - (DIGITS_SIZE) * SLOTS_DX_DY;
        _hd_slots = new InvisiblePaintingSlot[DIGITS_SIZE, FIELD_SIZE];
        for (int i = 0; i < DIGITS_SIZE; i++)
        {
            for (int j = 0; j < FIELD_SIZE; j++)
            {
                InvisiblePaintingSlot slot = CreateDigitSlot();
                Vector3 pos = new Vector3(l2 + i * SLOTS_DX_DY, t - j * SLOTS_DX_DY, 0);
                slot.transform.localPosition = pos;
                _hd_slots[i, j] = slot;
            }
        }

        // Column clues sit DIGITS_SIZE slots above the field, with clue index 0 topmost.
        int t2 = t + (DIGITS_SIZE) * SLOTS_DX_DY;
        _vd_slots = new InvisiblePaintingSlot[FIELD_SIZE, DIGITS_SIZE];
        for (int i = 0; i < FIELD_SIZE; i++)
        {
            for (int j = 0; j < DIGITS_SIZE; j++)
            {
                InvisiblePaintingSlot slot = CreateDigitSlot();
                Vector3 pos = new Vector3(l + i * SLOTS_DX_DY, t2 - j * SLOTS_DX_DY, 0);
                slot.transform.localPosition = pos;
                _vd_slots[i, j] = slot;
            }
        }
    }

    /// <summary>
    /// Pops the most recently pooled field slot, or instantiates a new one parented under the
    /// board. Field slots find the board through transform.parent, so that parenting is required.
    /// </summary>
    public InvisiblePaintingSlot CreateFieldSlot()
    {
        InvisiblePaintingSlot slot = null;
        if (_field_slots_pool.Count > 0)
        {
            int lastIndex = _field_slots_pool.Count - 1;
            slot = _field_slots_pool[lastIndex];
            _field_slots_pool.RemoveAt(lastIndex);            
        }
        else
        {
            GameObject sp = Instantiate(FieldSlotPrefab, Vector3.zero, Quaternion.identity);
            sp.transform.SetParent(transform, false);
            sp.name = "slot";
            slot = sp.GetComponent<InvisiblePaintingSlot>();
        }
        slot.gameObject.SetActive(true);        
        return slot;
    }

    public InvisiblePaintingSlot CreateDigitSlot()
    {
        InvisiblePaintingSlot slot = null;
        if (_digit_slots_pool.Count > 0)
        {
            int lastIndex = _digit_slots_pool.Count - 1;
            slot = _digit_slots_pool[lastIndex];
            _digit_slots_pool.RemoveAt(lastIndex);
        }
        else
        {
            GameObject sp = Instantiate(DigitSlotPrefab, Vector3.zero, Quaternion.identity);
            sp.transform.SetParent(transform, false);
            sp.name = "digit";
            slot = sp.GetComponent<InvisiblePaintingSlot>();
        }
        slot.gameObject.SetActive(true);
        return slot;
    }

    /// <summary>
    /// The level index must lie inside InvisiblePaintingLevels; a null entry falls back to level 0.
    /// </summary>
    public override void ReloadFromData(int level)
    {
        MinigameBase._completed = false;
        LevelData = InvisiblePaintingLevels[level];
        if (LevelData == null)
            LevelData = InvisiblePaintingLevels[0];

        // The order matters: ReloadFromData sets the clue numbers that UpdateAllDigits compares
        // against, and the win check reads the freshly reset cells. A level with no solution cells
        // is therefore won at once.
        ReloadFromData();
        UpdateAllDigits();

        CheckWinCondition();
    }

    public void ReloadFromData()
    {
        int fieldSize = LevelData.FieldSize;
        int digitsSize = LevelData.DigitsSize;

        // Layout, including Dx/Dy, is computed only on a rebuild, so a level of the same size
        // keeps the previous slot positions.
        if (fieldSize != FIELD_SIZE || digitsSize != DIGITS_SIZE)
        {
            RemoveField();

            FIELD_SIZE = fieldSize;
            DIGITS_SIZE = digitsSize;

            RecreateField();
        }

        // Only cells listed in LevelData.Slots are reset; InitSlot stores each listed Checked
        // value as the solution and clears the player mark.
        for(int i = 0; i < LevelData.Slots.Count; i++)
        {
            int x = LevelData.Slots[i].X;
            int y = LevelData.Slots[i].Y;
            _slots[x, y].InitSlot(LevelData.Slots[i].Checked, x, y);
        }

        Recalculate();
    }

    /// <summary>
    /// Sets the clue numbers from the solution (CorrectChecked). Runs of consecutive solution cells
    /// become the clues, front-padded with zeros so the last run sits next to the field. For
    /// example, a column reading filled, filled, empty, filled with DIGITS_SIZE 3 gives runs [2,1],
    /// stored as [0,2,1]. A line needs at most DIGITS_SIZE runs to fit its clue array.
    /// </summary>
    private void Recalculate()
    {
        List<int> digits = new List<int>();
        int checkedCounter = 0;

        // First pass: column i, scanned from top to bottom.
        for (int i = 0; i < FIELD_SIZE; i++)
        {
            digits.Clear();
            checkedCounter = 0;
            bool haveCounter = false;
            for (int j = 0; j < FIELD_SIZE; j++)
            {
                if (GetCorrectChecked(i, j))
                {
                    checkedCounter++;
                    haveCounter = true;
                }
                else
                {
                    // An empty cell closes the current run, if one is open.
                    if (haveCounter)
                        digits.Add(checkedCounter);
                    haveCounter = false;
                    checkedCounter = 0;
                }
            }
            // Flushes a run that reaches the last cell of the line.
            if (haveCounter)
                digits.Add(checkedCounter);

            int emptyDigits = DIGITS_SIZE - digits.Count;
            for (int j = 0; j < emptyDigits; j++)
                digits.Insert(0, 0);

            for (int j = 0; j < digits.Count; j++)
            {
                _vd_slots[i, j].SetNumber(digits[j]);
            }
        }        

        // Second pass: row i, scanned from left to right and written to _hd_slots[j, i].
        for (int i = 0; i < FIELD_SIZE; i++)
        {
            digits.Clear();
            checkedCounter = 0;
            bool haveCounter = false;

            for (int j = 0; j < FIELD_SIZE; j++)
            {
                if (GetCorrectChecked(j, i))
                {
                    checkedCounter++;
                    haveCounter = true;
                }
                else
                {
                    if (haveCounter)
                        digits.Add(checkedCounter);
                    haveCounter = false;
                    checkedCounter = 0;
                }
            }
            if (haveCounter)
                digits.Add(checkedCounter);

            int emptyDigits = DIGITS_SIZE - digits.Count;
            for (int j = 0; j < emptyDigits; j++)
                digits.Insert(0, 0);

            for (int j = 0; j < digits.Count; j++)
            {
                _hd_slots[j, i].SetNumber(digits[j]);
            }
        }
    }

    bool IsFilled(int i, int j)
    {
        return _slots[i, j].Checked;
    }

    bool GetCorrectChecked(int i, int j)
    {
        return _slots[i, j].CorrectChecked;
    }

    /// <summary>
    /// The level is won only when every field cell's player mark equals its solution value; the
    /// break leaves only the inner loop, which is enough because win stays false.
    /// </summary>
    public void CheckWinCondition()
    {
        bool win = true;
        for (int i = 0; i < FIELD_SIZE; i++)
        {
            for (int j = 0; j < FIELD_SIZE; j++)
            {
                if (!_slots[i, j].IsCorrect())
                {
                    win = false;
                    break;
                }
            }
        }

        if (win)
        {
            // Clearing IS_DRAG stops a stroke in progress from editing cells during the reveal.
            IS_DRAG = false;
            MinigameBase._completed = true;

            PlayFinalAnimation();

            OnWinMinigame();
        }
    }

    private void UpdateAllDigits()
    {
        for (int i = 0; i < FIELD_SIZE; i++)
        {
            UpdateHorizontalDigits(i);
        }

        for (int i = 0; i < FIELD_SIZE; i++)
        {
            UpdateVerticalDigits(i);
        }
    }

    /// <summary>
    /// i is the cell's column and j its row, so a press refreshes only the one row and the one
    /// column the cell lies on.
    /// </summary>
    public void UpdateDigits(int i, int j)
    {
        UpdateHorizontalDigits(j);
        UpdateVerticalDigits(i);
    }

    /// <summary>
    /// Colours the clues of row j from the player's marks. It rebuilds the row's runs from Checked,
    /// as Recalculate does from the solution, and compares them with the stored clue numbers. The
    /// match is by runs only: a solution of filled, filled, empty and marks of empty, filled,
    /// filled both give [2]. The row then shows as correct while CheckWinCondition still fails.
    /// </summary>
    private void UpdateHorizontalDigits(int j)
    {
        int cellsToCheck = 0;
        int cellsFilled = 0;
        bool isSolved = true;

        List<int> digits = new List<int>();
        int checkedCounter = 0;
        bool haveCounter = false;
        for (int i = 0; i < FIELD_SIZE; i++)
        {
            InvisiblePaintingSlot slot = _slots[i, j];

            if (slot.Checked)
                cellsFilled++;
            if (slot.CorrectChecked)
                cellsToCheck++;

            if (slot.Checked)
            {
                checkedCounter++;
                haveCounter = true;
            }
            else
            {
                if (haveCounter)
                    digits.Add(checkedCounter);
                haveCounter = false;
                checkedCounter = 0;
            }
        }

        if (haveCounter)
            digits.Add(checkedCounter);

        int emptyDigits = DIGITS_SIZE - digits.Count;
        for (int i = 0; i < emptyDigits; i++)
            digits.Insert(0, 0);

        for (int i = 0; i < digits.Count; i++)
        {
            if (_hd_slots[i, j].Number != digits[i])
            {
                isSolved = false;
                break;
            }
        }
        // Equal runs pick CorrectDigits, and more marked cells than solution cells pick
        // ToManyDigits. Any other case, including equal counts with different runs, keeps
        // NotEnoughDigits.
        List<Sprite> sprites = NotEnoughDigits;
        if (isSolved)
            sprites = CorrectDigits;
        else if (cellsToCheck < cellsFilled)
            sprites = ToManyDigits;

        for (int i = 0; i < DIGITS_SIZE; i++)
        {
            _hd_slots[i, j].UpdateNumber(sprites, isSolved);
        }
    }

    /// <summary>
    /// Applies the same test to column i, scanned from top to bottom against _vd_slots.
    /// </summary>
    private void UpdateVerticalDigits(int i)
    {
        int cellsToCheck = 0;
        int cellsFilled = 0;
        bool isSolved = true;

        List<int> digits = new List<int>();
        int checkedCounter = 0;
        bool haveCounter = false;
        for (int j = 0; j < FIELD_SIZE; j++)
        {
            InvisiblePaintingSlot slot = _slots[i, j];
            if (slot.Checked)
                cellsFilled++;
            if (slot.CorrectChecked)
                cellsToCheck++;

            if (slot.Checked)
            {
                checkedCounter++;
                haveCounter = true;
            }
            else
            {
                if (haveCounter)
                    digits.Add(checkedCounter);
                haveCounter = false;
                checkedCounter = 0;
            }
        }
        if (haveCounter)
            digits.Add(checkedCounter);

        int emptyDigits = DIGITS_SIZE - digits.Count;
        for (int j = 0; j < emptyDigits; j++)
            digits.Insert(0, 0);

        for (int j = 0; j < digits.Count; j++)
        {
            if (_vd_slots[i, j].Number != digits[j])
            {
                isSolved = false;
                break;
            }
        }

        List<Sprite> sprites = NotEnoughDigits;
        if (isSolved)
            sprites = CorrectDigits;
        else if (cellsToCheck < cellsFilled)
            sprites = ToManyDigits;

        for (int j = 0; j < DIGITS_SIZE; j++)
        {
            _vd_slots[i, j].UpdateNumber(sprites, isSolved);
        }
    }

    /// <summary>
    /// Reloads the current LevelData without changing level, which resets every listed cell.
    /// </summary>
    public override void RestartMinigame()
    {
        IS_DRAG = false;
        MinigameBase._completed = false;

        ReloadFromData();
        UpdateAllDigits();

        CheckWinCondition();
    }

    /// <summary>
    /// Reveals the solution and reports a win without checking the cells, setting _skipped along
    /// with the completed flag.
    /// </summary>
    public override void SkipMinigame()
    {
        _skipped = true;
        MinigameBase._completed = true;
        IS_DRAG = false;

        PlayFinalAnimation();

        OnWinMinigame();
    }

    /// <summary>
    /// Fades out both clue grids and lets each field cell reveal its solution through its Hide
    /// override.
    /// </summary>
    private void PlayFinalAnimation()
    {
        for (int i = 0; i < DIGITS_SIZE; i++)
            for (int j = 0; j < FIELD_SIZE; j++)
                _hd_slots[i, j].Hide();

        for (int i = 0; i < DIGITS_SIZE; i++)
            for (int j = 0; j < FIELD_SIZE; j++)
                _vd_slots[j, i].Hide();

        for (int i = 0; i < FIELD_SIZE; i++)
            for (int j = 0; j < FIELD_SIZE; j++)
                _slots[i, j].Hide();
    }

    /// <summary>
    /// Called on pointer up, so the win is tested when a stroke ends and not on each cell the
    /// stroke crosses.
    /// </summary>
    public void EndDrag()
    {
        IS_DRAG = false;
        CheckWinCondition();
    }
}
