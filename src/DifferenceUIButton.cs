/*
 * Makes one difference spot clickable. A click is ignored once the minigame is completed or the
 * spot has been used; otherwise it is sent by name as OnClickItem to the transform CascadeLevel
 * parents up. The board then fades or resets the spot through the public methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class DifferenceUIButton : MonoBehaviour, ISelectHandler, IDeselectHandler {
	public string AName;

	private Button _btn;
	private Image _image;

	private bool _invisible;
	/// <summary>
	/// With 2, the message goes to the parent of the button's parent.
	/// </summary>
	private int CascadeLevel = 2;
	
	private bool _active = true;
	private Coroutine _fade;
	void Awake () {
		_image = GetComponent<Image>();
		_btn = GetComponent<Button>();
		_invisible = false;

		_btn.onClick.AddListener (() => {
			OnClick();
		});

		AName = gameObject.name;
    }

    public void OnSelect(BaseEventData eventData) {
    }

    public void OnDeselect(BaseEventData eventData) {
    }

	private void OnClick() {
        if (MinigameBase._completed) {
            return;
        }
		if (_active) {
			_active = false;
			var target = transform.parent;
			
			if (CascadeLevel > 1) {
				for(int i=1; i<CascadeLevel; i++) {
					target = target.parent;
				}
			}
			
			target.SendMessage("OnClickItem", gameObject.name);
		}
	}

	public void Disable() {
		_btn.interactable = false;
	}

	public void Enable() {
		_btn.interactable = true;
	}

	public bool IsActive() {
		return _active && _btn.interactable;
	}

    public void OnItemClicked() {
        _active = false;
        if (!_invisible) {
            // Blanked twins skip the fade; the stored handle lets ShowItemForce stop it.
            _fade = StartCoroutine(FadeItemTo(0.0f, 0.25f));
        }
    }

    public void ShowItemForce() {
        if (_fade != null) {
            StopCoroutine(_fade);
            _fade = null;
        }
        if (!_invisible) {
		    var c = new Color(1, 1, 1, 1);
            _image.color = c;
        }
        _active = true;
    }

	IEnumerator			FadeItemTo(float aValue, float aTime) {
		var alpha	= _image.color.a;
		float t		= 0.0f;
		while (t < 1.0f) {
			var newColor = new Color(1, 1, 1, Mathf.Lerp(alpha, aValue, t));
			_image.color = newColor;
			yield return null;
			t += Time.deltaTime / aTime;
		}
		_image.color = new Color(1, 1, 1, aValue);
	}

    public void SetInvisible() {
        _image.sprite = null;
        // Alpha 0 hides the image while the button stays interactable, so the blank spot still
        // takes clicks.
        _image.color = new Color(255, 255, 255, 0);
        _invisible = true;
    }

    public bool IsVisible() {
        return !_invisible;
    }
}
