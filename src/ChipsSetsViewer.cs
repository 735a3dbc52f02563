/*
 * Lays out a 13 by 7 grid of cells and fills it with random chips from the chip set picked in a
 * dropdown, which has one option per row of Consts.CHIPS_SETS. Each selection rebuilds every
 * cell's base tile and chip. A save button steps through all sets on a timer and captures each
 * one.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ChipsSetsViewer : MonoBehaviour
{
    public Transform ChipsContainer;
    public Dropdown ADropdown;
    public GameObject ButtonSave;

    private List<List<Cell>> _cells;
    private int Width = 13;
    private int Height = 7;

    private void Start()
    {
        ADropdown.onValueChanged.AddListener((a) =>
        {
            OnDropdownValueChangedHandler(ADropdown);
        });
        ADropdown.options.Clear();
        List<string> optionsText = new List<string>();
        for (int i = 0; i < Consts.CHIPS_SETS.GetLength(0); i++)
        {
            optionsText.Add(i.ToString());
        }
        ADropdown.AddOptions(optionsText);
        SetDropdownIndex(0);
        CreateCells();
        ApplyChipsSet();
        
    }

    private void Destroy()
    {
        ADropdown.onValueChanged.RemoveAllListeners();
    }

    public void OnDropdownValueChangedHandler(Dropdown target)
    {
        ApplyChipsSet();
    }

    public void SetDropdownIndex(int index)
    {
        ADropdown.value = index;
    }

    private void CreateCells()
    {
        // Centres the grid: startX works out to -(Width-1)/2 steps of CELL_SIZE.x/100, so the 13
        // columns run from -6 to +6 cell widths.
        float startX = -Width * MatchConsts.CELL_SIZE.x / 200f + MatchConsts.CELL_SIZE.x / 200f;
        float startY = -Height * MatchConsts.CELL_SIZE.y / 200f + MatchConsts.CELL_SIZE.y / 200f;

        _cells = new List<List<Cell>>();
        for (int j = 0; j < Height; j++)
        {
            List<Cell> row = new List<Cell>();
            for (int i = 0; i < Width; i++)
            {
                GameObject obj = new GameObject("Cell [" + i + "," + j + "]");

                Vector3 pos = new Vector3(startX + i*MatchConsts.CELL_SIZE.x/100f, startY + j*MatchConsts.CELL_SIZE.y/100f, -1);
                obj.transform.position = pos;
                Cell cell = obj.AddComponent<Cell>();
                cell.Initialize(new BoardPos(i, j));
                // With worldPositionStays false, the position set above becomes the local offset
                // inside ChipsContainer.
                obj.transform.SetParent(ChipsContainer, false);
                var position = new BoardPos {y = j, x = i};
                cell.Initialize(position);
                cell.Visible = true;
                row.Add(cell);
            }
            _cells.Add(row);
        }
    }

    private void ApplyChipsSet()
    {
        int chipsSet = ADropdown.value;
        for (int j = 0; j < Height; j++)
        {
            for (int i = 0; i < Width; i++)
            {
                Cell cell = _cells[j][i];
                GameObject baseTile = cell.BaseTileObject;
                if (baseTile != null)
                {
                    cell.BaseTileObject = null;
                    Destroy(baseTile);
                }
                cell.ChipsSet = chipsSet;
                cell.CreateBasetileObject();
                // Random.Range with ints excludes the upper bound, so the chip comes from columns
                // 0 to CHIPS_TYPES_ON_BOARD - 1 of the chosen set's row.
                cell.ChipType = (ChipType)Consts.CHIPS_SETS[chipsSet, Random.Range(0, Consts.CHIPS_TYPES_ON_BOARD)];
                cell.UpdateChipObject();
                // Only columns 0 to 7, eight of the thirteen, show their chip.
                cell.ChipGameObject.SetActive(i <= 7);
            }
        }
    }

    public void ButtonSaveScreenshotsOnClick()
    {
        // Hiding the button and dropdown keeps them out of the captures. For 3 options, sets 0, 1
        // and 2 are shown and captured at 0, 1 and 2 seconds, and the controls return at 3
        // seconds.
        ButtonSave.SetActive(false);
        ADropdown.gameObject.SetActive(false);
        for (int i = 0; i < ADropdown.options.Count; i++)
        {
            // This per-iteration copy lets each delayed call use its own index.
            int ii = i;
            LeanTween.delayedCall(ii*1f, () =>
            {
                SetDropdownIndex(ii);
                Application.CaptureScreenshot("ChipsSets//ChipsSet_" + ii.ToString() + ".png");
            });
            
        }
        LeanTween.delayedCall(ADropdown.options.Count*1f, () =>
        {
            ButtonSave.SetActive(true);
            ADropdown.gameObject.SetActive(true);
        });
    }
}
