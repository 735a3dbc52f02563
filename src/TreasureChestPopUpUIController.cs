/*
 * Popup offering to open a treasure chest with a silver or gold key from the player's inventory. A
 * show event picks the key type from the chest's type, stores the fly target and flip flag, and
 * places the popup; Show enables the button only when the player holds at least one such key and
 * builds or reuses an icon and a count label. Pressing the button hides the popup, raises a
 * key-used event, flies a key image from the inventory button to the chest and raises an
 * add-to-bag event timed to the flight. Event subscriptions made in Awake are removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TreasureChestPopUpUIController : BasePopUpController
{	
	int _chestId;
	int _keysCount;
	string _itemName;
	GameData.ItemType _itemType;
	GameObject _iconItem;
	GameObject _labelItem;
	GameObject _buttonOk;
	
	private Vector3 _iconItemPos = new Vector3(-100f, 0f, 0f);
	private Vector3 _iconLabelPos = new Vector3(50f, 28f, 0f);

	private Vector3 _finalPos;
	private bool _flipped;

	GameObject _btnInventory;
	
	private void Start ()
	{
		MouseOutside = true;

		ReInit();

		gameObject.SetActive (false);
	}

	private void Update ()
	{
		UpdateInput();
	}
	
	public void TCButtonOkOnClick()
	{
		Hide ();
		// _keysCount is set by Show; with zero keys the button is already non-interactable.
		if(_keysCount > 0)
		{
			EventData data = new EventData("OnChestKeyUsedEvent");
			data.Data["chestId"] = _chestId;
			
			// With no bomb powerups, a roll of 1 to 100 (the upper bound of Random.Range is
			// exclusive) at or below the chance constant swaps the item type; a constant of 20
			// gives 20 in 100. The swapped type is kept in _itemType, so flayTreasure sees it too.
			if(Singleton<GameManager>.Instance.Player.PowerUpCounter[GameData.PowerUpType.Bomb] == 0){
				if(Random.Range(1, 101) <= Consts.CHANCE_TO_PUT_BOMN_INTO_CHEST){
					_itemType = GameData.ItemType.Insta_bomb;
				}
			}
			data.Data["itemType"] = (int)_itemType;
			Singleton<GameManager>.Instance.EventManager.CallOnChestKeyUsedEvent(data); 
			flayTreasure();
		}
	}
	
	public override void Show(Vector3 pos)
	{
	    gameObject.SetActive(true);

		// The button is reset to interactable and full text alpha before the key check decides the
		// final state.
		Text buttonText = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<Text>();
		Color buttonTextColor = buttonText.color;
		var button = _buttonOk.GetComponent<Button>();
		button.interactable = true;
		buttonTextColor.a = 1f;
		buttonText.color = buttonTextColor;
		// keyImage
		_buttonOk.transform.Find("KeyImage").GetComponent<CanvasGroup>().alpha = 0f;
		// text update
		_buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");

		// key
		if(Singleton<GameManager>.Instance.Player.InventoryItems.ContainsKey(_itemType) && Singleton<GameManager>.Instance.Player.InventoryItems[_itemType] > 0){
			// The count is stored for the label and for the click handler.
			_keysCount = Singleton<GameManager>.Instance.Player.InventoryItems[_itemType];
			button.interactable = true;
			buttonTextColor.a = 1f;
		} else {
			_keysCount = 0;
			// Without keys the button is disabled and its text drawn at half alpha.
			button.interactable = false;
			buttonTextColor.a = 0.5f;
		}
		buttonText.color = buttonTextColor;

		// The icon and label are built after _keysCount is set so the label shows the current
		// count.
		addIconImage(_iconItemPos);
		addIconLabel(_iconLabelPos);
		
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
	}
	
	/// <summary>
	/// Creates the label once as a child of the popup and reuses it later; the text is the
	/// localised "popup_" + item name followed by the key count.
	/// </summary>
	private void addIconLabel(Vector3 pos)
	{
		RectTransform rectTransform;
		Text text;
		if(_labelItem == null)
		{
			_labelItem = new GameObject();
			_labelItem.name = "labrlItem";
			_labelItem.transform.parent = gameObject.transform;
			rectTransform = _labelItem.AddComponent<RectTransform>();	
			text = _labelItem.AddComponent<Text>();
			text.font = (Font)Resources.Load ("Fonts/MinionPro-Bold");
			text.fontSize = 26;
			text.alignment = TextAnchor.MiddleCenter;
			text.color = UIConsts.MATCH_POPUP_TEXT_COLOR;
		}
		else
		{
			rectTransform = _labelItem.GetComponent<RectTransform>();
			text = _labelItem.GetComponent<Text>();
		}
		
		// Anchors and pivot sit at the parent's centre, so the final position is an offset from
		// the popup centre.
		rectTransform.anchoredPosition3D = new Vector3(0f, 0f, 0f);
		rectTransform.pivot = new Vector2(0.5f, 0.5f);
		rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		rectTransform.sizeDelta = new Vector2(200f, 50f);
		rectTransform.anchoredPosition3D = pos;
		
		text.text = Localer.GetText("popup_" + _itemName) + " " + _keysCount.ToString();
		
		text.transform.localScale = new Vector3(1f, 1f, 1f);
	}
	
	/// <summary>
	/// Creates the icon once and reuses it; the sprite is found by turning the item name back into
	/// an item type.
	/// </summary>
	private void addIconImage(Vector3 pos)
	{
		RectTransform rectTransform;
		Image image;
		if(_iconItem == null)
		{
			_iconItem = new GameObject();
			_iconItem.name = "iconItem";
			_iconItem.transform.parent = gameObject.transform;
			rectTransform = _iconItem.AddComponent<RectTransform>();	
			image = _iconItem.AddComponent<Image>();
		}
		else
		{
			rectTransform = _iconItem.GetComponent<RectTransform>();
			image = _iconItem.GetComponent<Image>();	
		}

		// Size is zeroed below and then SetNativeSize gives the icon its sprite's pixel size.
		GameData.ItemType itemType = GameData.GetInventoryItemFromString(_itemName);
		image.sprite = Singleton<GameManager>.Instance.ItemSprites[itemType];
		
		rectTransform.anchoredPosition3D = new Vector3(0f, 0f, 0f);
		rectTransform.pivot = new Vector2(0.5f, 0.5f);
		rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		rectTransform.sizeDelta = new Vector2(0f, 0f);
		rectTransform.anchoredPosition3D = pos;
		
		image.SetNativeSize();
		image.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public override void Hide ()
	{
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		gameObject.SetActive (false);
	}

	private void OnShowTreasureChestPopupEvent (EventData e)
	{
		// A silver chest type gives the silver key; every other chest type gives the gold key.
		_chestId = (int)e.Data["chestId"];
		TreasureChestType tt = Singleton<GameManager>.Instance.Player.MatchBoardData.TreasureChestsData[_chestId].Type;
		_itemType = (tt == TreasureChestType.TCT_ItemSilver) ? GameData.ItemType.silver_treasure_chest_key : GameData.ItemType.gold_treasure_chest_key;
		_itemName = GameData.GetStringFromInventoryItem(_itemType);
		// The position values must be boxed floats; a boxed int would fail these unboxing casts.
		_finalPos = new Vector3((float)e.Data["finalX"], (float)e.Data["finalY"], 0f);
		_flipped = (bool)e.Data["flipped"];
		Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0f);

		pos = UiCorrect(pos);

		Show(pos);
	}

	private void OnHideTreasureChestPopupEvent (EventData e)
	{
		Hide();
	}
	
	/// <summary>
	/// The popup takes the size of its background child, and the inventory button is found through
	/// the sibling menu; _chestId is reset to -1 after the base ReInit.
	/// </summary>
	public override void ReInit()
	{
		FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "TreasureChestPopUpFon");
		
		GetComponent<RectTransform>().sizeDelta = FonGameObject.GetComponent<RectTransform>().sizeDelta;

		_btnInventory = transform.parent.Find("match_3_main_menu").transform.Find("ButtonInventory").gameObject;

		base.ReInit();

		_chestId = -1;
		
		_buttonOk = HelperFunctions.GetChildGameObject(gameObject, "TCButtonOk");
	}

	/// <summary>
	/// The key flies from the inventory button's local position to the stored target; when flipped,
	/// the x offset is mirrored and the image rotated 180 degrees about y.
	/// </summary>
	private void flayTreasure()
	{
		Vector3 startPos = _btnInventory.transform.localPosition;
		Vector3 finalPos = LocalToFixed(_finalPos);
		
		GameObject currentTreasureImage = addTreasureImage(startPos);
		// Silver uses (44, -26) and every other type (49, -21); an unflipped silver key lands at
		// target + (44, -26).
		float xOffset = _itemType == GameData.ItemType.silver_treasure_chest_key ? 44.0f : 49.0f;
		float yOffset = _itemType == GameData.ItemType.silver_treasure_chest_key ? -26.0f : -21.0f;
		if(_flipped)
		{
			finalPos += new Vector3(-xOffset, yOffset, 0f);
			currentTreasureImage.transform.Rotate(new Vector3(0f, 1f, 0f), 180f);
			
		}
		else
		{
			finalPos += new Vector3(xOffset, yOffset, 0f);
		}

		// On arrival the animator is rebound and the gold or silver rotation clip played, then the
		// image is destroyed after 3 seconds.
		LeanTween.value(currentTreasureImage, startPos, finalPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
			.setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
			.setDelay (UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
			.setOnUpdate(delegate (Vector3 val) {currentTreasureImage.GetComponent<RectTransform>().anchoredPosition3D = val; })
			.setOnComplete(delegate () {
            currentTreasureImage.GetComponent<Animator>().Rebind();
            if(_itemType == GameData.ItemType.gold_treasure_chest_key){
              currentTreasureImage.GetComponent<Animator>().Play("GoldKeyRotation");
            } else {
              currentTreasureImage.GetComponent<Animator>().Play("SilverKeyRotation");
            }
            Destroy(currentTreasureImage, 3.0f);
        });

		EventData e = new EventData("OnNeedAddItemToBagEvent");
		// The time equals delay plus flight time, so the bag update lines up with the key's
		// arrival.
		e.Data ["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME;
		Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(e);
	}

	private GameObject addTreasureImage(Vector3 pos)
	{
		// The image is parented to the popup's parent because Hide has already deactivated the
		// popup, and children of an inactive object are not drawn.
		GameObject curImage = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Match3/ObstaclesAnims/keyRotation"));
		curImage.name = "_iconTreasure";
		curImage.transform.parent = gameObject.transform.parent.transform;
		RectTransform rectTransform = curImage.AddComponent<RectTransform>();
		Image image = curImage.AddComponent<Image>();
		
		if(_itemType == GameData.ItemType.gold_treasure_chest_key)
		  image.sprite = Resources.Load<Sprite>("art/match3/obstacles_animations/TC_Gold_Key");
		else
		   image.sprite = Resources.Load<Sprite>("art/match3/obstacles_animations/TC_Silver_Key");

		rectTransform.anchoredPosition3D = new Vector3(0f, 0f, 0f);
		rectTransform.pivot = new Vector2(0.5f, 0.5f);
		rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		rectTransform.sizeDelta = new Vector2(0f, 0f);
		rectTransform.anchoredPosition3D = pos;
		
		image.SetNativeSize();
		image.transform.localScale = new Vector3(1f, 1f, 1f);

		// A 5-second destroy timer removes the image even if the tween never completes.
		Destroy(curImage, 5.0f);

		return curImage;
	}
	
	private void Awake () 
	{
		// Subscribing in Awake keeps the handlers live after Start deactivates the object, so show
		// events can still reach it.
		EventManager.OnShowTreasureChestPopupEvent += OnShowTreasureChestPopupEvent;
		EventManager.OnHideTreasureChestPopupEvent += OnHideTreasureChestPopupEvent;
	}
	
	private void OnDestroy ()
	{
		EventManager.OnShowTreasureChestPopupEvent -= OnShowTreasureChestPopupEvent;
		EventManager.OnHideTreasureChestPopupEvent -= OnHideTreasureChestPopupEvent;
	}
	
	
	/// <summary>
	/// Returns the position unchanged.
	/// </summary>
	Vector3 LocalToFixed(Vector3 pos)
	{
		return pos;
	}
}
