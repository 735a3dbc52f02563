/*
 * Loading overlay that shows a spinning image and blocks input while a scene loads. OnEnable
 * subscribes to EventManager show, hide and scene-load events and to Unity's sceneLoaded, and
 * OnDisable removes the same handlers. Show sets the transition flag that Update uses to rotate
 * the image. Once the async load reports at least 0.97 progress, the image is cleared. The overlay
 * hides when a scene other than StartGameScene finishes loading.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoaderSplash : MonoBehaviour
{
    public CanvasGroup m_CanvasGroup;
    public Image m_Image;
    public Image m_UIBlocker;

    private bool _inTransition;
    public bool InTransition { get { return _inTransition; } }

    private RectTransform _imageTransform;

    private AsyncOperation loadAsync;

    /// <summary>
    /// The angle passed to Rotate each frame is Time.deltaTime times this value, so about -100
    /// degrees per second around the Z axis.
    /// </summary>
    private float Speed = -100;
    private Vector3 Axis = new Vector3(0, 0, 1.0f);

    void Awake()
    {
        _imageTransform = m_Image.GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        EventManager.OnSceneLoadEvent += OnSceneLoad;
        SceneManager.sceneLoaded += OnSceneLoaded;
        EventManager.OnShowLoaderEvent += OnShowLoader;
        EventManager.OnHideLoaderEvent += OnHideLoader;
    }

    void OnDisable()
    {
        EventManager.OnSceneLoadEvent -= OnSceneLoad;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        EventManager.OnShowLoaderEvent -= OnShowLoader;
        EventManager.OnHideLoaderEvent -= OnHideLoader;
    }

    public void Start()
    {
        
    }

    void Update()
    {
        if (_inTransition)
        {
            _imageTransform.Rotate(Axis, Time.deltaTime * Speed);
            // Clearing the image near the end of the load leaves only the canvas and blocker up
            // until Hide runs.
            if (loadAsync != null && loadAsync.progress >= 0.97f)
            {
                m_Image.color = Color.clear;
            }
        }
    }

    private void OnShowLoader(EventData eData)
    {
        Show();
    }

    private void OnHideLoader(EventData eData)
    {
        Hide();
    }

    private void OnSceneLoad(EventData eData)
    {
        // When the active scene has build index 0 the event is ignored. Otherwise the data must
        // contain a "loadAsync" AsyncOperation, or the lookup throws.
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            loadAsync = (AsyncOperation)eData.Data["loadAsync"];
            Show();
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {

        // The overlay stays up, and keeps spinning, after StartGameScene loads.
        if (scene.name == "StartGameScene")
            return;

        _inTransition = false;
        Hide();
    }

    /// <summary>
    /// Same end state as Hide, except that the alpha drops at once instead of fading over 0.25
    /// seconds. Neither method clears _inTransition.
    /// </summary>
    public void HideForce()
    {
        m_CanvasGroup.alpha = 0;
        m_Image.color = Color.clear;
        EnableControls(false);
    }

    public void Hide()
    {
        Helpers.FadeOutCanvasGroup(m_CanvasGroup.gameObject, m_CanvasGroup, 0.25f, false);
        m_Image.color = Color.clear;
        EnableControls(false);
    }

    public void Show()
    {
        _inTransition = true;

        m_CanvasGroup.alpha = 1;
        m_Image.color = Color.white;
        EnableControls(true);
    }

    /// <summary>
    /// Turns the image, the blocker and canvas raycast blocking on or off together, so a shown
    /// overlay also swallows clicks.
    /// </summary>
    private void EnableControls(bool state)
    {
        m_Image.enabled = state;
        m_UIBlocker.enabled = state;
        m_CanvasGroup.blocksRaycasts = state;
    }
}
