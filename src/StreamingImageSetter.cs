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

        // Loads from StreamingAssets with a file URL, unless the platform path already carries a scheme.
        // Path and extension are joined exactly as given, so the extension must include its dot.
        string url = (Application.streamingAssetsPath.Contains("://") ? "" : "file://") + Application.streamingAssetsPath + "/" + Path + Extenshion;

        WWW www = new WWW(url);

        yield return www;

        // The pivot is normalised from 0 to 1, as Sprite.Create expects.
        // Setting it to half on each axis puts it at the centre of the sprite.
        AImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));

        if (SetNativeSize)
        {
            AImage.SetNativeSize();
        }

        yield return null;
    }
}
