/*
 * Orbits the camera around a MyClubCameraTarget with touch gestures: one finger turns it, two
 * fingers pinch to change distance, and rotation and distance ease toward their goals each
 * LateUpdate. When the target changes, targetOffset starts at the jump between the old and new
 * target and then decays, so the camera glides over instead of snapping. Pinching out past
 * maxDistance while MyClubManager allows it fakes a quick click on the stadium, which sends the
 * view back there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MobilemaxCamera : MonoBehaviour
{ // Main class

	/// <summary>
	/// Must be set before Init runs from OnEnable or Start, since distance is measured from it.
	/// </summary>
	public MyClubCameraTarget target;

	[HideInInspector]
	public Vector3 targetOffset;


	public float distance = 5.0f;
	public float maxDistance = 20;
	public float minDistance = 0.6f;
	public float xSpeed = 5.0f;
	public float ySpeed = 5.0f;
	public int yMinLimit = -80;
	public int yMaxLimit = 80;
	public float zoomRate = 10.0f;
	public float panSpeed = 0.3f;
	public float zoomDampening = 5.0f;

	// Touch only manipulations
	private float xDeg = 0;
	private float yDeg = 0;
	// End of touch only

	private float currentDistance;
	private float desiredDistance;
	private Quaternion currentRotation;
	private Quaternion desiredRotation;
	private Quaternion rotation;
	private Vector3 position;

	private Vector3 FirstPosition;
	private Vector3 SecondPosition;
	private Vector3 delta;
	private Vector3 lastOffset;
	private Vector3 lastOffsettemp;

	void Start() { Init(); }
	void OnEnable() { Init(); }

	public void Init()
	{ // Ensure the parameters
		distance = Vector3.Distance(transform.position, target.transform.position);
		currentDistance = distance;
		desiredDistance = distance;
		position = transform.position;
		rotation = transform.rotation;
		currentRotation = transform.rotation;
		desiredRotation = transform.rotation;

		// Vector3.Angle is unsigned, so both starting angles lie between 0 and 180 degrees.
		xDeg = Vector3.Angle(Vector3.right, transform.right);
		yDeg = Vector3.Angle(Vector3.up, transform.up);
	}

	void LateUpdate()
	{
		if (Input.touchCount == 2)
		{ // Enable muli-touch pinch gesture
			Touch touch0 = Input.GetTouch(0), touch1 = Input.GetTouch(1);
			Vector2 touch0PrePosition = touch0.position - touch0.deltaPosition;
			Vector2 touch1PrePosition = touch1.position - touch1.deltaPosition;
			float prevMagnitude = (touch0PrePosition - touch1PrePosition).magnitude;
			float currMagnitude = (touch0.position - touch1.position).magnitude;
			float difference = prevMagnitude - currMagnitude;
			// Fingers moving apart make difference negative and bring the camera closer, and the
			// step grows with distance. A 100-pixel pinch-in at 0.02 s, zoomRate 10 and distance 8
			// adds 100 × 0.02 × 10 × 0.0025 × 8 = 0.4.
			desiredDistance += difference * Time.deltaTime * zoomRate * 0.0025f * Mathf.Abs(desiredDistance);
		}

		if (Input.touchCount == 1)
		{ // Enable swipe camera horizontal and vertical rotation
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				Vector2 SwipeDirection = Input.GetTouch(0).deltaPosition;
				// With xSpeed 5, a 100-pixel swipe turns the camera 1 degree.
				xDeg += SwipeDirection.x * xSpeed * 0.002f;
				yDeg -= SwipeDirection.y * ySpeed * 0.002f;
				yDeg = ClampAngle(yDeg, yMinLimit, yMaxLimit);
			}
		}

		desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
		currentRotation = transform.rotation;
		rotation = Quaternion.Lerp(currentRotation, desiredRotation, Time.deltaTime * zoomDampening);
		transform.rotation = rotation;

		#region Right mouse to move camera in unity editor to see
		if (Input.GetMouseButtonDown(1))
		{
			FirstPosition = Input.mousePosition;
			lastOffset = targetOffset;
		}

		if (Input.GetMouseButton(1))
		{
			SecondPosition = Input.mousePosition;
			delta = SecondPosition - FirstPosition;
		}

		bool isSecondScene = false;

		// Checked before the clamp below, which would otherwise hide the overshoot.
		if(desiredDistance > maxDistance && MyClubManager.Instance.needToGoBack)
		{
			isSecondScene = true;
		}

		#endregion

		desiredDistance = Mathf.Clamp(desiredDistance, minDistance, maxDistance);
		currentDistance = Mathf.Lerp(currentDistance, desiredDistance, Time.deltaTime * zoomDampening);
		// Places the camera currentDistance behind the target along its viewing direction.
		position = this.target.transform.position - (rotation * Vector3.forward * currentDistance);
		// Removes about 3 × deltaTime of the remaining offset each frame.
		targetOffset = Vector3.Lerp(targetOffset, Vector3.zero, 3 * Time.deltaTime);

		position -= targetOffset;
		transform.position = position;

		if (isSecondScene)
        {
            // Down now and up 0.1 s later in GoHome count as a short click, which opens the
            // stadium through OnBuildingClick.
            MyClubManager.Instance.stadiumTarget.OnMouseDown();
            desiredDistance = MyClubManager.Instance.stadiumTarget.maxDistance;
			StartCoroutine(GoHome());
        }

	}

    IEnumerator GoHome()
    {
        yield return new WaitForSeconds(0.1f);
        MyClubManager.Instance.stadiumTarget.OnMouseUp();
    }

    static float ClampAngle(float angle, float min, float max)
	{
		// Wraps the angle once by a full turn before clamping it to the limits.
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}
}
