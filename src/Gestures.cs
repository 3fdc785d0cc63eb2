/*
 * Moves, scales and rotates the page object this component sits on, using mouse, touch or
 * arrow-key input. ManageInput is the per-call entry point: in the editor and on Windows, Android
 * and macOS players it only drags with the mouse, while on other platforms one finger drags and
 * two fingers either pinch-scale or twist-rotate. Twist speed decays on each call, and once it is
 * slow the z rotation snaps to a multiple of 90 degrees when within 10 degrees of one. Scale is
 * clamped between limits read in OnEnable, and scale and rotation changes are reported to the GUI
 * panels.
 */
using UnityEngine;

public class Gestures : MonoBehaviour
{
	private Transform thisTransform;
	private PageObject objectScript;
	/// <summary>
	/// Converts average finger speed in pixels into twist degrees, together with Time.deltaTime and
	/// a further factor of 5.
	/// </summary>
	public	float	twistScreenToWorldRatio = 5.0f;
	/// <summary>
	/// Dot-product threshold a finger's sideways motion must pass to start a twist; twistMin
	/// returns to this value whenever the twist slows to a stop.
	/// </summary>
	private float	twistActivatesAt = 0.8f;
	/// <summary>
	/// Lower threshold used once a twist has started, so an ongoing twist continues more easily
	/// than a new one begins.
	/// </summary>
	private	float	twistActiveValue = 0.6f;
	
	/// <summary>
	/// Offset from the pointer's world point to the object, captured at press so the object keeps
	/// its grip point instead of jumping to the pointer.
	/// </summary>
	private Vector3	posOffset = Vector3.zero;
	/// <summary>
	/// Finger distance in pixels from the last two-finger call that was not a Began; the pinch
	/// compares against it.
	/// </summary>
	private float	lastf0f1Dist;
	private float	twistSpeed;
	private float	twistMin;
	private bool	isTwistOn;
	/// <summary>
	/// Set when a second finger lands, so the next one-finger move recaptures posOffset.
	/// </summary>
	private bool	isMultiTouchStarted;
	private bool	isZoomOn;

	private float	maxUnitSize;
	private float	minUnitSize = 0.05f;

	// Use this for initialization
	void Awake ()
	{
		thisTransform = this.gameObject.transform;
		objectScript = thisTransform.GetComponent<PageObject>();
		twistMin = twistActivatesAt;
	}

	void OnEnable()
	{
		// The int cast truncates, e.g. a MaxScaleSize of 3.7 becomes 3.
		// GUIBackgroundPanel.instance must exist when this component is enabled.
		maxUnitSize = (int)objectScript.MaxScaleSize;
		minUnitSize = GUIBackgroundPanel.instance.MinPageObjectSize;
	}

	public void ManageInput()
	{
		if (null == thisTransform)
		{
			thisTransform = this.gameObject.transform;  //Somehow thisTransform is null
			if (null == thisTransform)
			{
				return;
			}
		}
		
		// Returning here means the touch gestures, twist decay and 90-degree snapping never run on
		// these platforms.
		if (Application.isEditor ||
		    Application.platform == RuntimePlatform.WindowsPlayer ||
		    Application.platform == RuntimePlatform.Android ||
		    Application.platform == RuntimePlatform.OSXPlayer ||
		    Application.platform == RuntimePlatform.OSXEditor)
		{
			ManagePositionFromMouseDown();
			return;
		}
		if (Input.touchCount == 1)
		{// Position -  If there is one touch on the device...
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began)
			{
				Vector3 wp = Camera.main.ScreenToWorldPoint(touch.position);
				posOffset = new Vector3(thisTransform.position.x - wp.x, thisTransform.position.y - wp.y, 0);
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				if (isMultiTouchStarted)
				{
					// Recapture the offset after a two-finger gesture, or the object would jump by
					// however far the remaining finger is from the old grip point.
					isMultiTouchStarted = false;
					Vector3 wp = Camera.main.ScreenToWorldPoint(touch.position);
					posOffset = new Vector3(thisTransform.position.x - wp.x, thisTransform.position.y - wp.y, 0);
				}
				Vector3 touchPoint = Camera.main.ScreenToWorldPoint(touch.position);
				// Only x and y follow the pointer; z is kept so the object's depth order is
				// unchanged.
				thisTransform.position = new Vector3(touchPoint.x, touchPoint.y, thisTransform.position.z);
				thisTransform.position += posOffset;
			}
		}
		else if(Input.touchCount == 2)
		{
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);
			
