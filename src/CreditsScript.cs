/*
 * Plays a credits screen: text scrolls upward once while background sprites cross-fade in a loop,
 * and a click or the end of the scroll returns to the main menu. Timed Invoke calls chain the
 * steps. Locked keeps input off for the first half second and stops a second transition once
 * closing has begun. Reaching the end of the scroll also records the view-entire-credits trophy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CreditsScript : MonoBehaviour {

	public List<Sprite> AvailableSprites;
	public Text AText;
	public Image ImageA;
	public Image ImageB;

	public bool IsCurrentA { get; set; }
	public bool Locked { get; set; }
	public int CurrentImage { get; set; }

	public virtual void InitCredits()
	{
		Locked = true;
		Invoke("Unlock", 0.5f);

		IsCurrentA = true;
		CurrentImage = 0;
		
		Helpers.SetAlpha(ImageB.gameObject, 0f);
		ImageB.sprite = AvailableSprites[CurrentImage];
		ImageA.sprite = AvailableSprites[CurrentImage];
		Invoke("StartText", 0.1f);
	}

	void StartText()
	{
		float h = AText.transform.GetComponent<RectTransform>().sizeDelta.y;
		float y = -(h / 2f) - 384f;
		Vector3 start = new Vector3(0f, y, 0f);
		AText.transform.localPosition = start;
		// The text starts below centre and travels h + 768 units; with h = 1000 it moves from y =
		// -884 to y = 884.
		Vector3 final = new Vector3(0f, y + h + 768f, 0f);
		float timer = h / Consts.CREDITS_SCROLL_SPEED;

		LeanTween.moveLocal(AText.gameObject, final, timer);

		Invoke("CloseCreditsFull", timer);
		Invoke("ChangeImage", Consts.CREDITS_SWITCH_DELAY);
	}

	void Unlock()
	{
		Locked = false;
	}

	protected virtual void UpdateInput()
	{
		if (Input.GetMouseButtonUp(0))
			CloseCredits();
	}

	void CloseCredits()
	{
		if (!Locked)
		{
			Locked = true;
			// Cancelling the pending full close means that leaving early never sets the trophy
			// parameter.
			CancelInvoke("CloseCreditsFull");
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		}
	}

	void CloseCreditsFull()
	{
		if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.ViewEntireCredits].Completed)
			Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.ViewEntireCredits].Param = 1;
		CloseCredits();
	}

	void ChangeImage()
	{
		LeanTween.cancel(ImageA.gameObject);
		LeanTween.cancel(ImageB.gameObject);

		CurrentImage++;
		if (CurrentImage >= AvailableSprites.Count)
			CurrentImage = 0;
        // The two images take turns receiving the new sprite and fading in while the other one
        // fades out.
        if (IsCurrentA) {
			ImageA.sprite = AvailableSprites[CurrentImage];
			ImageA.CrossFadeAlpha (1f, Consts.CREDITS_SWITCH_SPEED, false);
			ImageB.CrossFadeAlpha (0f, Consts.CREDITS_SWITCH_SPEED, false);
        } else {
			ImageB.sprite = AvailableSprites [CurrentImage];
			ImageB.CrossFadeAlpha (1f, Consts.CREDITS_SWITCH_SPEED, false);
			ImageA.CrossFadeAlpha (0f, Consts.CREDITS_SWITCH_SPEED, false);
        }

		IsCurrentA = !IsCurrentA;

		Invoke("ChangeImage", Consts.CREDITS_SWITCH_DELAY);
	}

	// Update is called once per frame
	void Update () 
	{
		if (!Locked)
			UpdateInput();
	}
}
