/*
 * Serializable tutorial entry with id, type, X/Y values, arrow flag and alignment.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialData
{
    public string Id;
    public string Type;
    public float X;
    public float Y;
    public bool IsArrow;
    public string Align;
}
