/*
 * Drives one dialogue speaker. Portrait Images are chosen by index, and m_PortraitsNames gives the
 * name for each index. Only one portrait is raised at a time, using alpha cross-fades. The first
 * text shown creates a single DialogBubble under the BubblePlace child, and later text reuses it.
 * m_fliped tracks mirroring so that a bubble created after Flip matches the character.
 * InitCharacter must run first because it finds BubblePlace and sets the starting portrait.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class Character : MonoBehaviour
{
	public List<Image> 			m_Portraits = new List<Image>();
	public List<GameObject> 	m_AwailableBubbles = new List<GameObject>();
	public List<string>			m_PortraitsNames = new List<string>();

	public GameObject m_SmallBubblePrefab;
	public GameObject m_BigBubblePrefab;
	public GameObject m_TripleDotsPrefab;

	protected int			m_currentPortraitId;
	public Transform		m_bubblePlace;
	protected DialogBubble	m_Bubble;
	protected bool 			m_fliped = false;

	public Vector2 m_dXdY = new Vector2(0f, 0f);
	public string m_name = string.Empty;

	public const float CHANGE_SPEED = 0.3f;

	/// <summary>
	/// The portrait starts hidden because hide is true, so it only appears when ShowCharacter or
	/// ChangePortrait fades it in.
	/// </summary>
	public void InitCharacter(string portrait)
	{
		m_bubblePlace = transform.Find("BubblePlace");

		SetPortraitForce(portrait, true);
	}

	public int GetIdByName(string name)
	{
		for(int i=0; i<m_PortraitsNames.Count; i++)
			if (m_PortraitsNames[i] == name) {
				return i;
			}
		// -1 means not found; ChangePortrait, SetPortraitForce and ShowCharacter skip a negative id.
		return -1;
	}

	public void SetPortraitForce(int id, bool hide) {
		m_currentPortraitId = id;

		// Every portrait is cleared at once before the chosen one is raised, so at most one stays
		// visible.
		for(int i=0; i<m_Portraits.Count; i++) {
			m_Portraits[i].CrossFadeAlpha(0f, 0f, false);
		}
		if (!hide && m_currentPortraitId >= 0) {
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(1f, 0f, false);
		}
	}

	public void SetPortraitForce(string name, bool hide) {
		
		int id = GetIdByName(name);
		SetPortraitForce(id, hide);
	}

	public void Flip()
	{
		transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, 1f);
		if (m_Bubble != null) {
			m_Bubble.Flip(); 
		}
		m_fliped = !m_fliped;
	}

	/// <summary>
	/// Fades the old portrait out and the new one in at the same time. For example, going from id 0
	/// to id 2 takes Image 0 to alpha 0 and Image 2 to alpha 1 over 0.3 s.
	/// </summary>
	public void ChangePortrait(int id)
	{	
		if (m_currentPortraitId >= 0) {
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(0f, CHANGE_SPEED, false);
		}

		m_currentPortraitId = id;

		if (m_currentPortraitId >= 0) {
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(1f, CHANGE_SPEED, false);
		}
	}

	public void ChangePortrait(string name)
	{	
		int id = GetIdByName(name);
		ChangePortrait(id);
	}

	public void HideCharacterForce()
	{	
		for(int i=0; i<m_Portraits.Count; i++) {
			m_Portraits[i].CrossFadeAlpha(0f, 0f, false);
		}

		if (m_Bubble != null) {
			m_Bubble.HideBubbleForce();
		}
	}

	public void HideCharacter()
	{	
		for(int i=0; i<m_Portraits.Count; i++) {
			m_Portraits[i].CrossFadeAlpha(0f, CHANGE_SPEED, false);
		}

		if (m_Bubble != null) {
			m_Bubble.HideBubble();
		}
	}

	/// <summary>
	/// Returns true only when a visible bubble was told to fade out, so the caller can wait for
	/// that fade.
	/// </summary>
	public bool HideBubble() {
		
		if (m_Bubble != null) {
			if (m_Bubble.IsShowing()) {
				m_Bubble.HideBubble();
				return true;
			}
		}
		return false;
	}

	public void ShowCharacter()
	{	
		if (m_currentPortraitId >= 0) {
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(1f, CHANGE_SPEED, false);
		}
	}

	protected void CreateBubble(string bubbleSize) {
		// Each character gets only one bubble, and later calls reuse it.
		if (m_Bubble != null) return;

		GameObject bubble = null;
		bubble = Instantiate(m_BigBubblePrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
		bubble.name = bubbleSize;

		m_Bubble = bubble.GetComponent<DialogBubble>();
		m_Bubble.InitBubble();
		// Gives the new bubble the same mirroring parity as the character.
		if (m_fliped)
			m_Bubble.Flip();
		// Parenting keeps the world transform, so scale and position are reset afterwards to sit
		// exactly on BubblePlace.
		m_Bubble.transform.SetParent(m_bubblePlace, true);
		m_Bubble.transform.localScale = new Vector3(1f, 1f, 1f);
		m_Bubble.transform.localPosition = new Vector3(0f, 0f, 0f);

		// Later siblings draw on top in Unity UI, so BubblePlace draws over its earlier siblings.
		m_bubblePlace.SetAsLastSibling();
	}

	public bool IsBubbleShowing()
	{
		if (m_Bubble == null) 
			return false;
		return m_Bubble.IsShowing();
	}

	public void ShowText(string realText, string bubbleSize)
	{
		// The coroutine runs on this Character, so it stops if this object is disabled or
		// destroyed.
		CreateBubble(bubbleSize);
		
		StartCoroutine(m_Bubble.ShowText(realText));
	}

}
