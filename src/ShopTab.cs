/*
 * Switches a tab between two looks by swapping its background sprite, resizing the image to that
 * sprite, and moving the tab last (drawn on top) or first among its siblings.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTab : MonoBehaviour {

	public Sprite NormalSprite;
	public Sprite SelectedSprite;
    public Image BackImage;

    public void SetSelectedState()
	{
		this.transform.SetAsLastSibling();
        BackImage.sprite = SelectedSprite;                  // Change Sprite
        BackImage.SetNativeSize();
	}

	public void SetNormalState()
	{
		this.transform.SetAsFirstSibling();
        BackImage.sprite = NormalSprite;                    // Change Sprite
        BackImage.SetNativeSize();
    }
}
