/*
 * A line segment between two knots that fades between an invisible Off colour and a visible On
 * colour. InitLink places it at the midpoint, stretches its x scale to the distance and rotates it
 * to lie along the pair. IsActive reports the state, which changes at once even while the fade is
 * still running.
 */
using UnityEngine;
using UnityEngine.UI;

public class SymbolsLink : MonoBehaviour {


	public enum ELinkState {
		Off,
		On
	}

	private const float TURN_OFF_TIME = 0.2f;
	private const float TURN_ON_TIME = 0.2f;

	private const float ORIGINAL_WIDTH = 2f;

	public Color Color_Off = new Color(1f,1f,1f,0f);
	public Color Color_On = new Color(1f,1f,1f,1f);

	public GameObject Obj;
	public Image AImage;

	public string Id;

	public ELinkState LinkState;

	public void InitLink(string id,Vector3 posA,Vector3 posB) {
		Id = id;
		name = Id;
		TurnOffForce ();
		transform.localPosition = (posA + posB) / 2;
		float distance = Vector2.Distance (posA, posB);
		// The prefab is taken as ORIGINAL_WIDTH units long: knots at (0,0) and (0,10) give
		// midpoint (0,5), x scale 5 and an angle of -90 degrees.
		transform.localScale = new Vector3 (distance / ORIGINAL_WIDTH, 1f, 1f);
		transform.localRotation = Quaternion.Euler (0f, 0f, GetAngleBetweenPoints(posA,posB));
	}

	private float GetAngleBetweenPoints(Vector3 posA,Vector3 posB) {
		float deltaX = posA.x - posB.x;
		float deltaY = posA.y - posB.y;
		float angleInRadians = Mathf.Atan2 (deltaY, deltaX);
		float angleInDegrees = angleInRadians * 180 / Mathf.PI;
		return angleInDegrees;
	}

	public void TurnOffForce() {
		LeanTween.cancel (Obj);
		LinkState = ELinkState.Off;
		AImage.color = Color_Off;
	}

	public void TurnOff() {
		LeanTween.cancel (Obj);
		LinkState = ELinkState.Off;
		LeanTween.value (Obj, AImage.color, Color_Off, TURN_OFF_TIME).setOnUpdate((Color val) => {
			AImage.color = val;
		});
	}

	public void TurnOn() {
		LeanTween.cancel (Obj);
		LinkState = ELinkState.On;
		LeanTween.value (Obj, AImage.color, Color_On, TURN_ON_TIME).setOnUpdate((Color val) => {
			AImage.color = val;
		});
	}

	public bool IsActive() {
		return LinkState == ELinkState.On;
	}

}
