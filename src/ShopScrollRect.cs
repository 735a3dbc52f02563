/*
 * Wraps a ScrollRect so that ending a drag makes the shop controller snap to the nearest item;
 * Init must supply that controller before any drag ends, and SetContent swaps what the ScrollRect
 * scrolls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopScrollRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private ShopUIController _shopUIController;
    public GameObject ItemsMaskObject;
    public ScrollRect AScrollRect;

    
    public void Init( ShopUIController suc )
    {
        _shopUIController = suc;
    }

    public void SetContent( RectTransform cont )
    {
        AScrollRect.content = cont;
    }

    public void OnBeginDrag(PointerEventData data)
    {
    }

    public void OnEndDrag(PointerEventData data)
    {
        _shopUIController.ScrollToNearest();
    }

    public void ScrollViewOnValueChanged( Vector2 pos)
    {
    }
}