			if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
			{
				// The frame a finger lands is skipped entirely, so neither the deltas nor
				// lastf0f1Dist are used or updated.
				isMultiTouchStarted = true;
				return;
			}
			
			Vector3 f0Position = new Vector3(touch0.position.x, touch0.position.y, 0);
			Vector3 f1Position = new Vector3(touch1.position.x, touch1.position.y, 0);
			
			Vector3 v0Direction = new Vector3(touch0.deltaPosition.x, touch0.deltaPosition.y, 0);
			Vector3 v1Direction = new Vector3(touch1.deltaPosition.x, touch1.deltaPosition.y, 0);
			
			float f0f1Dist = Vector3.Distance(touch0.position, touch1.position);
			
			if (touch0.phase == TouchPhase.Moved && touch1.phase == TouchPhase.Moved)
			{ // Twist - if moving both fingers...
				
				
				Vector3 v0DirectionN = v0Direction.normalized;
				Vector3 v1DirectionN = v1Direction.normalized;
				
				
				// Near -1 means the fingers move in opposite directions. A finger with zero delta
				// normalizes to a zero vector and gives a dot of 0, so no pinch.
				float dotProduct = Vector3.Dot(v0DirectionN, v1DirectionN);
				
				isZoomOn = false;
				// Pinch only when no twist was detected on the previous call and the finger
				// distance changed by more than 2 pixels.
				if (!isTwistOn && dotProduct < -0.8f)
				{
					float diff = f0f1Dist - lastf0f1Dist;
					if(Mathf.Abs(diff) > 2f)
					{
						// Fixed step per call, not scaled by Time.deltaTime.
						float speed = 0.6f;
						
						float unitSize;
						if (objectScript.Type != ePageObjectToolType.TEXT)
						{
							unitSize = thisTransform.localScale.x;
						}
						else
						{
							// Text is measured at five times its scale, e.g. localScale.x 0.2
							// gives 1.0; after +0.6 it is 1.6, stored back as 0.32.
							unitSize = thisTransform.localScale.x * 5f;//text scale limit change
						}
						
						if(f0f1Dist > lastf0f1Dist)
						{
							unitSize += speed;
							if(unitSize > maxUnitSize)
							{
								unitSize = maxUnitSize;
							}
						}
						else if(f0f1Dist < lastf0f1Dist)
						{
							unitSize -= speed;
							if(unitSize < minUnitSize)
							{
								unitSize = minUnitSize;
							}
						}
						
						if (objectScript.Type != ePageObjectToolType.TEXT)
						{
							thisTransform.localScale = new Vector3(unitSize, unitSize, thisTransform.localScale.z);
						}
						else
						{
							thisTransform.localScale = new Vector3(unitSize / 5f, unitSize / 5f, thisTransform.localScale.z);//text scale limit change
						}
						
						isZoomOn = true;
					}
				}
				
				// Cleared every two-finger move, so only a twist found in this call blocks the
				// pinch on the next.
				isTwistOn = false;
				
				if( !isZoomOn)
				{
						if ( v0Direction.magnitude > 0.55f || v1Direction.magnitude > 0.55f )
						{
							// The cross product with forward gives the in-screen perpendicular to
							// the finger line: fingers along (1,0,0) give (0,-1,0), so finger 0
							// moving down scores a positive dot and a positive twistSpeed.
							Vector3 touchesDirection = (f1Position - f0Position).normalized;
							float directionSpeed;
							Vector3 cross = Vector3.Cross(touchesDirection, Vector3.forward);
							if(Vector3.Dot(v0DirectionN, cross) > twistMin)
							{
								twistMin = twistActiveValue;
								
								directionSpeed = (v0Direction.magnitude + v1Direction.magnitude) / 2f;
								// E.g. deltas of 10 and 6 pixels average 8; with deltaTime 0.016
								// this is 8 × 0.016 × 5 × 5 = 3.2 degrees per call.
								twistSpeed = directionSpeed * Time.deltaTime * twistScreenToWorldRatio * 5f;
								
								isTwistOn = true;
							}
							else if(Vector3.Dot(v0DirectionN, cross) < -twistMin)
							{
								twistMin = twistActiveValue;
								
								directionSpeed = ((v0Direction.magnitude + v1Direction.magnitude) / 2f);
								twistSpeed = -1f * directionSpeed * Time.deltaTime * twistScreenToWorldRatio * 5f;
								
								isTwistOn = true;
							}
						}
				}
			}
			lastf0f1Dist = f0f1Dist;
		}

		// Decays the twist on every call, including calls with no touch; at deltaTime 0.016 the
		// speed keeps 92% each call.
		twistSpeed *= 1f - Time.deltaTime * 5f;
		
		bool bIsFlipped = false;
		if (objectScript.Type == ePageObjectToolType.SHAPE)
		{
			PageShape shape = (PageShape)objectScript;
			bIsFlipped = shape.IsObjectFlipped();
		}
		else if (objectScript.Type == ePageObjectToolType.STAMP)
		{
			PageStamp stamp = (PageStamp)objectScript;
			bIsFlipped = stamp.IsObjectFlipped();
		}
		
		// Below 0.9 degrees per call the twist stops, the start threshold is restored, and the
		// angle is snapped.
		if (Mathf.Abs(twistSpeed) < 0.9f)
		{ // Nap around -- dull speed, fits to 90 degree
			twistMin = twistActivatesAt;
			twistSpeed = 0;
			
			float currentZ = thisTransform.localEulerAngles.z;
			// E.g. z 95 gives offset 5, under 10, so it snaps to 90; z 268 gives 88, over 80, so
			// it snaps to 270. Offsets between 10 and 80 leave the angle alone.
			float currZ90offset = currentZ % 90.0f;
			float snapOffset = 0.0f;
			if (bIsFlipped)
				snapOffset = 180.0f;
			if (currZ90offset < 10.0f)
			{
				if (currentZ < 90.0f)
				{
					// Sets world angles, with x cleared and y set to 180 for flipped objects.
					thisTransform.eulerAngles = new Vector3(0, snapOffset, 0);
				}
				else if (currentZ < 180.0f)
				{
					thisTransform.eulerAngles = new Vector3(0, snapOffset, 90);
				}
				else if (currentZ < 270.0f)
				{
					thisTransform.eulerAngles = new Vector3(0, snapOffset, 180);
				}
				else if (currentZ < 360.0f)
				{
					thisTransform.eulerAngles = new Vector3(0, snapOffset, 270);
				}
			}
			else if (currZ90offset > 80.0f)
			{
				if (currentZ > 270.0f)
				{
					thisTransform.eulerAngles = new Vector3(0, snapOffset, 0);
				}
				else if (currentZ > 180.0f)
				{
					thisTransform.eulerAngles = new Vector3(0, snapOffset, 270);
				}
				else if (currentZ > 90.0f)
				{
					thisTransform.eulerAngles = new Vector3(0, snapOffset, 180);
				}
				else if (currentZ > 0.0f)
				{
					thisTransform.eulerAngles = new Vector3(0, snapOffset, 90);
				}
			}
		}
		else if (objectScript.Type == ePageObjectToolType.SHAPE || objectScript.Type == ePageObjectToolType.STAMP)
		{
			// A flipped shape or stamp gets the twist negated.
			if (!bIsFlipped)
			{
				thisTransform.localRotation *= Quaternion.Euler(0f,0f,twistSpeed);
			}
			else
			{
				thisTransform.localRotation *= Quaternion.Euler(0f,0f,-twistSpeed);
			}
		}
		else
		{
			thisTransform.localRotation *= Quaternion.Euler(0f,0f,twistSpeed);			
		}
		// Rotation is reported on every call, even when unchanged.
		GUICameraIcons.instance.UpdateRotation(thisTransform.localRotation);
		
		if(isZoomOn)
		{
			UpdateGUIRangeSlider();
		}
	}
	
	private void UpdateGUIRangeSlider()
	{
		float unitSize;
		if (objectScript.Type != ePageObjectToolType.TEXT)
		{
			unitSize = thisTransform.localScale.x;
		}
		else
		{
			unitSize = thisTransform.localScale.x * 5f;//text scale limit change (?)
		}
		
		// Maps size to 0–1, e.g. min 0.05, max 3 and size 1.525 give (1.475 / 2.95) = 0.5.
		float percentValue = (unitSize - minUnitSize) / (maxUnitSize - minUnitSize);
		GUIBackgroundPanel.instance.UpdateRangeByPercentage(percentValue);
	}
	
	public void ManagePositionFromMouseDown()
	{
		// Captures the grip offset on the press frame, and the held branch below then applies it
		// on that same frame.
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			posOffset = new Vector3(thisTransform.position.x - wp.x, thisTransform.position.y - wp.y, 0);
		}
		if (Input.GetMouseButton(0))
		{
			Vector3 mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			thisTransform.position = new Vector3(mousePoint.x, mousePoint.y, thisTransform.position.z);
			thisTransform.position += posOffset;
		}
	}
	
	public void ManageRotationFromKeys()
	{ // Rotate ---
		// 80 degrees per second; shapes and stamps that are flipped turn the opposite way for the
		// same key.
		float rotateSpeed = 80.0f * Time.deltaTime;
		if(Input.GetKey(KeyCode.LeftArrow))
		{
			// rotation speed for ios / KeyCode.Left or KeyCode.Right 
			if (objectScript.Type == ePageObjectToolType.SHAPE)
			{
				PageShape shape = (PageShape)objectScript;
				if (!shape.IsObjectFlipped())
				{
					base.transform.localRotation *= Quaternion.Euler(0,0,rotateSpeed);
				}
				else
				{
					base.transform.localRotation *= Quaternion.Euler(0,0,-rotateSpeed);
				}
			}
			else if (objectScript.Type == ePageObjectToolType.STAMP)
			{
				PageStamp stamp = (PageStamp)objectScript;
				if (!stamp.IsObjectFlipped())
				{
					base.transform.localRotation *= Quaternion.Euler(0,0,rotateSpeed);
				}
				else
				{
					base.transform.localRotation *= Quaternion.Euler(0,0,-rotateSpeed);
				}
			}
			else
				base.transform.localRotation *= Quaternion.Euler(0,0,rotateSpeed);
			
			GUICameraIcons.instance.UpdateRotation(base.transform.localRotation);
		}
		
		if(Input.GetKey(KeyCode.RightArrow))
		{
			if (objectScript.Type == ePageObjectToolType.SHAPE)
			{
				PageShape shape = (PageShape)objectScript;
				if (!shape.IsObjectFlipped())
				{
					base.transform.localRotation *= Quaternion.Euler(0,0,-rotateSpeed);
				}
				else
				{
					base.transform.localRotation *= Quaternion.Euler(0,0,rotateSpeed);
				}
			}
			else if (objectScript.Type == ePageObjectToolType.STAMP)
			{
				PageStamp stamp = (PageStamp)objectScript;
				if (!stamp.IsObjectFlipped())
				{
					base.transform.localRotation *= Quaternion.Euler(0,0,-rotateSpeed);
				}
				else
				{
					base.transform.localRotation *= Quaternion.Euler(0,0,rotateSpeed);
				}
			}
			else
				base.transform.localRotation *= Quaternion.Euler(0,0,-rotateSpeed);
			
			GUICameraIcons.instance.UpdateRotation(base.transform.localRotation);
		}
	}
	
	public void ManageScalingFromKeys()
	{ // Scale ---
		// 15 size units per second, clamped to the same limits as the pinch; Up takes priority
		// when both keys are held.
		float scaleSpeed = 15.0f * Time.deltaTime;
		float unitSize;
		if(Input.GetKey(KeyCode.UpArrow))
		{
			if (objectScript.Type != ePageObjectToolType.TEXT)
			{
				unitSize = thisTransform.localScale.x;
			}
			else
			{
				unitSize = thisTransform.localScale.x * 5f;//text scale limit change
			}
			
			unitSize += scaleSpeed;
			if(unitSize > maxUnitSize)
			{
				unitSize = maxUnitSize;
			}
			if (objectScript.Type != ePageObjectToolType.TEXT)
			{
				thisTransform.localScale = new Vector3(unitSize, unitSize, thisTransform.localScale.z);
			}
			else
			{
				thisTransform.localScale = new Vector3(unitSize / 5f, unitSize / 5f, thisTransform.localScale.z);//text scale limit change
			}
			
			isZoomOn = true;
		}
		else if(Input.GetKey(KeyCode.DownArrow))
		{
			if (objectScript.Type != ePageObjectToolType.TEXT)
			{
				unitSize = thisTransform.localScale.x;
			}
			else
			{
				unitSize =thisTransform.localScale.x * 5f;//text scale limit change
			}
			
			unitSize -= scaleSpeed;
			if(unitSize < minUnitSize)
			{
				unitSize = minUnitSize;
			}
			if (objectScript.Type != ePageObjectToolType.TEXT)
			{
				thisTransform.localScale = new Vector3(unitSize, unitSize, thisTransform.localScale.z);
			}
			else
			{
				thisTransform.localScale = new Vector3(unitSize / 5f, unitSize / 5f, thisTransform.localScale.z);//text scale limit change
			}
			
			isZoomOn = true;
		}
		
		if(isZoomOn)
		{
			UpdateGUIRangeSlider();
			// Cleared here after the slider update; ManageInput clears it only at the start of a
			// two-finger move.
			isZoomOn = false;
		}
	}
}
