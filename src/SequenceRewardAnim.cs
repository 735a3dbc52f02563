/*
 * Plays the popup for a sequence reward: ShowAnim fills in the icon and the "+amount" text, and
 * the coroutine scales and fades it in, floats the icon up, adds the gold and then fades and
 * destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SequenceRewardAnim : MonoBehaviour
{
    public List<Sprite> IconsSprites;

    public Image Icon { get; set; }

    public Text Text { get; set; }

    public void ShowAnim(int prizeType, int prizeAmount)
    {
        // Icon must be found before the coroutine starts, because the coroutine moves it.
        Icon = transform.Find("Icon").GetComponent<Image>();
        Text = Icon.transform.Find("Text").GetComponent<Text>();

        Icon.sprite = IconsSprites[prizeType];
        Text.text = "+" + prizeAmount;

        StartCoroutine(AnimationCoroutine(prizeType, prizeAmount));
    }

    protected IEnumerator AnimationCoroutine(int prizeType, int prizeAmount)
    {
        CanvasGroup group = transform.GetComponent<CanvasGroup>();
        group.alpha = 0;

        transform.localScale = new Vector3(0, 0, 1);
        StartCoroutine(Helpers.FadeInCanvasGroup(group, 0.25f));
        LeanTween.scale(gameObject, new Vector3(1, 1, 1), 0.25f);
        yield return new WaitForSeconds(0.25f);

        LeanTween.moveLocalY(Icon.gameObject, Icon.transform.localPosition.y + 100, 3.30f);

        ResourceType rt = (ResourceType)prizeType;
        // Makes sure the board's collected resources hold an entry for this prize type, starting
        // it at zero.
        if (!GameManager.Instance.Player.MatchBoardData.CollectedResources.ContainsKey(rt))
        {
            GameManager.Instance.Player.MatchBoardData.CollectedResources[rt] = 0f;
        }

        GameManager.Instance.Player.AddGoldInMatch3(prizeAmount, false);

        yield return new WaitForSeconds(2.5f);
        StartCoroutine(Helpers.FadeOutCanvasGroup(group, 0.5f));
        // The 0.5 s delay matches the fade-out, so the object is removed once it is invisible.
        Destroy(gameObject, 0.5f);
    }
}
