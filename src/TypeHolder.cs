/*
 * Stores a primitive type on a GameObject for other code to read.
 */
using UnityEngine;

public class TypeHolder : MonoBehaviour
{
    public PrimitiveType type;
}
