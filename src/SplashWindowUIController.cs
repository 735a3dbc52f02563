/// <summary>
/// Splash screen: closes by itself after Consts.SPLASH_SCREEN_AUTO_TIME and goes on to the main
/// menu.
/// </summary>
public class SplashWindowUIController : BaseUIController
{
	void Start()
	{
		ReInit();
		if (!Dynamic)
			gameObject.SetActive(false);
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		Invoke("Close", Consts.SPLASH_SCREEN_AUTO_TIME);
		return true;
	}

	void Close()
	{
		Hide();
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
	}
}
