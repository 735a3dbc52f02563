/*
 * Switches a mini-map marker between two images: the force methods swap which image is active at
 * once, while Open cross-fades them, taking ImageA's alpha to zero and ImageB's from zero to one
 * over half a second each. ImageB may be unassigned, so every method checks it before use.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniMapItem : MonoBehaviour {

	public Image ImageA;
	public Image ImageB;
	public float Time = -1.0f;
	public float MinAlphaBlink = 0.5f;
	public float MaxAlphaBlink = 1.0f;

	public void CloseForce() {
		if (ImageB) {
			ImageB.gameObject.SetActive(false);
		}
		ImageA.gameObject.SetActive(true);
	}

	public void OpenForce() {
		ImageA.gameObject.SetActive(false);
		if (ImageB) {
			ImageB.gameObject.SetActive(true);
		}
	}

	public void Open() {
		
		// Cancelling first keeps an earlier fade on ImageA from fighting this one.
		LeanTween.cancel(ImageA.gameObject);
		LeanTween.value(ImageA.gameObject, ImageA.color.a, 0.0f, 0.5f).setOnUpdate((float val) => {
			Color color = ImageA.color;
			color.a = val;
			ImageA.color = color;
		});

		if (ImageB) {
			ImageB.gameObject.SetActive(true);

			Color color = ImageB.color;
			color.a = 0.0f;
			ImageB.color = color;

			LeanTween.value(ImageB.gameObject, ImageB.color.a, 1.0f, 0.5f).setOnUpdate((float val) => {
				Color col = ImageB.color;
				col.a = val;
				ImageB.color = col;
			});
		}
	}
}
