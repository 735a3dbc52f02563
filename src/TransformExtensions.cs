/*
 * Gives a transform's GameObject and every descendant the same layer, depth first, one child level
 * per call.
 */
using UnityEngine;

public static class TransformExtensions
{
    //РЕКУРСИЯ!
    public static void SetLayer(this Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans)
        {
            SetLayer(child, layer);
        }   
    }
}
