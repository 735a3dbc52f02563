/*
 * Static helpers for the match game: random choice of instant charge items, mapping between those
 * items and power-ups, a point-in-rectangle test, LeanTween alpha fades, and a percent chance
 * roll. GetNeededInstaCharges reads the player's power-up state and counters from the GameManager
 * singleton and converts each qualifying power-up through GetInstaForPowerUp, while
 * GetPowerUpForInsta maps the other way. The only state kept between calls is the random generator
 * used by GetChance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MatchHelperTools : MonoBehaviour
{
  public static GameData.ItemType GetRandomInstaCharger()
  {
    List<GameData.ItemType> Types = new List<GameData.ItemType>();
    Types.Add(GameData.ItemType.Insta_jump);
    Types.Add(GameData.ItemType.Insta_bomb);
    Types.Add(GameData.ItemType.Insta_fire);
    Types.Add(GameData.ItemType.Insta_lightning);
    Types.Add(GameData.ItemType.Insta_morningstar);
    Types.Add(GameData.ItemType.Insta_tornado);

    // With integer arguments Range excludes the upper bound, so the index runs from 0 to 5 and
    // each of the six items is equally likely.
    return Types[UnityEngine.Random.Range(0, Types.Count)];
  }
  
  public static List<GameData.ItemType> GetNeededInstaCharges()
  {
    List<GameData.ItemType> Types = new List<GameData.ItemType>();

    foreach (var VARIABLE in Singleton<GameManager>.Instance.Player.PowerUpsState)
    {
      // A state of zero or more is treated as unlocked, the same test IsAnyPowerupUnlocked uses.
      // Of those, only power-ups with a counter below 3 add an item.
      if (VARIABLE.Value >= 0)
      {
        if (Singleton<GameManager>.Instance.Player.PowerUpCounter[VARIABLE.Key] < 3)
        {
          Types.Add(GetInstaForPowerUp(VARIABLE.Key));
        }
      }
    }
    return Types;
  }

  public static GameData.ItemType GetInstaForPowerUp(GameData.PowerUpType powerup)
  {
    if (powerup == GameData.PowerUpType.Boots)
      return GameData.ItemType.Insta_jump;
    
    if (powerup == GameData.PowerUpType.Bomb)
      return GameData.ItemType.Insta_bomb;
    
    if (powerup == GameData.PowerUpType.Fire)
      return GameData.ItemType.Insta_fire;
    
    if (powerup == GameData.PowerUpType.Lightning)
      return GameData.ItemType.Insta_lightning;
    
    if (powerup == GameData.PowerUpType.Morningstar)
      return GameData.ItemType.Insta_morningstar;
    
    if (powerup == GameData.PowerUpType.Tornado)
      return GameData.ItemType.Insta_tornado;
    
    // Any power-up without an instant counterpart, including None, maps to ItemType.None.
    return GameData.ItemType.None;
    
  }
  
  public static GameData.PowerUpType GetPowerUpForInsta(GameData.ItemType insta)
  {
    if (insta == GameData.ItemType.Insta_jump)
      return GameData.PowerUpType.Boots;
    
    if (insta == GameData.ItemType.Insta_bomb)
      return GameData.PowerUpType.Bomb;
    
    if (insta == GameData.ItemType.Insta_fire)
      return GameData.PowerUpType.Fire;
    
    if (insta == GameData.ItemType.Insta_lightning)
      return GameData.PowerUpType.Lightning;
    
    if (insta == GameData.ItemType.Insta_morningstar)
      return GameData.PowerUpType.Morningstar;
    
    if (insta == GameData.ItemType.Insta_tornado)
      return GameData.PowerUpType.Tornado;
    
    return GameData.PowerUpType.None;
  }
  
  /// <summary>
  /// The rect holds min x in x, min y in y, max x in z and max y in w, with inclusive bounds. For
  /// example, rect (0,0,4,2) contains (4,2) but not (5,2).
  /// </summary>
  public static bool IsPointInRect(BoardPos point, Vector4 rect)
  {
    return point.x >= rect.x && point.x <= rect.z &&
           point.y >= rect.y && point.y <= rect.w;
  }

  public static LTDescr FadeInCanvasGroup(CanvasGroup group, float time = 1)
  {
    // The tween starts from the group's current alpha, so a partly faded group continues from
    // where it is. The returned descriptor lets callers chain further options.
    return LeanTween.value(group.gameObject, group.alpha, 1f, time).setOnUpdate((float val) =>
    {
      group.alpha = val;
    });
  }
  
  public static LTDescr FadeOutCanvasGroup(CanvasGroup group, float time = 1)
  {
    return LeanTween.value(group.gameObject, group.alpha, 0f, time).setOnUpdate((float val) =>
    {
      group.alpha = val;
    });
  }

  public static void LeanTweenAlphaRecursive(GameObject obj, float alpha, float time)
  {
    // The object gets its own tween, then every descendant does depth-first, all with the same
    // target and duration.
    LeanTween.alpha(obj, alpha, time);
    foreach(Transform t in obj.transform)
      LeanTweenAlphaRecursive(t.gameObject, alpha, time);
  }
  
  public static bool IsAnyPowerupUnlocked()
  {
    foreach (var s in Singleton<GameManager>.Instance.Settings.User.PowerUpsState)
    {
      if (s.Value >= 0)
        return true;
    }

    return false;
  }

  /// <summary>
  /// Created once, at class initialization, and reused by every GetChance call.
  /// </summary>
  private static readonly System.Random sharedRandom = new System.Random();

  public static bool GetChance(int percent)
  {
     // Dividing by 100.0 avoids integer division. For example, 30 gives 0.3, and NextDouble in
     // [0,1) falls below that about 30% of the time. Zero or less never succeeds, and 100 or more
     // always does.
     double num = percent/100.0; 
     return sharedRandom.NextDouble() < num;
  }
}
