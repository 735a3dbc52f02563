/*
 * Fills this object's Text with localized TextId, replacing each {ct} with localized click text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorTextChanger : MonoBehaviour
{
    public string TextId;

	void Start ()
    {
        string text = Localer.GetText(TextId);
        text = text.Replace("{ct}", Localer.GetText("click"));
        transform.GetComponent<Text>().text = text;
    }
}
