using UnityEngine;

public class PinchZoom : MonoBehaviour
{
	private Vector3 outerPos;
	private Vector3 boundingPos;
	private Vector3 boundary;
     
	private float minFieldOfView;
	private float maxFieldOfView;

	public float camMoveSpeed;
     
	public float perspectiveZoomSpeed = 0.5f;        // The rate of change of the field of view in perspective mode.
	public float orthoZoomSpeed = 0.5f;        // The rate of change of the orthographic size in orthographic mode.
	public Camera myCam;

	private bool isActive;
	
	
	
	void Awake ()
	{
		this.maxFieldOfView = (this.myCam.orthographic) ? this.myCam.orthographicSize : 179.9f;
		this.minFieldOfView = (this.myCam.orthographic) ? 4 : 1;
		
		this.outerPos = this.myCam.transform.position;
		this.boundingPos = (Vector3.right * (this.maxFieldOfView - this.minFieldOfView) * Screen.width / Screen.height) + (Vector3.up * (this.maxFieldOfView - this.minFieldOfView));
		
		this.ToggleActive (false, true);
	}
	
	public void ToggleActive (bool _active, bool init = false)
	{
		if (_active == this.isActive && !init) return;
		this.isActive = _active;
	}
	
    void Update()
    {
		if (!this.isActive) return;
		
		// If there are two touches on the device...
		if(Input.touchCount == 2)
		{
			// Store both touches.
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			
			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
				
			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// Find the difference in the distances between each frame.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
			
			this.Zoom (deltaMagnitudeDiff / 20f);
		}
		else if (Input.touchCount == 1)
		{
			// Store touch position.
			Touch touchZero = Input.GetTouch(0);
			
			// Actually set the new camera position.
			this.SetCameraPosition (-touchZero.deltaPosition / 30f);
		}
	}
	
	private void Zoom (float speed)
	{
		if (this.myCam.orthographic)
		{
			// ... change the orthographic size based on the change in distance between the touches.
			float newSizeWoLims = this.myCam.orthographicSize + speed * orthoZoomSpeed;
			float newSize = Mathf.Clamp (newSizeWoLims, this.minFieldOfView, this.maxFieldOfView);
			
			this.myCam.orthographicSize = newSize;
			
			
			// boundary
			float multV = (newSize - minFieldOfView) / (this.maxFieldOfView - this.minFieldOfView);
			this.boundary = Vector3.Lerp (this.boundingPos, Vector3.zero, multV);
			this.SetCameraPosition (Vector2.zero);
			
		}
		else
		{
			// Otherwise change the field of view based on the change in distance between the touches.
			float newSize = this.myCam.fieldOfView + speed * perspectiveZoomSpeed;
			newSize = Mathf.Clamp(newSize, this.minFieldOfView, this.maxFieldOfView);
			
			this.myCam.fieldOfView = newSize;

			// boundary
			float multV = (newSize - minFieldOfView) / (this.maxFieldOfView - this.minFieldOfView);
			this.boundary = Vector3.Lerp (this.boundingPos, Vector3.zero, multV);
			this.SetCameraPosition (Vector2.zero);
		}
	}
	
	private void SetCameraPosition (Vector2 diff)
	{
		// actually set camera position.
		Vector3 newCamPos = this.myCam.transform.position + ((Vector3)diff * this.camMoveSpeed);
		newCamPos.x = Mathf.Clamp (newCamPos.x, this.outerPos.x - this.boundary.x, this.outerPos.x + this.boundary.x);
		newCamPos.y = Mathf.Clamp (newCamPos.y, this.outerPos.y - this.boundary.y, this.outerPos.y + this.boundary.y);
		
		this.myCam.transform.position = newCamPos;
	}
}
