/*
 * Declares the state of a lives dock: count and description labels, a plus button, two lives
 * popups, a popup prefab, a counter starting at zero and timer fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartDock : MonoBehaviour {

	private const int MINUTES_FOR_NEW_LIFE = 30;
	private const float CHANGE_SPEED = 0.05f;

	private Text _countText;
	private Text _descriptionText;
	public GameObject PlusButton;

	private LivesFeatherPopup _popupFeather;
	private LivesAskPopup _popupAskLives;
	private GameObject _heartDockPlusPopupPrefab;

	private int _count = 0;
	private bool _needTimerUpdate;
	private int _lastSeconds;

}
