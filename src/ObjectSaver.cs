/*
 * Captures a primitive GameObject's type, material colour, position and name in a serializable
 * form, and turns the stored type string back into a PrimitiveType.
 */
using System;

using UnityEngine;

[Serializable]
public class ObjectSaver
{
    public string objectType;
    public Color color;
    public Vector3 position;

    public string objectName;


    public ObjectSaver()
    {
    }

    public ObjectSaver(GameObject obj, PrimitiveType objectType)
    {
        // Only capsule, cube and cylinder are named; other types leave objectType null.
        switch (objectType)
        {
            case PrimitiveType.Capsule:
                this.objectType = "Capsule";
                break;
            case PrimitiveType.Cube:
                this.objectType = "Cube";
                break;
            case PrimitiveType.Cylinder:
                this.objectType = "Cylinder";
                break;
        }

        this.color = obj.GetComponent<Renderer>().material.color;
        this.position = obj.transform.position;
        this.objectName = obj.name;
    }

    public PrimitiveType GetObjectType()
    {
        switch (this.objectType)
        {
            case "Capsule":
                return PrimitiveType.Capsule;
            case "Cube":
                return PrimitiveType.Cube;
            case "Cylinder":
                return PrimitiveType.Cylinder;
            // Null or unknown strings, including those left by other primitive types, come back as
            // Sphere.
            default:
                return PrimitiveType.Sphere;
        }
    }
}
