/*
 * Applies the configured sorting layer name and order to the trail renderer once, at Start.
 */
using UnityEngine;

public class TrailSortingLayer : MonoBehaviour
{
    public TrailRenderer Trail;
    public string SortingLayerName = string.Empty;
    public int SortingOrder;

    private void Start()
    {
        Trail.sortingLayerName = SortingLayerName;
        Trail.sortingOrder = SortingOrder;
    }
}
