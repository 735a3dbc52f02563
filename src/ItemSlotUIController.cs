/*
 * Runs one shop slot. InitItemSlot must run first: it finds the buy button and best-deal badge,
 * sorts the item type into a reward category by enum range, and reads amount, cost and best-deal
 * flag from the game data table for that type. It then fills the slot's images and texts, and
 * finishes with UpdateAmounts and ReInit. UpdateAmounts enables or disables the buy button by
 * comparing the cost with the user's global gold. ButtonBuyOnClick credits the reward to the user
 * settings by category and launches a flying icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ItemSlotUIController : MonoBehaviour {
	/// <summary>
	/// Reward categories. None stays set when the item type falls in no range, and then a purchase
	/// only plays the sound and logs.
	/// </summary>
	private enum ShopRewardType
	{
		None,
		Gold,
		Pheather,
		Key,
		Token,
		Ticket,
	}
	private GameData.ShopItemType _shopItemType;
	private ShopRewardType _rewardType = ShopRewardType.None;
	private int _rewardAmount;
	private float _rewardCost;
	
	/// <summary>
	/// Parallel lists. Entry i of IconsNames is matched against the item type's enum name and
	/// selects entry i of AmountIcons and of DescrIcons.
	/// </summary>
	public List<string> IconsNames;
	public List<Sprite> AmountIcons;
	public List<Sprite> DescrIcons;

	private UIButton _button;

	private GameObject _bestDeal;

	public GameData.ShopItemType GetItemType()
	{
		return _shopItemType;
	}

	public void InitItemSlot(GameData.ShopItemType shopItemType)
	{
		GameObject buttonBuy = HelperFunctions.GetChildGameObject (gameObject, "ButtonBuy");
		_button = buttonBuy.GetComponent<UIButton> ();
		_bestDeal = HelperFunctions.GetChildGameObject (gameObject, "BestDeal");
		_shopItemType = shopItemType;

		// The range tests are inclusive and depend on the declaration order of ShopItemType. The
		// first matching branch wins.
		if(_shopItemType >= GameData.ShopItemType.BagOfGold && _shopItemType <= GameData.ShopItemType.StorehouseOfGold)
		{
			_rewardType = ShopRewardType.Gold;
		}
		else if(_shopItemType >= GameData.ShopItemType.PhoenixFeather && _shopItemType <= GameData.ShopItemType.PhoenixFeathers9)
		{
			_rewardType = ShopRewardType.Pheather;
		}
		else if(_shopItemType == GameData.ShopItemType.GoldChestKey)
		{
			_rewardType = ShopRewardType.Key;
		}
		else if(_shopItemType >= GameData.ShopItemType.SlotToken && _shopItemType <= GameData.ShopItemType.SlotTokens10)
		{
			_rewardType = ShopRewardType.Token;
		}
		else if(_shopItemType >= GameData.ShopItemType.TradeTicket && _shopItemType <= GameData.ShopItemType.TradeTickets10)
		{
			_rewardType = ShopRewardType.Ticket;
		}
		ShopItemData shopItemData = Singleton<GameManager>.Instance.GameData.XMLshopItemsData[_shopItemType];

		_rewardAmount = shopItemData.Amount;
		_rewardCost = shopItemData.Cost;

		// The badge is only ever hidden here, never reactivated.
		if (!shopItemData.BestDeal) 
		{
			_bestDeal.SetActive(false);
		}

		// An item type with no matching name in IconsNames gets a null sprite.
		transform.Find ("AmountImage").GetComponent<Image> ().sprite = GetAmountSprite(_shopItemType.ToString());
		transform.Find ("DescriptionImage").GetComponent<Image> ().sprite = GetDescrSprite(_shopItemType.ToString());
		transform.Find ("DescriptionImage").GetComponent<Image> ().SetNativeSize();
		// UpdateAmounts immediately rewrites this text with an "x" prefix, for example "x5".
		transform.Find ("AmountText").GetComponent<Text> ().text = shopItemData.Amount.ToString ();

		// A "$" cost type shows stone and wood values in place of the cost text and hides the gold
		// bar price. Any other type does the reverse.
		if (shopItemData.CostType == "$") 
		{
			transform.Find("CostText").gameObject.SetActive(false);
			
			Text stoneText = transform.Find("StoneText").GetComponent<Text>();
			stoneText.text = shopItemData.Stone.ToString();
			
			Text woodText = transform.Find("WoodText").GetComponent<Text>();
			woodText.text = shopItemData.Wood.ToString();
			
			transform.Find("GoldBarPrice").gameObject.SetActive(false);
		} 
		else 
		{
			transform.Find("CostText").GetComponent<Text>().text = shopItemData.Cost.ToString();
			transform.Find("StoneIcon").gameObject.SetActive(false);
			transform.Find("WoodIcon").gameObject.SetActive(false);
			transform.Find("WoodText").gameObject.SetActive(false);
			transform.Find("StoneText").gameObject.SetActive(false);


			// A one-digit cost, such as 5, shifts the gold bar icon 10 units right from its
			// current local position.
			if (shopItemData.Cost < 10)
			{
				var pos = transform.Find("GoldBarPrice").localPosition;
				pos.x += 10;
				transform.Find("GoldBarPrice").localPosition = pos;
			}
		}

		UpdateAmounts ();
		ReInit ();
	}

	public void UpdateAmounts()
	{
		ShopItemData shopItemData = Singleton<GameManager>.Instance.GameData.XMLshopItemsData[_shopItemType];
		transform.Find ("AmountText").GetComponent<Text> ().text = "x" + shopItemData.Amount.ToString ();
		
		// For "$" items the flag is fixed at true, so the button is enabled.
		if (shopItemData.CostType == "$") 
		{
			
			bool bEnough = true;
			if (!bEnough)
			{
				DisableButton();
			}
			else
			{
				EnableButton();
			}
		} 
		else if (shopItemData.Cost > Singleton<GameManager>.Instance.Settings.User.GetGoldCountGlobal())
		{
			// The button is disabled only when the cost exceeds current gold. A cost of 50 with 40
			// gold disables it, while 40 with 40 enables it.
			DisableButton();
		}
		else
		{
			EnableButton();
		}
	}
	
	/// <summary>
	/// Requires a CanvasGroup on the button. Half alpha and no interaction grey it out, and the
	/// cost turns red. EnableButton undoes all three.
	/// </summary>
	private void DisableButton()
	{
		_button.Disable ();
		var cg = _button.GetComponent<CanvasGroup>();
		cg.alpha = 0.5f;
		cg.interactable = false;
		transform.Find("CostText").GetComponent<Text>().color = Color.red;
	}
	
	private void EnableButton()
	{
		_button.Enable ();
		var cg = _button.GetComponent<CanvasGroup>();
		cg.alpha = 1f;
		cg.interactable = true;
		transform.Find("CostText").GetComponent<Text>().color = new Color(0.196f, 0.196f, 0.196f);
	}

	/// <summary>
	/// Linear search by name, where the first match wins. Returns null when no name matches, and
	/// AmountIcons must be at least as long as the matched index.
	/// </summary>
	private Sprite GetAmountSprite(string str)
	{
		for(int i = 0; i < IconsNames.Count; i++)
		{
			if(IconsNames[i].ToString() == str)
			{
				return AmountIcons[i];
			}
		}
		return null;
	}
	
	private Sprite GetDescrSprite(string str)
	{
		for(int i = 0; i < IconsNames.Count; i++)
		{
			if(IconsNames[i].ToString() == str)
			{
				return DescrIcons[i];
			}
		}
		return null;
	}

	/// <summary>
	/// No gold check happens here. Gold packs add the amount without deducting _rewardCost, and
	/// they animate only on the map or main menu. Every other category always animates, deducts the
	/// cost and adds the amount.
	/// </summary>
	public void ButtonBuyOnClick()
	{
		MusicManager.playSound("buy_item_from_shop");

		Debug.Log ("Buy_Item " + _rewardType.ToString() + "    " + _rewardAmount.ToString() + "    " + _rewardCost.ToString());
		if(_rewardType == ShopRewardType.Gold)
		{
			if(Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAP || 
				Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAINMENU)
				CollectRewardAnim(ShopRewardType.Gold);
			Singleton<GameManager>.Instance.Settings.User.AddGoldGlobal(_rewardAmount, false);
		}
		else if(_rewardType == ShopRewardType.Pheather)
		{
			CollectRewardAnim(ShopRewardType.Pheather);
			// The cast truncates a fractional cost, so 2.9 deducts 2.
			Singleton<GameManager>.Instance.Settings.User.RemoveGoldGlobal((int)_rewardCost);
			Singleton<GameManager>.Instance.Settings.User.Feathers += _rewardAmount;
		}
		else if(_rewardType == ShopRewardType.Key)
		{
			CollectRewardAnim(ShopRewardType.Key);
			Singleton<GameManager>.Instance.Settings.User.RemoveGoldGlobal((int)_rewardCost);
			Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key, _rewardAmount);
		}
		else if(_rewardType == ShopRewardType.Token)
		{
			CollectRewardAnim(ShopRewardType.Token);
			Singleton<GameManager>.Instance.Settings.User.RemoveGoldGlobal((int)_rewardCost);
			Singleton<GameManager>.Instance.Settings.User.SlotTokens += _rewardAmount;
		}
		else if(_rewardType == ShopRewardType.Ticket)
		{
			CollectRewardAnim(ShopRewardType.Ticket);
			Singleton<GameManager>.Instance.Settings.User.RemoveGoldGlobal((int)_rewardCost);
			Singleton<GameManager>.Instance.Settings.User.TradeTickets += _rewardAmount;
		}
	}

	/// <summary>
	/// Flies a copy of the slot icon toward (1024, 768, 0) after the configured delay and destroys
	/// it on completion. The event carries delay plus tween time so listeners know when the icon
	/// arrives.
	/// </summary>
	private void CollectRewardAnim(ShopRewardType atype)
	{
		var from = this.transform.position;
		Vector3 to = new Vector3(1024, 768 , 0);
		
		GameObject currentTreasureImage = addRewardImage(from, atype.ToString());
		LeanTween.value(currentTreasureImage, from, to, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).
			setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE).
			setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME).
			setOnUpdate( (Vector3 val)=>{
				currentTreasureImage.transform.localPosition = val;
			} ).
			setOnComplete( ()=>{
				currentTreasureImage.transform.SetParent(null);
				Destroy(currentTreasureImage);
			} );
		
		EventData d = new EventData("OnNeedAddItemToBagEvent");
		d.Data["time"] = UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME;
		Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(d);
	}

	/// <summary>
	/// Parents the icon four levels up so it is drawn outside the slot hierarchy, and moves it to
	/// last sibling so it renders on top. It uses the slot's description sprite.
	/// </summary>
	private GameObject addRewardImage(
		Vector3 pos,
		string itemName)
	{
			GameObject currentTreasureImage = new GameObject();
			currentTreasureImage.name = "_iconTreasure";
			currentTreasureImage.transform.parent = gameObject.transform.parent.parent.parent.parent;
			var imgcomp = currentTreasureImage.AddComponent<Image>();
			imgcomp.sprite = transform.Find("DescriptionImage").GetComponent<Image>().sprite;
			imgcomp.SetNativeSize();
		imgcomp.transform.localScale = new Vector3(1,1,1);
			currentTreasureImage.transform.SetAsLastSibling();
			// The timed destroy removes the icon after 5 seconds even if the tween never
			// completes.
			Destroy(currentTreasureImage, 5.0f);
		return currentTreasureImage;
	}

	public void Show()
	{
		gameObject.SetActive (true);
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Refreshes only localized texts, with keys built from the enum name such as "ShopItemName"
	/// plus the type. Needs _button and _bestDeal from InitItemSlot.
	/// </summary>
	public void ReInit()
	{
		_button.Label = Localer.GetText("buy");

		transform.Find ("NameText").GetComponent<Text> ().text = Localer.GetText("ShopItemName"+_shopItemType.ToString());
		transform.Find ("DescriptionText").GetComponent<Text> ().text = Localer.GetText("ShopItemDescr"+_shopItemType.ToString());

		_bestDeal.transform.Find ("Text").GetComponent<Text> ().text = Localer.GetText ("BestDeal");
	}
}
