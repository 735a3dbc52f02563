/*
 * Displays one inventory item with its count, total price and a hover popup naming it. InitSlot
 * creates the popup and must run before RefillSlot, which uses it. RefillSlot either empties the
 * slot or fills it, and switches the EventTrigger on only for a filled slot. OnEnterSlot and
 * OnExitSlot show and hide the popup and track the hover flag.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class InventorySlot : MonoBehaviour
{
   private const float SHOW_HIDE_SPEED = 0.2f;

   public Text Text;
   public Text PriceText;
   public Image Icon;
   public GameObject ImageGold;
   public GameObject InventoryPopupPrefab;

   public GameObject Popup { get; set; }
   protected GameData.ItemType _type;
   protected bool _isOver;

   public void InitSlot()
   {
      Popup = Instantiate(InventoryPopupPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
      // The popup is parented to the slot's parent, not the slot, so SetAsLastSibling in
      // OnEnterSlot raises it above the other slots.
      Popup.transform.SetParent(transform.parent, false);
      Popup.transform.localPosition = new Vector3(0f, 0f, 0f);
      AutosizedPopup p = Popup.GetComponent<AutosizedPopup>();
      p.HidePopupForce();
      GetComponent<EventTrigger>().enabled = false;
      _isOver = false;
   }

   public void RefillSlot(GameData.ItemType atype, int count, Sprite sprite)
   {
      _type = atype;

      HidePopupForce();

      if (_type == GameData.ItemType.None)
      {
          ImageGold.SetActive(false);
          Icon.gameObject.SetActive(false);
          Text.gameObject.SetActive(false);
          PriceText.gameObject.SetActive(false);
          GetComponent<EventTrigger>().enabled = false;
      }
      else
      {
          ImageGold.SetActive(true);
          Icon.gameObject.SetActive(true);
          Icon.sprite = sprite;
          Icon.SetNativeSize();
          Text.text = count.ToString();
          // The count label appears only above 1; the price is count times the item's Cost, e.g. 3
          // items costing 10 show 30.
          Text.gameObject.SetActive(count > 1);
          PriceText.gameObject.SetActive(true);
          PriceText.text = (count * GameManager.Instance.GameData.XMLItemsData.ItemsData[_type].Cost).ToString();
          GetComponent<EventTrigger>().enabled = true;
      }
         

      ReInit();
   }

   void OnEnterSlot()
   {
      Popup.transform.SetAsLastSibling();
      AutosizedPopup p = Popup.GetComponent<AutosizedPopup>();
      p.ShowPopup();
      _isOver = true;
   }

   void OnExitSlot()
   {
      AutosizedPopup p = Popup.GetComponent<AutosizedPopup>();
      p.HidePopup();
      _isOver = false;
   }

   private void HidePopupForce()
   {
      // Any running tween is cancelled before alpha is zeroed, so a fade in progress cannot raise
      // it again.
      LeanTween.cancel(Popup);
      Popup.GetComponent<CanvasGroup>().alpha = 0f;
      _isOver = false;
   }

   void Update()
   {
   }

   private void ReInit()
   {
      AutosizedPopup p = Popup.GetComponent<AutosizedPopup>();
      p.SetText(Localer.GetText(_type.ToString()));
   }
}
