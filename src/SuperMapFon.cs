/*
 * Fills the super-map stats panel for the current level. It sets the level title, shows optional
 * objective rows only when the level has that objective, adds an optional caption after them, then
 * places the gold-tiles row and a required caption last. UpdateStatsList lays rows out with a
 * running y that grows by DY for each visible row, so hidden rows leave no gaps. Each row pairs a
 * caption object at x 0 with a count text at COUNT_TEXTS_X, usually written as done/total.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuperMapFon : MonoBehaviour
{
    /// <summary>
    /// DY is the step between rows; DY2 is the larger step after the optional caption that
    /// separates the optional and required groups.
    /// </summary>
    const float DY = 32.0f;
    const float DY2 = 50.0f;
    const float COUNT_TEXTS_X = 230.0f;

    public RawImage AImage;

    public GameObject RequiredCaption;
    public GameObject GoldTilesCaption;
    public GameObject OptionalCaption;
    public GameObject TreasureChestsCaption;
    public GameObject CaveCaption;
    public GameObject BattleCaption;
    public GameObject BuriedRocksCaption;
    public GameObject CratesAndDirtsCaption;
    public GameObject ChainsCaption;
    public GameObject IronBarsCaption;
    
    public Text GoldTilesCount;
    public Text TreasureChestsCount;
    public Text CaveCount;
    public Text BattleCount;
    public Text BuriedRocksCount;
    public Text CratesAndDirtsCount;
    public Text ChainsCount;
    public Text IronBarsCount;
    public Text LevelText;

    public void UpdateStatsList()
    {
        // Each visible row is placed at the current y, then y grows. With only chains and crates:
        // chains at 0, crates at 32, optional caption at 64, gold tiles at 114, required caption
        // at 146. With no optional rows, gold tiles sit at 0 and the required caption at 32.
        float y = 0;

        MatchLevelData _levelData = Singleton<GameManager>.Instance.Player.MatchBoardData;

        LevelText.text = Localer.GetText("SMB_Level") + Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal;

        // Set by any visible optional row; decides whether the optional caption and its DY2 gap
        // appear.
        bool hasOption = false;

        // Each optional block follows the same pattern. If the total is above zero, it shows both
        // objects, writes cleared/total, places them and advances y. Otherwise it hides both and
        // leaves y unchanged.
        if(_levelData.BadgeStatistic.TotalChains > 0)
        {
            ChainsCount.gameObject.SetActive(true);
            ChainsCaption.SetActive(true);

            ChainsCount.text = _levelData.BadgeStatistic.ClearedChains + "/" + _levelData.BadgeStatistic.TotalChains;

            ChainsCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            ChainsCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY;

            hasOption = true;
        }
        else
        {
            ChainsCount.gameObject.SetActive(false);
            ChainsCaption.SetActive(false);
        }



        if (_levelData.BadgeStatistic.TotalIronBars > 0)
        {
            IronBarsCount.gameObject.SetActive(true);
            IronBarsCaption.SetActive(true);

            IronBarsCount.text = _levelData.BadgeStatistic.ClearedIronBars + "/" + _levelData.BadgeStatistic.TotalIronBars;

            IronBarsCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            IronBarsCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY;

            hasOption = true;
        }
        else
        {
            IronBarsCount.gameObject.SetActive(false);
            IronBarsCaption.SetActive(false);
        }



        if (_levelData.BadgeStatistic.TotalCrates > 0)
        {
            CratesAndDirtsCount.gameObject.SetActive(true);
            CratesAndDirtsCaption.SetActive(true);

            CratesAndDirtsCount.text = _levelData.BadgeStatistic.ClearedCrates + "/" + _levelData.BadgeStatistic.TotalCrates;

            CratesAndDirtsCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            CratesAndDirtsCaption.transform.localPosition = new Vector3(0, y, 0);

            y += DY;

            hasOption = true;
        }
        else
        {
            CratesAndDirtsCount.gameObject.SetActive(false);
            CratesAndDirtsCaption.SetActive(false);
        }




        if (_levelData.BadgeStatistic.ItemsInStonesTotal > 0)
        {
            BuriedRocksCount.gameObject.SetActive(true);
            BuriedRocksCaption.SetActive(true);

            BuriedRocksCount.text = _levelData.BadgeStatistic.ItemsInStonesCollected + "/" + _levelData.BadgeStatistic.ItemsInStonesTotal;

            BuriedRocksCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            BuriedRocksCaption.transform.localPosition = new Vector3(0, y, 0);

            y += DY;

            hasOption = true;
        }
        else
        {
            BuriedRocksCount.gameObject.SetActive(false);
            BuriedRocksCaption.SetActive(false);
        }



        // battle
        string strBattle = string.Empty;

        // The first area with BattleData, in dictionary enumeration order, decides the row: "1/1"
        // if finished, otherwise "0/1". With no battle area, strBattle stays empty and the row is
        // hidden.
        foreach (var pair in _levelData.AreaData)
        {
            if (pair.Value.BattleData != null)
            {
                if(pair.Value.BattleData.Finished)
                {
                    strBattle = "1/1";
                    break;
                }
                else
                {
                    strBattle = "0/1";
                    break;
                }
            }
        }

        if(strBattle != string.Empty)
        {
            BattleCount.gameObject.SetActive(true);
            BattleCaption.SetActive(true);

            BattleCount.text = strBattle;

            BattleCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            BattleCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY;

            hasOption = true;
        }
        else
        {
            BattleCount.gameObject.SetActive(false);
            BattleCaption.SetActive(false);
        }



        //Cave
        string strCave = string.Empty;

        // Same rule for caves, using CaveData.Completed.
        foreach (var pair in _levelData.AreaData)
        {
            if (pair.Value.CaveData != null)
            {
                if (pair.Value.CaveData.Completed)
                {
                    strCave = "1/1";
                    break;
                }
                else
                {
                    strCave = "0/1";
                    break;
                }
            }
        }

        if (strCave != string.Empty)
        {
            CaveCount.gameObject.SetActive(true);
            CaveCaption.SetActive(true);

            CaveCount.text = strCave;

            CaveCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            CaveCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY;

            hasOption = true;
        }
        else
        {
            CaveCount.gameObject.SetActive(false);
            CaveCaption.SetActive(false);
        }




        if (_levelData.BadgeStatistic.TrasureChestsTotal > 0)
        {
            TreasureChestsCount.gameObject.SetActive(true);
            TreasureChestsCaption.SetActive(true);

            TreasureChestsCount.text = _levelData.BadgeStatistic.TrasureChestsOpened + "/" + _levelData.BadgeStatistic.TrasureChestsTotal;

            TreasureChestsCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            TreasureChestsCaption.transform.localPosition = new Vector3(0, y, 0);

            y += DY;

            hasOption = true;
        }
        else
        {
            TreasureChestsCount.gameObject.SetActive(false);
            TreasureChestsCaption.SetActive(false);
        }



        if (hasOption)
        {
            OptionalCaption.SetActive(true);
            OptionalCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY2;
        }
        else
        {
            OptionalCaption.SetActive(false);
        }
        

        // The gold-tiles row is always shown, even when both counts are 0.
        GoldTilesCount.gameObject.SetActive(true);
        GoldTilesCaption.SetActive(true);

        GoldTilesCount.text = _levelData.BadgeStatistic.ClearedLevelTiles + "/" + _levelData.BadgeStatistic.TotalLevelTiles;

        GoldTilesCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
        GoldTilesCaption.transform.localPosition = new Vector3(0, y, 0);
        y += DY;
        
        // Placed last, at the largest y of the panel.
        RequiredCaption.SetActive(true);
        RequiredCaption.transform.localPosition = new Vector3(0, y, 0);
    }
}
