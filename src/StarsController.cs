/*
 * Animates the level result stars: PlayStars fills in the point popups, then schedules each earned
 * star to fly in, shrink into place and spawn a gold badge and a burst effect. It assumes exactly
 * three stars, popups and thresholds.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarsController : MonoBehaviour 
{
    private const float STAR_ANIM_ALL_TIME = 0.35f;
    private const float STAR_ANIM_EXTRA_DELAY = 0.30f;
    private const float STAR_ANIM_SCALE_PART = 1.0f;    
    private const float STAR_ANIM_OPACITY_PART = 0.3f;
    
    public GameObject BadgeCompletePrefab;
    
    public List<GameObject> Stars;
    public List<GameObject> StarsPopups;

    private List<int> _pointsForStars;
    private List<GameObject> _targetScorePopups; 

    void Start()
    {
        // Hides the first three stars until PlayStars shows the earned ones.
        for (int i = 0; i < 3; i++)
        {
            Stars[i].SetActive(false);
        }
    }

    /// <summary>
    /// Thresholds come from the board's star points, and the target bubbles are found as siblings
    /// named PlayWindowBubble_1 to PlayWindowBubble_3.
    /// </summary>
    public void PlayStars(int starsCount)
    {
        _pointsForStars = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            _pointsForStars.Add(GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i]);
        }

        _targetScorePopups = new List<GameObject>();
        for (int i = 1; i < 4; i++)
        {
            _targetScorePopups.Add(transform.parent.Find("PlayWindowBubble_" + i).gameObject);    
        }

        UpdateStarsPopups(starsCount);

        float del = 0.5f;
        for (int i = 0; i < starsCount; i++)
        {
            int ii = i;
            
            LeanTween.delayedCall(del, () =>
                {
                    PlayStar(ii);
                });

            // Each star starts 0.35 + 0.30 = 0.65 s after the one before, so three stars begin at
            // 0.5, 1.15 and 1.8 s.
            del += STAR_ANIM_ALL_TIME + STAR_ANIM_EXTRA_DELAY;
        }
    }

    private void PlayStar(int starNumber)
    {
        GameObject star = Stars[starNumber];
        if(star == null)
        {
            return;
        }

        star.SetActive(true);
        CanvasGroup cg = star.GetComponent<CanvasGroup>();
        cg.alpha = 0;

        // The fade takes 0.35 × 0.3 = 0.105 s, so the star is visible early in its 0.35 s flight.
        float appearTime = STAR_ANIM_ALL_TIME * STAR_ANIM_OPACITY_PART;
        Helpers.FadeInCanvasGroup(star, cg, appearTime, true);

        Vector3 endScale = star.transform.localScale;
        // The star starts at ten times its final scale and shrinks to it.
        star.transform.localScale = new Vector3(endScale.x * 10f, endScale.y * 10f, 1f);

        float aTime = STAR_ANIM_ALL_TIME;
        LeanTween.scale(star, endScale, aTime).setOnComplete(() =>
            {
                CreateEffect(starNumber);
            });

        Vector3 endPosition = star.transform.localPosition;
        Vector3 startPosition = endPosition;
        startPosition.y += 1200; 

        // Star 0 comes in from the upper left, star 2 from the upper right and star 1 from
        // straight above.
        if (starNumber == 0)
            startPosition.x -= 800;
        if (starNumber == 2)
            startPosition.x += 800;

        star.transform.localPosition = startPosition;

        LeanTween.moveLocal(star, endPosition, aTime).setOnComplete(() => 
            {
                var badgeComplete = Instantiate(BadgeCompletePrefab, transform.position, transform.rotation);
                badgeComplete.transform.SetParent(star.transform, false);
                badgeComplete.transform.localPosition = new Vector3(0.0f, -50.0f, 0.0f);
                // The badge amount grows with the star's position: star 0 shows GOLD_PER_STAR × 1
                // and star 2 shows GOLD_PER_STAR × 3.
                badgeComplete.GetComponent<BadgeCompleteAnimation>().PlayAnimation(Consts.GOLD_PER_STAR * (starNumber + 1));
                
                GameManager.Instance.Settings.User.AddGoldGlobal(0, false);
            });
    }

    private void UpdateStarsPopups(int starsCount)
    {
        int numPopup = 0;

        // Both loops set the same text, so every popup shows its own threshold whether or not that
        // star was earned.
        for (numPopup = 0; numPopup < starsCount; numPopup++)
        {
            StarsPopups[numPopup].GetComponent<PopupTrigger>().SetText(_pointsForStars[numPopup] + " " + Localer.GetText("pts"));
        }

        for (int i = numPopup; i < 3; i++)
        {
            StarsPopups[i].GetComponent<PopupTrigger>().SetText(_pointsForStars[i] + " " + Localer.GetText("pts"));
        }

        // The target bubbles are always hidden, and the star popup triggers are switched on only
        // for a three-star result.
        if (starsCount >= 3)
        {
            for (int i = 0; i < _targetScorePopups.Count; i++)
            {
                _targetScorePopups[i].SetActive(false);
                StarsPopups[i].GetComponent<PopupTrigger>().enabled = true;
            }
        }
        else
        {
            for (int i = 0; i < _targetScorePopups.Count; i++)
            {
                _targetScorePopups[i].SetActive(false);
            }
        }
    }

    public GameObject EffectPrefab;

    private void CreateEffect(int starNumber)
    {
        GameObject curEffect = Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        curEffect.transform.SetParent(Stars[starNumber].transform);
        curEffect.transform.localScale = new Vector3(3f, 3f, 1);
        curEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
        Destroy(curEffect, 4f);

        // The ping-pong loop with a count of 2 gives the star a quick pulse to 1.2 scale and back.
        LeanTween.scale(Stars[starNumber], new Vector3(1.2f, 1.2f, 1), 0.1f).setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutSine);

        MusicManager.playSound("star" + (starNumber+1));
    }
}
