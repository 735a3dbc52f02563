using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StreamingImageSetter : MonoBehaviour
{
    public Image AImage;
    public string Path = "image";
    public string Extenshion = ".png";
    public bool SetNativeSize = true;
    public bool IgnoreMobile = true;
    
	void Awake()
    {
        // Started on the GameManager singleton, so the load goes on even if this object is
        // disabled, since disabled objects can't run coroutines.
        Singleton<GameManager>.Instance.StartCoroutine(SetImage());
    }

    IEnumerator SetImage()
    {
        if (AImage == null)
        {
            AImage = transform.GetComponent<Image>();
        }

        // Loads from StreamingAssets with a file URL. Path and extension are joined exactly as
        // given, so the extension must include its dot.
        string url = "file://" + Application.streamingAssetsPath + "/" + Path + Extenshion;

        WWW www = new WWW(url);

        yield return www;

        // The pivot is given in pixels, but Sprite.Create expects it normalised from 0 to 1.
        // Setting it to half the width and height puts it well outside the sprite.
        AImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(www.texture.width / 2, www.texture.height / 2));

        if (SetNativeSize)
        {
            AImage.SetNativeSize();
        }

        yield return null;
    }
}
