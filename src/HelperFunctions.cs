using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using System.Runtime.CompilerServices;

/// <summary>
/// A helping class with generic functionalities
/// </summary>
public class HelperFunctions : MonoBehaviour
{
    /// <summary>
    /// Gets the current method name
    /// </summary>
    /// <returns>The current method name</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetCurrentMethod()
    {
        StackTrace st = new StackTrace();
        // Frame 0 is this method, so frame 1 is its caller; NoInlining keeps frame 0 present.
        StackFrame sf = st.GetFrame(1);

        return sf.GetMethod().Name;
    }

    /// <summary>
    /// Gets the child game object.
    /// </summary>
    /// <returns>The game object in the gameobject hierarchy if found, null if not found</returns>
    /// <param name="fromGameObject">The parent gameobject</param>
    /// <param name="withName">The game object name to search after</param>
    public static GameObject GetChildGameObject(GameObject fromGameObject, string withName)
    {
        // The list includes fromGameObject itself and skips inactive objects; the first name match
        // wins.
        Transform[] ts = fromGameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.gameObject.name == withName)
                return t.gameObject;
        }

        return null;
    }
}
