/*
 * Shows the count badge on an obstacle slot only for counts above one; otherwise it hides the
 * badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObstacleItemSlotController : MonoBehaviour
{
    public Image Icon;
    public Text CounterText;
    public GameObject Counter;

    public void SetCount(int count)
    {
        if (count > 1)
        {
            CounterText.text = count.ToString();
            Counter.SetActive(true);
        }
        else
        {
            Counter.SetActive(false);
        }
    }
}
