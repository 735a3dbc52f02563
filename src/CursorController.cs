/*
 * Draws game cursors inside a container object that follows the mouse each frame, converted into
 * the local space of the enclosing canvas. Start builds the container, adds a hidden dowsing rod
 * effect to it and hooks up the event handlers. Those handlers add or remove cursor prefabs by
 * type name, play a smash rotation, fade or toggle the rod, and switch its layout between the
 * system and custom cursor. A stuck flag set by events stops the per-frame follow, so positions
 * sent by events stay in place.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorController : MonoBehaviour
{
    private GameObject _cursorContainer;	//for all kind of cursors
    private GameObject _cursor;	//active currsor
    private GameObject _dowsonRod;
    private CanvasGroup _dowsonRodCanvas;
    private Canvas _canvas;
    
    private Vector3 _cursorDelta;
    private bool _cursorStucked;

    void Start () 
    {
        _cursorStucked = false;
        _cursorDelta = Vector3.zero;

        // The lookup starts at the parent, and the canvas found must have a world camera, since
        // SetCursorPosition uses that camera every frame.
        _canvas = transform.parent.GetComponentInParent<Canvas>();

        _cursor = null;
        _cursorContainer = new GameObject();
        _cursorContainer.name = "Cursor";
        _cursorContainer.transform.SetParent(transform, false);

        GameObject prefab = Resources.Load("Prefabs/Effects/Sunburst/SunburstCursor", typeof(GameObject)) as GameObject;
        _dowsonRod = Instantiate(prefab);
        _dowsonRod.transform.SetParent(_cursorContainer.transform, false);
        _dowsonRodCanvas = _dowsonRod.GetComponent<CanvasGroup>();
        _dowsonRod.SetActive(false);

        EventManager.OnSetMatch3Cursor += OnSetMatch3Cursor;
        EventManager.OnRemoveMatch3Cursor += OnRemoveMatch3Cursor;
        EventManager.OnPlaySmashAnim += OnPlaySmashAnim;
        EventManager.OnDownsonRodEvent += OnDownsonRodEvent;
        EventManager.OnChangeCursorSystemCustom += OnChangeCursorSystemCustom;
        EventManager.OnUpdateMatch3Cursor += OnUpdateMatch3Cursor;

        // Applying the non-custom layout once gives the rod its default scale and offset before
        // any event arrives.
        EventData e = new EventData(string.Empty);
        e.Data["custom"] = false;
        OnChangeCursorSystemCustom(e);

    }

    private void OnDestroy()
    {
        EventManager.OnUpdateMatch3Cursor -= OnUpdateMatch3Cursor;
        EventManager.OnPlaySmashAnim -= OnPlaySmashAnim;
        EventManager.OnSetMatch3Cursor -= OnSetMatch3Cursor;
        EventManager.OnRemoveMatch3Cursor -= OnRemoveMatch3Cursor;
        EventManager.OnDownsonRodEvent -= OnDownsonRodEvent;
        EventManager.OnChangeCursorSystemCustom -= OnChangeCursorSystemCustom;
    }

    private void OnChangeCursorSystemCustom(EventData data)
    {
        var custom = (bool) data.Data["custom"];

        if (!custom)
        {
            _dowsonRod.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
            _dowsonRod.transform.localPosition = new Vector3(7, -15, 0);
        }
        else
        {
            _dowsonRod.transform.localScale = new Vector3(1f, 1f, 1f);
            _dowsonRod.transform.localPosition = new Vector3(23, -38, 0);
        }
    }

    private void OnDownsonRodEvent(EventData e)
    {
        object value;
        if (e.Data.TryGetValue("alpha", out value))
        {
            float alpha = (float) value;

            LeanTween.cancel(_dowsonRod);
            LeanTween.value(_dowsonRod, _dowsonRodCanvas.alpha, alpha, 0.1f).setOnUpdate((float val) =>
            {
                _dowsonRodCanvas.alpha = val;
            });
        }
        // Both flags are checked in order, so if an event carries both, the rod ends up enabled.
        if (e.Data.ContainsKey("disable"))
        {
            _dowsonRod.SetActive(false);
        }
        if (e.Data.ContainsKey("enable"))
        {
            _dowsonRod.SetActive(true);
        }
    }

    private void OnPlaySmashAnim(EventData e)
    {
        if(_cursor != null)
        {
            // Each half of the swing takes 0.08 seconds: first to 350 degrees, then back to 270.
            LeanTween.rotateZ(_cursor, 350, 0.08f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
            {
                LeanTween.rotateZ(_cursor, 270, 0.08f).setEase(LeanTweenType.easeInOutSine);
            });

        }
    }
    
    private void OnUpdateMatch3Cursor(EventData e)
    {
        if (e.Data.ContainsKey("stucked"))
            _cursorStucked = (bool)e.Data["stucked"];
        // A posX key must come with a posY key, or the lookup throws.
        if (e.Data.ContainsKey("posX"))
        {
            _cursorContainer.transform.localPosition = new Vector3((float)e.Data["posX"], (float)e.Data["posY"], 0);
        }
    }

    private void OnSetMatch3Cursor(EventData e)
    {
        string cursorType = e.Data["cursor"].ToString();

        GameObject prefab = Resources.Load("Prefabs/UI/match_3_cursors/" + cursorType, typeof(GameObject)) as GameObject;
        _cursor = Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);

        _cursor.transform.SetParent(_cursorContainer.transform, false);
        _cursor.transform.SetAsLastSibling();
        // The instance takes the type name so that OnRemoveMatch3Cursor can find it again by that
        // name.
        _cursor.name = cursorType;

        if (e.Data.ContainsKey("powerup"))
        {
            var scale = _cursor.transform.localScale;
            // Scale grows as the camera zooms in. With the current size equal to the default, the
            // result is 1.0 + 0.1 = 1.1; at twice the default size it is 0.5 + 0.1 = 0.6.
            scale.y = BoardCameraScaler.DEFAULT_CAMERA_SIZE / Camera.main.orthographicSize;
            scale.y += 0.1f;
            scale.x = scale.y;
            _cursor.transform.localScale = scale;

            // Powerup events must carry a boolean stucked value; a stuck cursor stays where it is
            // placed instead of following the mouse.
            if ((bool)e.Data["stucked"])
            {
                _cursorStucked = true;
            }
            else
            {
                _cursorStucked = false;
            }
            
        }
        else
        {
            _cursorDelta = Vector3.zero;
        }

        if (e.Data.ContainsKey("hide_original"))
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            Cursor.visible = false;
        }
    }

    private void OnRemoveMatch3Cursor(EventData e)
    {
        if(e.Data.ContainsKey("cursor"))
        {
            string cursorType = e.Data["cursor"].ToString();
            Transform obj = _cursorContainer.transform.Find(cursorType);
            if (obj != null)
            {
                GameObject cursorInContainer = obj.gameObject;
                if (cursorInContainer != null)
                    Destroy(cursorInContainer);
            }

            if (e.Data.ContainsKey("show_original"))
            {
                Cursor.visible = true;
            }
        }

        // The active cursor reference is cleared even when no type is given, so a later smash
        // event has nothing to rotate.
        _cursor = null;
    }

    public void AttachToCursor(GameObject obj)
    {
        obj.transform.SetParent(_cursorContainer.transform);
    }
    
    private void SetCursorPosition(Vector3 mousePos)
    {
        Vector2 direction = mousePos + _cursorDelta;

        Vector3 pos = _canvas.worldCamera.ScreenToViewportPoint(direction);

        RectTransform CanvasRect = _canvas.GetComponent<RectTransform>();

        // Viewport values run from 0 to 1, so scaling by the canvas size and subtracting size
        // times pivot gives a position relative to the pivot. On a 1920 by 1080 canvas with a
        // centred pivot, the screen centre maps to 960 - 960 = 0 and 540 - 540 = 0.
        pos.x = pos.x * CanvasRect.sizeDelta.x;
        pos.y = pos.y * CanvasRect.sizeDelta.y;
        
        pos.x -= CanvasRect.sizeDelta.x * CanvasRect.pivot.x;
        pos.y -= CanvasRect.sizeDelta.y * CanvasRect.pivot.y;

        pos.z = 10;

        _cursorContainer.transform.localPosition = pos;
    }

    private void Update()
    {
        // While stuck, the container keeps the last position given by OnUpdateMatch3Cursor or by
        // the mouse.
        if (_cursorStucked) 
            return; 
        
        SetCursorPosition(Input.mousePosition);
    }
}
