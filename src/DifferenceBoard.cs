/*
 * Runs a spot-the-difference minigame. ReloadFromData places two copies of a level prefab side by
 * side and collects each copy's buttons, which are every child after the first. For each button
 * index it blanks the button in one copy at random, so that difference shows on one side only. A
 * click on either copy reaches OnClickItem, which fades both twins, updates the counter, spawns an
 * effect and declares the win once all are found. Each frame a cursor marker follows the mouse
 * over one picture and is drawn at the matching spot on the other, scaling in and out through
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DifferenceBoard : MinigameBase
{
    /// <summary>
    /// Picture size in local UI units; the hit test in CursorWorkOnPicture accepts offsets from 0
    /// up to and including these values.
    /// </summary>
    public const int PICTURE_WIDTH	= 376;
    public const int PICTURE_HEIGHT	= 560;

	/// <summary>
	/// Buttons per picture copy, at index 0 and 1; both lists come from the same prefab, so entry i
	/// in one list is the twin of entry i in the other.
	/// </summary>
	List<List<DifferenceUIButton>>	_items;

    public GameObject[] DifferenceLevels;
    List<GameObject>	_levelObjs;
	bool				_initialized;

    /// <summary>
    /// Local positions for the two copies, indexed like _levelObjs.
    /// </summary>
    public List<Vector3> PicturesPoses;

    int                 _allItemsCount;
    int                 _itemsFounded;


    public GameObject   EffectPrefab;
    public Transform    CursorTransf;
    public RectTransform CursorRectTransf;

    /// <summary>
    /// -1 while the cursor is hidden, otherwise the index of the picture the mouse is over.
    /// </summary>
    int                 _cursorState;
    public Text         ItemsFounded;
    public Transform    NumbersPlate;
    public GameObject   Frame;

    Camera              UICamera;

    /// <summary>
    /// Horizontal world distance used to mirror the cursor onto the other picture; Start overwrites
    /// the inspector value.
    /// </summary>
    public float        PicturesDxGameCoords = 3.7f;

    /// <summary>
    /// A camera object named UICamera selects an offset of 3.0; without one the main camera is used
    /// with 3.7.
    /// </summary>
    void Start() {
        var uicamera = GameObject.Find("UICamera");
        if (uicamera) {
            UICamera = uicamera.GetComponent<Camera>();
        }
        if (UICamera) {
		    PicturesDxGameCoords = 3.0f;
        }
        else {
            UICamera = Camera.main;
		    PicturesDxGameCoords = 3.7f;
        }
    }

	void Initialize() {
		_items = new List<List<DifferenceUIButton>>();
		_items.Add(new List<DifferenceUIButton>());
		_items.Add(new List<DifferenceUIButton>());

		_levelObjs = new List<GameObject>();
		// Null slots let ReloadFromData index and replace both copies from the first load on.
		_levelObjs.Add(null);
		_levelObjs.Add(null);

		_initialized = true;
        _cursorState = -1;
	}

    void Update() {
        UpdateCursor();
    }

    void UpdateCursor(bool force = false) {
        var screenpos = Input.mousePosition;
        if (!CursorWorkOnPicture(0, screenpos, force)) {
            if (!CursorWorkOnPicture(1, screenpos, force)) {
                CursorWorkNotOnPicture(force);
            }
        }
    }

    /// <summary>
    /// Returns true and places the cursor when the mouse lies inside picture pid, else false so the
    /// caller tries the next picture.
    /// </summary>
    bool CursorWorkOnPicture(int pid, Vector3 pos1, bool force) {
        Vector2 localpos;

        var rt = _levelObjs[pid].GetComponent<RectTransform>();
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, pos1, UICamera, out localpos)) {
            return false;
        }
        int x = (int)localpos.x;
        int y = (int)localpos.y;

        // Both branches add half the rect size, turning the pivot-relative point into an offset
        // from the lower-left corner when the pivot is centred; e.g. local x = -100 on a 376-wide
        // rect gives -100 + 188 = 88.
        if (x < 0) {
            x += (int)rt.rect.width / 2;
        } else {
            x += (int)rt.rect.width / 2;
        }

        if (y > 0) {
            y += (int)rt.rect.height / 2;
        } else {
            y += (int)rt.rect.height / 2;
        }

        if ((x >= 0) && (x <= PICTURE_WIDTH)	&&	(y >= 0) && (y <= PICTURE_HEIGHT)) {
            // The cursor is drawn on the opposite picture: a point left of world x = 0 moves right
            // by the offset and one on the right moves left, e.g. x = -2.5 with offset 3.7 becomes
            // 1.2.
            Vector3 worldpos = UICamera.ScreenToWorldPoint(Input.mousePosition);
            worldpos.z = 0;
            if (worldpos.x < 0) {
                worldpos.x = PicturesDxGameCoords + worldpos.x;
            } else {
                worldpos.x = -PicturesDxGameCoords + worldpos.x;
            }
            CursorTransf.position = worldpos;

            // Only a hidden cursor is shown again; a forced call snaps the scale to 1 instead of
            // animating.
            if (_cursorState == -1) {
                StopCoroutine("ShowCursor");
                if (!force) {
                    StartCoroutine(ShowCursor());
                } else {
                    StopCoroutine("HideCursor");
                    CursorTransf.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
            }
            _cursorState = pid;
            return true;
        }
        return false;
    }

    void CursorWorkNotOnPicture(bool force) {
        if (force) {
            StopCoroutine("HideCursor");
            StopCoroutine("ShowCursor");
            CursorTransf.localScale = new Vector3(0, 0, 1.0f);
            return;
        }

        // The hide starts once per exit, since HideCursor sets the state back to -1 at once.
        if (_cursorState != -1) {
            StopCoroutine("HideCursor");
            StartCoroutine(HideCursor());
        }
    }

    IEnumerator HideCursor() {
        _cursorState = -1;
        StopCoroutine("ShowCursor");
        // Interpolates from the scale at start toward 0 over about 0.1 s; t grows after each
        // yielded frame, and the last line sets the exact end value.
        float scale	= CursorTransf.localScale.x;
		var aTime	= 0.1f;
		float t		= 0.0f;
		while (t < 1.0f) {
		    var newScale = Mathf.Lerp(scale, 0, t);
            CursorTransf.localScale = new Vector3(newScale, newScale, 1.0f);
			yield return null;
		    t += Time.deltaTime / aTime;
		}
        CursorTransf.localScale = new Vector3(0, 0, 1.0f);
    }

    IEnumerator ShowCursor() {
        StopCoroutine("HideCursor");
        // Same timing as HideCursor, growing toward scale 1.
        float scale	= CursorTransf.localScale.x;
		var aTime	= 0.1f;
		float t		= 0.0f;
		while (t < 1.0f) {
		    var newScale = Mathf.Lerp(scale, 1.0f, t);
            CursorTransf.localScale = new Vector3(newScale, newScale, 1.0f);
			yield return null;
		    t += Time.deltaTime / aTime;
		}
        CursorTransf.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

	public override void ReloadFromData(int level) {
		if (!_initialized) {
			Initialize();
		}

		_items[0].Clear();
		_items[1].Clear();
		Destroy(_levelObjs[0]);
		Destroy(_levelObjs[1]);

        // A null entry for the level falls back to level 0.
        var levelobj = DifferenceLevels[level];
        if (levelobj == null) {
            levelobj = DifferenceLevels[0];
        }

        if (levelobj != null) {
		    for(int i = 0;i < 2;i++) {
				_levelObjs[i]		= GameObject.Instantiate(levelobj, Vector3.zero, Quaternion.identity);
				var levelTransf		= _levelObjs[i].transform;
                levelTransf.SetParent(transform);
                levelTransf.localScale = new Vector3(1.0f, 1.0f, 1.0f);

				levelTransf.name	= "Picture_" + i;

                levelTransf.localPosition = PicturesPoses[i];
				// Starts at 1 because child 0 is the picture image; the remaining children are
				// difference buttons.
				for(int j = 1;j<levelTransf.childCount;j++) {
					var child = levelTransf.GetChild(j);
					_items[i].Add(child.GetComponent<DifferenceUIButton>());
				}
                var pictureTransf = _levelObjs[i].transform.GetChild(0);
                var pictureImage = pictureTransf.GetComponent<Image>();
                // Keeps the picture from taking pointer raycasts meant for the buttons.
                pictureImage.raycastTarget = false;
			}

            // Each twin pair gets one blank side at random: r = 1 blanks the left copy's button, 0
            // the right copy's.
            for(int i=0; i<_items[0].Count; i++) {
                int r = Random.Range(0, 2);
                if (r == 1) {
                    _items[0][i].SetInvisible();
                } else {
                    _items[1][i].SetInvisible();
                }
            }

            _allItemsCount = _items[0].Count;
            _itemsFounded = 0;
            UpdateCountText();
        }

        // The new pictures are now the last children, so the overlays are raised again; the cursor
        // is raised last and is drawn on top.
        Frame.transform.SetAsLastSibling();
        NumbersPlate.transform.SetAsLastSibling();
        ItemsFounded.transform.SetAsLastSibling();
        CursorTransf.SetAsLastSibling();

        CursorTransf.gameObject.SetActive(true);

        // A forced update sets the cursor to match the current mouse position with no scale
        // animation.
        UpdateCursor(true);

        // The buttons read this as MinigameBase._completed, so it is a static flag shared across
        // instances.
        _completed = false;
    }

    void UpdateCountText() {
        // Shows found over total, e.g. "3 / 7".
        ItemsFounded.text = _itemsFounded.ToString() + " / " + _allItemsCount.ToString();
    }

    public void OnClickItem(string itemName) {
        if (_completed) {
            return;
        }
        Vector3 itemPos = Vector3.zero;
        Transform localObj = null;
        // Matches by name in the left list; the twin sits at the same local position, and the
        // effect goes on whichever copy still shows the item.
        for(int i=0; i<_items[0].Count; i++) {
            if (_items[0][i].AName == itemName) {
                itemPos = _items[0][i].transform.localPosition;
                if (_items[0][i].IsVisible()) {
                    localObj = _levelObjs[0].transform;
                } else {
                    localObj = _levelObjs[1].transform;
                }
                // Both twins are deactivated so neither can be counted again.
                _items[0][i].OnItemClicked();
                _items[1][i].OnItemClicked();
            }
        }
        _itemsFounded++;
        UpdateCountText();

        MusicManager.playSound("difference_collect");

        var go = GameObject.Instantiate(EffectPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(localObj);
        go.transform.SetAsLastSibling();
        go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        go.transform.localPosition = itemPos;
        // The effect object is destroyed after 3 s.
        GameObject.Destroy(go, 3.0f);

        // The win hides the cursor, and _completed blocks further clicks.
        if (_itemsFounded == _allItemsCount) {
            CursorTransf.gameObject.SetActive(false);
            _completed =	 true;
            OnWinMinigame();
        }
    }

	public override void RestartMinigame() {
        _itemsFounded = 0;
        // Restores every item to active and full opacity; blanked twins stay blank and the random
        // layout is not drawn again.
        for(int i=0; i<_items[0].Count; i++) {
            _items[0][i].ShowItemForce();
            _items[1][i].ShowItemForce();
        }
        UpdateCountText();
    }

    public override void SkipMinigame() {
	    // Skipping sets _skipped and then completes the game the same way a win does.
	    _skipped = true;
        CursorTransf.gameObject.SetActive(false);
        _completed =	 true;
        OnWinMinigame();
    }
}
