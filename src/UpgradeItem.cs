/*
 * Animates one slot in an upgrade list: icon, price, bought check mark, highlight and a chain that
 * locks the slot until the player has unchained enough upgrades. Start registers pointer handlers
 * that, only while the slot is enabled, unchained and Normal, highlight it and report clicks and
 * hovers to the grandparent transform through SendMessage. Each slide or fade first sets ItemState
 * to Disabled and restores Normal or Selected in the LeanTween completion callback, so input is
 * ignored while it moves. InitItem must run first, since it sets UpgradeName and _order for the
 * price lookup and the chain check.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UpgradeItem : MonoBehaviour
{
	/// <summary>
	/// Length of a full 0 to 1 fade; HideItem scales it by the current alpha.
	/// </summary>
	private const float SHOW_HIDE_TIME = 0.2f;
	private const float SHOW_HIDE_PRICE_TIME = 0.1f;
	/// <summary>
	/// Scale factor for highlight fades, whose durations grow with the alpha distance to cover.
	/// </summary>
	private const float HIGHLIGHT_TIME = 0.4f;
	/// <summary>
	/// Duration in seconds of each slide to a new x position.
	/// </summary>
	public const float SCROLL_SPEED = 0.25f;
	/// <summary>
	/// Time TryUnchain adds to the delay it returns when it starts an unlock.
	/// </summary>
	public const float UNCHAIN_TIME = 0.5f;

	public Image Highlight;

	public Image Icon;

	public CanvasGroup PriceGroup;
	public Text PriceText;

	public string UpgradeName;

	/// <summary>
	/// Disabled blocks pointer handling; Normal accepts hover and click; Selected is reached only
	/// when SelectItem's price fade completes.
	/// </summary>
	public enum UpgradeItemState
	{
		Disabled = -1,
		Normal,
		Selected
	}

	public UpgradeItemState ItemState = UpgradeItemState.Disabled;

	public GameObject Obj;

	public CanvasGroup Group;

	public GameObject CheckMark;

	public Image Chain;

	/// <summary>
	/// All three pointer handlers return early while this is true.
	/// </summary>
	private bool _chained = false;

	/// <summary>
	/// List position compared with Player.UnchainedUpgrades to decide whether the chain is off.
	/// </summary>
	private int _order;

	private EventTrigger _eventTrigger;

	/// <summary>
	/// Updated even while the item is busy or chained, so the highlight can come back when an
	/// animation or unlock ends under a pointer that is still there.
	/// </summary>
	private bool _isOver = false;

	public bool Upgraded = false;

    public GameObject UnlockParticlePrefab;

	void Start ()
	{
		InitTriggers ();
	}

	public void InitTriggers ()
	{
		// Each call adds a new EventTrigger component; the lookup below runs only if AddComponent
		// gives nothing back.
		_eventTrigger = this.gameObject.AddComponent<EventTrigger> ();

		if (!_eventTrigger) {
			_eventTrigger = this.transform.GetComponent<EventTrigger>();
		}
		if (_eventTrigger.triggers == null) {
			_eventTrigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry> ();
		}

		this.AddEventTrigger (delegate(BaseEventData eventData) {						//	for select mode
			OnDownSelector(eventData);
		}, EventTriggerType.PointerDown);

		this.AddEventTrigger (delegate(BaseEventData eventData) {						// 	for mouse entry in upgrade mode
			OnEnterSelector(eventData);
		}, EventTriggerType.PointerEnter);

		this.AddEventTrigger (delegate(BaseEventData eventData) {						// 	for mouse exit in upgrade mode
			OnExitSelector(eventData);
		}, EventTriggerType.PointerExit);
	}

	/// <summary>
	/// Wraps the action in a TriggerEvent and appends an entry for the event type, so several
	/// handlers share one EventTrigger.
	/// </summary>
	void AddEventTrigger (UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent ();
		trigger.AddListener ((eventData) => action(eventData));

		EventTrigger.Entry entry = new EventTrigger.Entry () {
			callback = trigger,
			eventID = triggerType
		};

		_eventTrigger.triggers.Add (entry);
	}

	private void OnDownSelector(BaseEventData beventData)
	{
		if (!this.enabled) {
			return;
		}
		if (_chained) {
			return;
		}
		if (ItemState == UpgradeItemState.Normal) {
			// Clicks on a Selected item are dropped; only Normal items are reported to the
			// grandparent.
			transform.parent.parent.SendMessage ("OnNormalItemClicked", this);
		}
	}

	private void OnEnterSelector(BaseEventData beventData)
	{
		_isOver = true;
		if (_chained) {
			return;
		}
		if (!this.enabled || ItemState != UpgradeItemState.Normal) {
			return;
		}

		ShowHighlight ();

		transform.parent.parent.SendMessage ("OnNormalItemEnter", this);
	}

	private void OnExitSelector(BaseEventData beventData)
	{
		_isOver = false;
		if (_chained) {
			return;
		}
		if (!this.enabled || ItemState != UpgradeItemState.Normal) {
			return;
		}

		HideHighlight ();
		transform.parent.parent.SendMessage ("OnNormalItemExit");
	}

	public void ChangeIcon(Sprite sprite)
	{
		Icon.sprite = sprite;
	}

	/// <summary>
	/// Resets the slot for a new upgrade: an entry of 1 in Player.Upgrades marks it bought, showing
	/// the check mark and hiding the price. The chain is set without animation: with
	/// UnchainedUpgrades at 3, orders 0 to 2 are unchained and order 3 and up stay chained, and
	/// ChainForce also hides the price.
	/// </summary>
	public void InitItem(string upgradeName, Sprite sprite, int order)
	{
		UpgradeName = upgradeName;
		if (GameManager.Instance.Player.Upgrades [UpgradeName] == 1) {
			CheckMark.SetActive(true);
			Upgraded = true;
			PriceGroup.gameObject.SetActive(false);
		} else {
			CheckMark.SetActive(false);
			Upgraded  = false;
			PriceGroup.gameObject.SetActive(true);
		}
		_order = order;

		Icon.sprite = sprite;
		Obj.SetActive(true);
		HideHighlightForce ();
		Group.alpha = 1;
		PriceText.text = GameManager.Instance.GameData.UpgradesPrices [UpgradeName].ToString ();

		_isOver = false;

		if (GameManager.Instance.Player.UnchainedUpgrades > _order) {
			UnchainForce();
		}
		else {
			ChainForce();
		}
	}

	public void BuyAnimation()
	{
		CheckMark.SetActive(true);
		Upgraded = true;
		PriceGroup.gameObject.SetActive(false);		
	}

	/// <summary>
	/// Fade time scales with the current alpha, so an item at alpha 0.5 fades in 0.1 s; the slide
	/// takes SCROLL_SPEED and then deactivates Obj. The item stays Disabled and non-interactable
	/// until another call restores it.
	/// </summary>
	public void HideItem(float toX)	// hide item to changing class
	{
		GameObject iObj = this.Icon.gameObject;
		ItemState = UpgradeItemState.Disabled;
		this.Group.interactable = false;

		float from = this.Group.alpha;
		float time = SHOW_HIDE_TIME * from;

		LeanTween.cancel (iObj);
		LeanTween.value (iObj, from, 0f, time).setOnUpdate(
			delegate(float val)
			{
				Group.alpha = val;
			}
		);

		LeanTween.cancel (this.Obj);
		LeanTween.moveLocalX(this.Obj, toX, SCROLL_SPEED).setOnComplete(
			delegate { 
				Obj.SetActive(false);
			}
		);
	}

	/// <summary>
	/// Fades out in place over atime and then deactivates Obj; interactable is left as it was.
	/// </summary>
	public void HideItemTemporary(float atime)
	{
		GameObject iObj = this.Icon.gameObject;
		ItemState = UpgradeItemState.Disabled;

		float from = this.Group.alpha;

		LeanTween.cancel (iObj);
		LeanTween.value (iObj, from, 0f, atime).setOnUpdate(
			delegate(float val)
			{
				Group.alpha = val;
			}
		).setOnComplete(
			delegate { 
				Obj.SetActive(false);
			}
		);
	}

	/// <summary>
	/// Reactivates Obj before the fade so it can be seen, then after adelay fades from the current
	/// alpha to 1; completion makes the item Normal and rehighlights it if hovered.
	/// </summary>
	public void ShowItemTemporary(float atime, float adelay)
	{
		Obj.SetActive(true);

		GameObject iObj = this.Icon.gameObject;
		ItemState = UpgradeItemState.Disabled;

		float from = this.Group.alpha;

		LeanTween.cancel (iObj);
		LeanTween.value (iObj, from, 1f, atime).setDelay(adelay).setOnUpdate(
			delegate(float val)
			{
				Group.alpha = val;
			}
		).setOnComplete(
			delegate { 
				ItemState = UpgradeItemState.Normal;
				if (_isOver) { ShowHighlight (); }
			}
		);
	}

	/// <summary>
	/// Starts at fromPos with alpha 0, so the fade always takes the full 0.2 s while the slide to
	/// toX takes SCROLL_SPEED; the highlight comes back at the end only if hovered and unchained.
	/// </summary>
	public void ShowItem(Vector3 fromPos, float toX)	// show item to changing class
	{
		transform.localPosition = fromPos;
		ItemState = UpgradeItemState.Disabled;
		Obj.SetActive (true);

		float from = 0;
		Group.alpha = 0;
		float time = SHOW_HIDE_TIME * (1 - from);

		GameObject iObj = this.Icon.gameObject;
		LeanTween.cancel (iObj);
		LeanTween.value (iObj, from, 1f, time).setOnUpdate(
			delegate(float val)
			{
				Group.alpha = val;
			});

		LeanTween.cancel (this.Obj);
		LeanTween.moveLocalX(this.Obj, toX, SCROLL_SPEED).setOnComplete(
			delegate {
				ItemState = UpgradeItemState.Normal;
				if (_isOver && !_chained) { ShowHighlight (); }
			}
		);
	}

	public void MoveToPos(float toX)
	{
		// Cancelling first stops an earlier slide from competing with this one.
		LeanTween.cancel (this.Obj);
		ItemState = UpgradeItemState.Disabled;
		LeanTween.moveLocalX(this.Obj, toX, SCROLL_SPEED).setOnComplete(
			delegate {
				ItemState = UpgradeItemState.Normal;
			}
		);
	}

	/// <summary>
	/// Fades the highlight to alpha 0.6 over HIGHLIGHT_TIME times (0.6 minus current alpha plus
	/// 0.4): from 0 it takes 0.4 s, from 0.3 it takes 0.28 s.
	/// </summary>
	private void ShowHighlight()
	{
		float to = 0.6f;
		float time = HIGHLIGHT_TIME;

		float from = Highlight.color.a;
		float forTime = HIGHLIGHT_TIME * (to - from + time);

		LeanTween.cancel (Highlight.gameObject);
		LeanTween.value (Highlight.gameObject, from, to, forTime).setOnUpdate(
			delegate(float val)
			{
				Color col = Highlight.color;			
				col.a = val;
				Highlight.color = col;
			}
		);
	}

	/// <summary>
	/// Fades the highlight to alpha 0 over HIGHLIGHT_TIME times (current alpha plus 0.4): from 0.6
	/// it takes 0.4 s, and from 0 it still runs 0.16 s.
	/// </summary>
	public void HideHighlight()
	{
		float to = 0f;
		float time = HIGHLIGHT_TIME;

		float from = Highlight.color.a;
		float forTime = HIGHLIGHT_TIME * (from + time);

		LeanTween.cancel (Highlight.gameObject);
		LeanTween.value (Highlight.gameObject, from, to, forTime).setOnUpdate(
			delegate(float val)
			{
				Color col = Highlight.color;			
				col.a = val;
				Highlight.color = col;
			}
		);
	}

	/// <summary>
	/// Cancelling before setting alpha 0 stops a pending fade from bringing the highlight back.
	/// </summary>
	private void HideHighlightForce()
	{
		LeanTween.cancel (Highlight.gameObject);
		Highlight.color = new Color (1, 1, 1, 0);
	}

	/// <summary>
	/// After adelay the price fades in over 0.1 s while the item slides to toX over atime; it
	/// becomes Selected only when the price fade ends, and any highlight starts fading out at once.
	/// </summary>
	public void SelectItem(float toX, float atime, float adelay)
	{
		ItemState = UpgradeItemState.Disabled;

		GameObject obj = PriceGroup.gameObject;
		obj.SetActive (true);
		LeanTween.cancel (obj);
		PriceGroup.alpha = 0f;
		LeanTween.value (obj, 0f, 1f, SHOW_HIDE_PRICE_TIME).setDelay(adelay).setOnUpdate(
			delegate(float val)
			{
				PriceGroup.alpha = val;
			}
			).setOnComplete(
				delegate {
					ItemState = UpgradeItemState.Selected; 
				}
			);

		HideHighlight ();

		LeanTween.cancel (this.Obj);
		LeanTween.moveLocalX(this.Obj, toX, atime).setDelay(adelay);;
	}

	/// <summary>
	/// After adelay the price fades out from its current alpha while the item slides; completion
	/// returns the item to Normal and deactivates the price object.
	/// </summary>
	public void UnselectItem(float toX, float atime, float adelay)
	{
		ItemState = UpgradeItemState.Disabled;

		GameObject obj = PriceGroup.gameObject;
		LeanTween.cancel (obj);
		LeanTween.value (obj, PriceGroup.alpha, 0f, SHOW_HIDE_PRICE_TIME).setDelay(adelay).setOnUpdate(
			delegate(float val)
			{
				PriceGroup.alpha = val;
			}
		).setOnComplete(
			delegate {
				ItemState = UpgradeItemState.Normal;
				obj.SetActive(false);
			}
		);

		LeanTween.cancel (this.Obj);
		LeanTween.moveLocalX(this.Obj, toX, atime).setDelay(adelay);
	}

	/// <summary>
	/// Ping-pongs the green and blue channels between 1 and 0 with red and alpha held at 1, so the
	/// price flashes between white and red over six loops of 0.1 s.
	/// </summary>
	public void PlayNoMoneyAnimation()
	{
		GameObject obj = this.PriceText.gameObject;
		LeanTween.cancel (obj);
		this.PriceText.color = new Color (1f, 1f, 1f, 1f);
		LeanTween.value (obj, 1f, 0f, SHOW_HIDE_PRICE_TIME)
					.setLoopPingPong()
					.setLoopCount(6)
					.setOnUpdate(delegate(float val){this.PriceText.color = new Color (1f, val, val, 1f);});
	}

	/// <summary>
	/// Starts the unlock only for a chained item whose _order is now below
	/// Player.UnchainedUpgrades, returning delay plus UNCHAIN_TIME, else delay unchanged; feeding
	/// each result into the next item's call staggers unlocks at 0, 0.5, 1.0 s.
	/// </summary>
	public float TryUnchain(float delay)
	{
		if (_chained && GameManager.Instance.Player.UnchainedUpgrades > _order)
		{
			StartCoroutine(Unchain(delay));
			return delay + UNCHAIN_TIME;
		}
		return delay;
	}

	/// <summary>
	/// _chained stays true through the delay and the 1 s pause, so pointer input keeps being
	/// ignored until UnlockEnd.
	/// </summary>
	IEnumerator Unchain(float adelay)
	{
		yield return new WaitForSeconds (adelay);

		// Chain hide
		GameObject obj = Chain.gameObject;

		obj.SetActive(false);

		//FX explosion
		GameObject pObj = Instantiate(UnlockParticlePrefab, Vector3.zero, Quaternion.identity);
		// The effect is parented three levels above the chain, then moved to the chain's world
		// position, and is destroyed after 4 s.
		pObj.transform.SetParent (obj.transform.parent.parent.parent, false);
		Vector3 pos = obj.transform.position;
		pObj.transform.position = pos;
		Destroy(pObj, 4f);
		MusicManager.playSound("chains_upgrades");
		yield return new WaitForSeconds (1f);

		UnlockEnd ();
	}

	/// <summary>
	/// Restores the unlocked look and refreshes the price; if the pointer is already over the item
	/// it highlights and reports an enter, since no new PointerEnter will arrive.
	/// </summary>
	private void UnlockEnd ()
	{
		_chained = false;
		this.PriceGroup.gameObject.SetActive (true);
		this.Highlight.color = new Color (1, 1, 1, 0);
		this.Group.alpha = 1;
		this.Group.interactable = true;
		PriceText.text = GameManager.Instance.GameData.UpgradesPrices [UpgradeName].ToString ();
		ItemState = UpgradeItemState.Normal;
		if (_isOver) { 
			ShowHighlight ();
			transform.parent.parent.SendMessage ("OnNormalItemEnter", this);
		}
	}

	/// <summary>
	/// Unlocks instantly with no effect; the price object is left as it was.
	/// </summary>
	public void UnchainForce()
	{
		ItemState = UpgradeItemState.Normal;
		_chained = false;
		GameObject obj = Chain.gameObject;
		obj.SetActive (false);
		this.Group.interactable = true;
	}

	/// <summary>
	/// Makes the chain image fully opaque and leaves the item Disabled and non-interactable.
	/// </summary>
	public void ChainForce()
	{
		ItemState = UpgradeItemState.Disabled;
		_chained = true;
		Chain.color = new Color (1,1,1,1);
		GameObject cObj = Chain.gameObject;
		cObj.SetActive(true);
		this.PriceGroup.gameObject.SetActive(false);
		this.Group.interactable = false;
	}

}
