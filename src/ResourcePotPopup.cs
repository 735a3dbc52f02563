/*
 * A popup shows an inventory item's sprite with a "+count" label that fades in and rises. It then
 * fades the whole popup out and destroys itself about two seconds after StartAnimation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ResourcePotPopup : MonoBehaviour
{
	public Text CounterText;
	public Image PotImage;

	/// <summary>
	/// The label starts transparent so the coroutine can fade it in.
	/// </summary>
	void Start ()
	{
		Color color = CounterText.color;
		color.a = 0;
		CounterText.color = color;
	}

	public void StartAnimation (string itemName, int count)
	{
		GameData.ItemType type = GameData.GetInventoryItemFromString (itemName);
        

		Sprite sprite = Singleton<GameManager>.Instance.ItemSprites[type];
        

		PotImage.sprite = sprite;
		PotImage.SetNativeSize ();
		CounterText.text = string.Format ("+{0}", count);

		StartCoroutine (StartPopupAnimationCoroutine());
	}

	IEnumerator StartPopupAnimationCoroutine ()
	{
		LeanTween.textAlpha (CounterText.GetComponent<RectTransform> (), 1f, 0.5f);
		LeanTween.moveLocalY (CounterText.gameObject, 50f, 1f).setEase (LeanTweenType.easeInOutSine);
		yield return new WaitForSeconds (1f);

		// The root needs a CanvasGroup. The group fades out over 0.5 s, and the object is
		// destroyed 1 s after this point.
		CanvasGroup group = gameObject.GetComponent<CanvasGroup> ();
		LeanTween.value (gameObject, 1.0f, 0f, 0.5f).setOnUpdate ((float val) => group.alpha = val);

		Destroy (gameObject, 1.0f);
	}
}
