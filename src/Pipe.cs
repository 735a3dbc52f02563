/*
 * Gives a pipe piece a 3x3 connection mask chosen by its Type, rotates that mask on request, draws
 * it as editor gizmos and fades in a highlight group for the finishing animation. Matrix is built
 * in Awake, so Type must be set before then, and RotateMatrix depends on that. A Type not handled
 * in Awake leaves Matrix null.
 */
using UnityEngine;

public class Pipe : MonoBehaviour
{
    public PipeSlotType Type;
    public byte[,] Matrix;
	private byte _temp;

	public CanvasGroup HighlightGroup;

    void Awake()
    {
        // Создадим матрицу для каждого: line, corner, cross, triple, start, end
        if (Type == PipeSlotType.Line)
        {
            Matrix = new byte[3, 3] { { 0, 0, 0 }, { 1, 1, 1 }, { 0, 0, 0 } };
        }
        else if (Type == PipeSlotType.Corner)
        {
            Matrix = new byte[3, 3] { { 0, 0, 0 }, { 0, 1, 1 }, { 0, 1, 0 } };
        }
        else if (Type == PipeSlotType.Cross)
        {
            Matrix = new byte[3, 3] { { 0, 1, 0 }, { 1, 1, 1 }, { 0, 1, 0 } };
        }
        else if (Type == PipeSlotType.Triple)
        {
            Matrix = new byte[3, 3] { { 0, 0, 0 }, { 1, 1, 1 }, { 0, 1, 0 } };
        }
        else if (Type == PipeSlotType.Start)
        {
            Matrix = new byte[3, 3] { { 0, 1, 0 }, { 0, 1, 0 }, { 0, 0, 0 } };
        }
        else if (Type == PipeSlotType.End)
        {
            Matrix = new byte[3, 3] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 1, 0 } };
        }
    }

	/// <summary>
	/// The highlight starts invisible and PlayFinalAnimation fades it in.
	/// </summary>
	void Start()
	{
		if (HighlightGroup != null)
			HighlightGroup.alpha = 0;
	}

    /// <summary>
    /// Rotates the mask a quarter turn into a new array using state[i, j] = Matrix[2 - j, i]. The
    /// entry at [0,1] moves to [1,2], [1,0] moves to [0,1], and the centre stays put. Four calls
    /// restore the original mask.
    /// </summary>
    public void RotateMatrix()
    {
        int width = 3;
        byte[,] state = new byte[width, width];
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < width; j++)
            {
                state[i, j] = Matrix[width - j - 1, i];
            }
        }
        Matrix = state;
    }

    /// <summary>
    /// Editor-only preview that draws green cubes for 1 and red cubes for 0; higher i is drawn
    /// further left and higher j further down.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (Matrix != null)
        {
            int width = 3;
            float size = 0.1f;
            Vector3 posDelta = new Vector3(width * size / 2f, width * size / 2f, 0f);

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    Gizmos.color = new Color(1f, 0, 0, 1f);
                    if (Matrix[i, j] == 1)
                        Gizmos.color = new Color(0, 1f, 0, 1);
                    Gizmos.DrawCube(transform.position + posDelta - new Vector3(i * size * 1.2f, j * size * 1.2f, 0f), new Vector3(size, size, size));
                }
            }
        }
    }

	public void PlayFinalAnimation()
	{
		if (HighlightGroup == null)
			return;

		// Tweens from the current alpha, so a partly visible highlight continues smoothly to 1
		// over 0.5 seconds.
		LeanTween.value(HighlightGroup.gameObject, HighlightGroup.alpha, 1, 0.5f).setOnUpdate(val =>
		{
			HighlightGroup.alpha = val;
		});
	}
}
