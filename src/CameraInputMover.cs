/*
 * Drags the view by moving this object's transform. Touch builds read the first finger and other
 * platforms read the left mouse button, both feeding one press flag and one pointer position. On
 * the first pressed frame the pointer and camera positions are stored. While the press lasts, the
 * camera sits at that start position minus the pointer offset in viewport units times panSpeed.
 */
using UnityEngine;

public class CameraInputMover : MonoBehaviour {
    public float panSpeed = 1.0f;
    
    private Vector3 mouseOrigin;
    private bool isPanning;
    private bool touchPressed;
    private Vector3 cameraOrigin;
	
    void Update () {
		
		Vector3 pointerPosition = Vector3.zero;
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (Input.touchCount>0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
					touchPressed = true;
			}
			
			if (Input.touchCount>0)
			{
				if ((Input.GetTouch(0).phase == TouchPhase.Ended) || (Input.GetTouch(0).phase == TouchPhase.Canceled))
					touchPressed = false;
			}
			
			if (Input.touchCount>0)
				pointerPosition = Input.GetTouch(0).position;
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
				touchPressed = true;	
			
			if (Input.GetMouseButtonUp(0))
				touchPressed = false;
			
			pointerPosition = Input.mousePosition;
		}
			
        if(touchPressed) {
            if(!isPanning) {
                mouseOrigin = pointerPosition;
                cameraOrigin = transform.position;
                isPanning = true;
            }
        } else if(isPanning) {
            isPanning = false;
        }

        if(isPanning) {
            // For a full-screen camera, dragging half the screen width to the right gives x 0.5,
            // which moves the camera 0.5 * panSpeed units to the left.
            Vector3 pos = -Camera.main.ScreenToViewportPoint(pointerPosition - mouseOrigin) * panSpeed; // Move cam amount the mouse moved.
            transform.position = cameraOrigin + pos; // Add that amount to the current position of the camera.
        }
    }
}
