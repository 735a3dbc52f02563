/*
 * Runs an outro sequence of three localized text pages, each with a matching voice clip, over a
 * dark overlay. Play shows the overlay and starts the music and the first page. Each
 * ButtonOkOnClick advances _state, fading in the second group on page two. On the third click it
 * calls Hide on the parent's OutroUIController and raises an event that opens a confirm window.
 */
using UnityEngine;
using UnityEngine.UI;

public class Outro : MonoBehaviour
{
    public GameObject Shadow { get; set; }
    public CanvasGroup Group_0;
	public CanvasGroup Group_1;
	public CanvasGroup Group_text;

  	public Text AText;
  	public GameObject ShadowPrefab;

	public AudioSource ASource;
  	
    int _state;

	public void Play()
	{
		ShowShadow ();
        _state = 0;

		MusicManager.PlayTrack("Track_9", 2f);
		ASource.volume =  Singleton<GameManager>.Instance.Settings.User.SoundVolume;
		// Music is only turned down to the intro level, never up when the user's setting is
		// already at or below it.
		if(Consts.INTRO_MUSIC_VOLUME < Singleton<GameManager>.Instance.Settings.User.MusicVolume)
			MusicManager.setMusicVolume(Consts.INTRO_MUSIC_VOLUME, 1f);

		Group_text.alpha = 1f;
		Group_0.alpha = 1f;
		Group_1.alpha = 0f;
		AText.text = Localer.GetText("outro_0");

		LeanTween.delayedCall(AText.gameObject, 0.5f, ()=>{
			ASource.clip = MusicManager.GetSound("outro_0");
			ASource.Play();
		});
	}

	void ChangeVolumeForce()
	{
			MusicManager.setMusicVolume(Consts.INTRO_MUSIC_VOLUME, 0f);
	}

	void ChangeText(string id)
	{
		GameObject gObj = AText.gameObject;
		LeanTween.cancel(gObj);
		float t = 0.5f;
		// Fade-out time scales with the current alpha: at alpha 0.4 it lasts 0.2 seconds, and
		// fully hidden text swaps at once.
		t *= Group_text.alpha;
		Helpers.FadeOutCanvasGroup(gObj, Group_text, t, false);

		LeanTween.delayedCall(gObj, t, ()=>{
			LeanTween.cancel(gObj);
			AText.text = Localer.GetText(id);			
			Helpers.FadeInCanvasGroup(gObj, Group_text, 0.5f, false);
			
			ASource.clip = MusicManager.GetSound(id);
			ASource.Play();
		});
	}

    public void ButtonOkOnClick()
    {
        _state++;
        if (_state == 3)
            Close();
        else if (_state == 1)
        {
			Helpers.FadeInCanvasGroup(Group_1.gameObject, Group_1, 1f, false);
        	ChangeText("outro_1");
        }
		else if (_state == 2)
        {
			ChangeText("outro_2");
		}
    }

    void Close()
    {
        OutroUIController controller = transform.parent.GetComponent<OutroUIController>();
        controller.Hide();

        EventData ed = new EventData("OnOpenFormNeededEvent");
        ed.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        ed.Data["type"] = "final_200";
        ed.Data["parameter"] = string.Empty;
        // The overlay created in Play goes along with the event data.
        ed.Data["shadow"] = Shadow;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(ed);
    }

    void ShowShadow()
    {
        Transform parent = transform.parent.parent;
        Shadow = Instantiate<GameObject>(ShadowPrefab);
        Shadow.name = "outro_shadow";
        Shadow.transform.SetParent(parent, false);
        // Placing it last among its siblings under the grandparent draws it above them.
        Shadow.transform.SetAsLastSibling();
        Shadow.transform.localScale = Vector3.one;
        CanvasGroup group = Shadow.GetComponent<CanvasGroup>();
        group.alpha = 0f;
        Helpers.FadeInCanvasGroup(Shadow, group, 0.5f, false);
    }
}
