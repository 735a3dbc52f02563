/*
 * Spawns at most one of the first three wind prefabs as a child when it starts, sometimes
 * mirrored. It then keeps that object shown or hidden to match the player's ShowAnimations
 * setting, both at spawn time and whenever OnUpdateAnimationsShowing fires.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generates dust on battle screen
/// </summary>
[SelectionBase]
public class WindGenerator : MonoBehaviour
{
    #region Inspector
    public List<GameObject> WindEffectPrefabs;
    #endregion Inspector

    #region Fields

    GameObject _windObject;

    #endregion Fields

    #region Basic
    void Awake()
    {
        EventManager.OnUpdateAnimationsShowing += OnUpdateAnimationsShowing;
    }
    void OnDestroy()
    {
        EventManager.OnUpdateAnimationsShowing -= OnUpdateAnimationsShowing;
    }

    // Use this for initialization
    void Start ()
    {
        // The integer range gives 0 to 3, so indices 0 to 2 spawn a prefab and 3 spawns nothing.
        int effectIndex = UnityEngine.Random.Range(0, 4);   // 3/4 chance to spawn

        if (effectIndex < 3)    // clouds
        {
            _windObject = Instantiate(WindEffectPrefabs[effectIndex], Vector3.zero, Quaternion.identity, transform);
            _windObject.transform.localPosition = Vector3.zero;

            // flip randomly
            if (UnityEngine.Random.Range(0, 5) == 4)
            {
                _windObject.transform.localScale = new Vector3(-1, 1, 1);

                Vector3 pos = _windObject.transform.position;
                pos.x *= -1;
                _windObject.transform.position = pos;
            }

            OnUpdateAnimationsShowing(null);
        }
    }
    #endregion Basic

    #region Event Listeners

    /// <summary>
    /// Safe to call with null data, which Start does. It also needs the prefab to have an "Effect"
    /// child with a ParticleSystem.
    /// </summary>
    void OnUpdateAnimationsShowing(EventData e)
    {
        if (_windObject != null)
        {
            bool showAnimations = Singleton<GameManager>.Instance.Player.ShowAnimations;
            _windObject.SetActive(showAnimations);

            if (showAnimations)
            {
                _windObject.transform.Find("Effect").GetComponent<ParticleSystem>().Play();
            }
        }
    }

    #endregion Event Listeners
}
