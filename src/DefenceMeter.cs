/*
 * Shows a defence value as a bar that slides down by the missing fraction. Filler jumps to the new
 * level, while FillerForAnim tweens there from the previous level over one second.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefenceMeter : MonoBehaviour {
	public Image Filler;
	public Image FillerForAnim;
	public Text DefenceCounter;
	private float FillerHeight;
	
	private float PrevAmount;

	void Awake () 
	{
		FillerHeight = Filler.GetComponent<RectTransform>().sizeDelta.y;
	    PrevAmount = 1f;
	}

    public void SetFillerValue(float value, float total)
    {
        float fillAmount = value/total;
        LeanTween.cancel(FillerForAnim.gameObject);
        LeanTween.value(FillerForAnim.gameObject, PrevAmount, fillAmount, 1).setOnUpdate((float val) => { SetValue(FillerForAnim, val); });
        SetValue(Filler, fillAmount);
        DefenceCounter.text = string.Format("{0}/{1}", Mathf.FloorToInt(value), Mathf.FloorToInt(total));
        PrevAmount = fillAmount;
    }

	void SetValue(Image image, float fillAmount)
	{
		Transform trans = image.transform;
		Vector3 t = trans.localPosition;
		// At fill 0.25 the bar moves to -0.75 of its height, so a 200-high filler goes to y =
		// -150.
		var newY = -(FillerHeight - FillerHeight * fillAmount);
		t.y = newY;
		trans.localPosition = t;
	}
}
