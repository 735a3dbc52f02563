/*
 * Adds a prefab, instance and text id for a vertical popup variant.
 */
using UnityEngine;

public class PopupTriggerHeartDock : PopupTrigger 
{
    public Object PopupPrefabVertical;
    public GameObject PopupVertical;

    public string TextIdVertical;
}
