/*
 * Puts gem chip objects into the first empty slot in Slots. AttachGem starts the chip at the gem
 * cell's position and tweens it into the slot. AttachGemFromLoad places it directly at the same
 * final position and scale.
 */
using Match3;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PortalSlots : MonoBehaviour {
    public List<GameObject> Slots = new List<GameObject>();

    /// <summary>
    /// A slot is free when it has no children, so each attached chip fills its slot; null is
    /// returned when all are full.
    /// </summary>
    GameObject GetFreeSlot()
    {
        foreach (GameObject slot in Slots)
        {
            if (slot.transform.childCount == 0)
                return slot;
        }
        return null;
    }

    public void AttachGem(Cell gemCell)
    {
        GameObject slot = GetFreeSlot();

        // instantiate chip
        GameObject prefab = MatchAnimFabrik.InstantiateChipObject(gemCell.ChipType, slot);

        var sr = prefab.transform.Find("art").GetComponent<SpriteRenderer>();
        sr.sortingLayerName = "Obstacles_2";
        sr.sortingOrder = 20000;

        var gemPos = gemCell.gameObject.transform.position;
        var slotPos = slot.transform.position;
        // Starts the chip at the gem cell's position, expressed as an offset from the slot.
        prefab.transform.localPosition = gemPos - slotPos;

        // Over one second the chip moves to the final offset used by AttachGemFromLoad and shrinks
        // to 0.6 scale.
        LeanTween.moveLocal(prefab, new Vector3(-0.01f, 0.03f, 0), 1f).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(prefab, new Vector3(0.6f, 0.6f, 0), 1f);
    }

    public void AttachGemFromLoad(ChipType gemType)
    {
        GameObject slot = GetFreeSlot();

        // instantiate chip
        GameObject prefab = MatchAnimFabrik.InstantiateChipObject(gemType, slot);

        var sr = prefab.transform.Find("art").GetComponent<SpriteRenderer>();
        sr.sortingLayerName = "Obstacles_2";
        sr.sortingOrder = 20000;

        // Same final pose as the end of the AttachGem tween, without animation.
        prefab.transform.localPosition = new Vector3(-0.01f, 0.03f, 0);

        prefab.transform.localScale = new Vector3(0.6f, 0.6f, 0);
    }
}
