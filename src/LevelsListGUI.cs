/*
 * Builds a grid of buttons at runtime, one per level text asset found in Resources under Levels,
 * numbered from 01 upward. Loading stops at the first missing number, so a gap ends the list. Each
 * button starts its level in the match-3 scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelsListGUI : MonoBehaviour
{
   private Vector2 btnSize = new Vector2(60f, 40f);
   private Vector2 cursor  = new Vector2(0f, 0f);
   private Vector2 margin  = new Vector2(2f, 2f);

   private void Start()
   {
      Font font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;

      int counter = 1;
      TextAsset levelText = null;
      do
      {
         levelText = Resources.Load<TextAsset>("Levels/MV_R" + counter.ToString("D2"));
         if(levelText != null)
         {
            GameObject go = new GameObject();
               go.name         = "LevelBtn_" + counter;
               go.transform.parent = transform;

            RectTransform rt    = go.AddComponent<RectTransform>();
            // Laid out from the top-left using Screen.height: column 2, row 1 gives x 30 + 62·2 =
            // 154 and y Screen.height - 20 - 42.
            rt.position         = new Vector3(btnSize.x / 2 + (btnSize.x + margin.x) * cursor.x, Screen.height - btnSize.y / 2 - (btnSize.y + margin.y) * cursor.y, 0);
            rt.sizeDelta        = btnSize;

            Button btn = go.AddComponent<Button>();
            Image img = go.AddComponent<Image>();
            btn.targetGraphic = img;
            ColorBlock cb = btn.colors;
            cb.highlightedColor = Color.green;
            btn.colors = cb;

            GameObject go2      = new GameObject();
            Text txt            = go2.AddComponent<Text>();
            go2.transform.SetParent(go.transform);
            go2.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 30);
            go2.transform.position = rt.position;
            txt.color           = Color.black;
            txt.font            = font;
            txt.alignment       = TextAnchor.MiddleCenter;
            txt.text            = counter.ToString("D2");

            AddListener(btn, counter);

            cursor.x += 1;
            // Sixteen buttons fill a row before wrapping to the next.
            if (cursor.x == 16.0f)
            {
               cursor.y += 1;
               cursor.x = 0;
            }
         }
         ++counter;
      } while (levelText != null);
         
   }

   /// <summary>
   /// Passing value as a parameter gives each lambda its own copy; capturing counter in the loop
   /// would leave every button with its final value.
   /// </summary>
   void AddListener(Button b, int value)
   {
      b.onClick.AddListener(() => OnLevelClick(value));
   }

   void OnLevelClick(int iLevel)
   {
      GameManager.Instance.Player.RestoreLevelNumberAfterLevelList = 0;
      GameManager.Instance.Player.CurrentLevelNumber = iLevel;
      GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
   }
}
