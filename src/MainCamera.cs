/*
 * Drives zoom and pan for two orthographic cameras, a main one and a paint surface one, and keeps
 * them in step. While the app is in zoom mode, Update reads keys and mouse or touches. It writes
 * only a target size and position, clamps the position to a border, and raises two flags.
 * LateUpdate then applies those targets to both cameras, their transforms and a box collider,
 * records them as the last view, and clears the flags. The public zoom methods and ResetCamera
 * apply their changes at once and clear the flags, so LateUpdate does not overwrite them.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
	public Camera			thisCamera = null;
	public Camera			paintSurfaceCamera = null;
	
	private const float		DEFAULT_ORTHO_SIZE = 10.0f;
	/// <summary>
	/// Size change per frame while a zoom key is held or a pinch is detected.
	/// </summary>
	private const float		zoomStep = 0.12f;
	/// <summary>
	/// maxZoom is the smallest size allowed (most zoomed in) and minZoom the largest; Update clamps
	/// currentOrthoSize between them.
	/// </summary>
	private const float		maxZoom = 3.0f;
	private const float		minZoom = 10.0f;
	/// <summary>
	/// Bounds of moveStep: 0.17 at the default size and 0.007 at the smallest size, matching the
	/// touch zoom formula.
	/// </summary>
	private const float		maxMove = 0.17f;
	private const float		minMove = 0.007f;
	/// <summary>
	/// World units moved per pixel of touch movement, or per frame of a held arrow key; touch zoom
	/// rescales it and ResetCamera restores maxMove.
	/// </summary>
	private float			moveStep = maxMove;
	private Vector3			moveDir = Vector3.zero;
	
	/// <summary>
	/// Target size written by input handling; LateUpdate copies it to both cameras.
	/// </summary>
	private float			currentOrthoSize = DEFAULT_ORTHO_SIZE;
	/// <summary>
	/// View last applied by LateUpdate or restored by ResetCamera; DoubleTapZoomCamera uses it to
	/// return to a previous zoom.
	/// </summary>
	private float			lastOrthoSize = DEFAULT_ORTHO_SIZE;
	/// <summary>
	/// Target x and y written by input handling and clamped to the border before LateUpdate applies
	/// them.
	/// </summary>
	private Vector3			currentPosition = Vector3.zero;
	private Vector3			lastPosition = Vector3.zero;
	/// <summary>
	/// Half the horizontal extent of the view at currentOrthoSize, recomputed from the screen width
	/// before each border check.
	/// </summary>
	private float			adjustedWidth;
	/// <summary>
	/// Half the horizontal border width, set once in Start: 15 when the screen is 480 or 960 pixels
	/// wide, else 13.32.
	/// </summary>
	private float			maxDragWidth;
	
	private Transform		mTransform = null;
	private Transform		paintSurfaceTransform = null;
	
	/// <summary>
	/// Per-frame requests raised in Update and consumed, then cleared, by LateUpdate.
	/// </summary>
	private bool			isZoomUpdateRequired = false;
	private bool			isDragUpdateRequired = false;
	/// <summary>
	/// Mouse position and camera target at button press; mouse drags move relative to these, not
	/// frame by frame.
	/// </summary>
	private Vector2			DragStartMousePos;
	private Vector3			DragStartPos;
	private bool			bDragMouseDown = false;
	/// <summary>
	/// Finger distance from the previous two-touch frame, compared to tell a pinch in from a pinch
	/// out.
	/// </summary>
	private float			lastf0f1Dist = 0;

	public static MainCamera instance;
	
	/// <summary>
	/// Collider on this object, resized to twice the size on each zoom.
	/// </summary>
	private BoxCollider		mCollider = null;
	
	#region EVENT LISTENERS

	/// <summary>
	/// Maps a percent clamped to 0..1 onto a size from 10 down to 3, so 0.5 gives 6.5, and flags it
	/// for LateUpdate.
	/// </summary>
	public void OnSetOrthoSizeByPercentEvent(float percentage)
	{
		if ( percentage < 0 )
		{
			percentage = 0;
		}
		else if ( percentage > 1.0f )
		{
			percentage = 1.0f;
		}
		
		// 3 ~ 10
		currentOrthoSize = 10.0f - (10.0f - 3.0f) * ( percentage );
		// On a 480-wide screen at size 6.5: 6.5*2*0.5*3 = 19.5, halved to 9.75, so with
		// maxDragWidth 15 the x position must lie within -5.25..5.25.
		if ( 480 == Screen.width || 960 == Screen.width ) //iPhone
		{
			adjustedWidth = currentOrthoSize * 2.0f * ( 1.0f - 0.5f ) * 3.0f;
		}
		else
		{
			adjustedWidth = currentOrthoSize * 2.0f * ( 1.0f - 0.667f ) * 4.0f;
		}
		adjustedWidth *= 0.5f;
		
		isZoomUpdateRequired = true;
		
		currentPosition = mTransform.position;
		// If the new size would push the current view past the border on any side, the camera is
		// reset to the default view instead of clamped; ResetCamera also clears
		// isZoomUpdateRequired, so the requested size is dropped.
		if ( currentPosition.x - adjustedWidth < -maxDragWidth )
		{
			ResetCamera();
		}
		if ( currentPosition.x + adjustedWidth > maxDragWidth )
		{
			ResetCamera();
		}
		if ( currentPosition.y + currentOrthoSize > DEFAULT_ORTHO_SIZE )
		{
			ResetCamera();
		}
		if ( currentPosition.y - currentOrthoSize < -DEFAULT_ORTHO_SIZE )
		{
			ResetCamera();
		}
	}

	#endregion


	#region PUBLIC METHODS

	/// <summary>
	/// True whenever the target size differs from the default by exact float comparison; a panned
	/// view at the default size counts as not zoomed.
	/// </summary>
	public bool IsCameraZoomed()
	{
		Debug.Log("CAM SIZE: " + currentOrthoSize + " : POS X: " + lastPosition.x + " : POS Y: " + lastPosition.y);

		if( currentOrthoSize != DEFAULT_ORTHO_SIZE )
			return true;

		return false;
	}

	/// <summary>
	/// Double-tap toggle. At the default size it restores the last recorded zoom and position, or
	/// zooms to the fixed size 5 when none was recorded (last size default and last position at the
	/// origin). When zoomed, it returns to the default view.
	/// </summary>
	public void DoubleTapZoomCamera()
	{
		if( currentOrthoSize == DEFAULT_ORTHO_SIZE )
		{
			if( lastOrthoSize == DEFAULT_ORTHO_SIZE && lastPosition.x == 0 && lastPosition.y == 0 )
			{
				FixedZoomInCamera();
			}
			else
			{
				LastZoomInCamera();
			}
		}
		else
		{
			FixedZoomOutCamera();
		}
	}
	
	/// <summary>
	/// Applies lastOrthoSize and lastPosition directly to both cameras, keeping each transform's
	/// own z. It clears the flags so LateUpdate this frame does not reapply older targets.
	/// </summary>
	public void LastZoomInCamera()
	{
		currentOrthoSize = lastOrthoSize;
		thisCamera.orthographicSize = currentOrthoSize;
		paintSurfaceCamera.orthographicSize = currentOrthoSize;
		
		mCollider.size = new Vector3(currentOrthoSize * 2.0f, currentOrthoSize * 2.0f, 1.0f);
		
		currentPosition = lastPosition;
		currentPosition = new Vector3(currentPosition.x, currentPosition.y, mTransform.position.z);
		mTransform.position = currentPosition;
		
		currentPosition = new Vector3(currentPosition.x, currentPosition.y, paintSurfaceTransform.position.z);
		paintSurfaceTransform.position = currentPosition;
		
		isZoomUpdateRequired = false;
		isDragUpdateRequired = false;
	}

	/// <summary>
	/// Sets size 5 at once without moving either camera; lastOrthoSize is not updated here.
	/// </summary>
	public void FixedZoomInCamera()
	{
		currentOrthoSize = 5.0f;
		thisCamera.orthographicSize = currentOrthoSize;
		paintSurfaceCamera.orthographicSize = currentOrthoSize;
		
		mCollider.size = new Vector3(currentOrthoSize * 2.0f, currentOrthoSize * 2.0f, 1.0f);
		
		isZoomUpdateRequired = false;
		isDragUpdateRequired = false;
	}

	/// <summary>
	/// Returns to the default size and the origin but leaves lastOrthoSize and lastPosition
	/// untouched, so a following DoubleTapZoomCamera can restore the earlier zoom.
	/// </summary>
	public void FixedZoomOutCamera()
	{
		currentOrthoSize = DEFAULT_ORTHO_SIZE;
		thisCamera.orthographicSize = currentOrthoSize;
		paintSurfaceCamera.orthographicSize = currentOrthoSize;
		
		mCollider.size = new Vector3(currentOrthoSize * 2.0f, currentOrthoSize * 2.0f, 1.0f);
		
		currentPosition = mTransform.position;
		mTransform.position = new Vector3(0.0f, 0.0f, currentPosition.z);
		
		currentPosition = paintSurfaceTransform.position;
		paintSurfaceTransform.position = new Vector3(0.0f, 0.0f, currentPosition.z);
		
		currentPosition = Vector3.zero;
		
		isZoomUpdateRequired = false;
		isDragUpdateRequired = false;
	}

	/// <summary>
	/// Full reset: default size and origin for both the targets and the remembered values, the
	/// slider moved to 0 and pan speed back to maxMove. Unlike FixedZoomOutCamera, it forgets the
	/// last zoom.
	/// </summary>
	public void ResetCamera()
	{
		currentOrthoSize = lastOrthoSize = DEFAULT_ORTHO_SIZE;
		
		thisCamera.orthographicSize = currentOrthoSize;
		paintSurfaceCamera.orthographicSize = currentOrthoSize;
		
		if ( null != GUIBackgroundPanel.instance )
		{
			UpdateToolbarSlider();
		}
		currentPosition = mTransform.position;
		mTransform.position = new Vector3(0.0f, 0.0f, currentPosition.z);
		
		currentPosition = paintSurfaceTransform.position;
		paintSurfaceTransform.position = new Vector3(0.0f, 0.0f, currentPosition.z);
		
		currentPosition = lastPosition = Vector3.zero;
		
		moveStep = maxMove;
		
		isZoomUpdateRequired = false;
		isDragUpdateRequired = false;
	}

	/// <summary>
	/// Inverse of the percent mapping: size 3 gives 1, size 10 gives 0 and size 6.5 gives 0.5.
	/// </summary>
	public void UpdateToolbarSlider()
	{
		float percent = 1.0f - ((currentOrthoSize - 3.0f) / 7.0f);
		GUIBackgroundPanel.instance.UpdateRangeByPercentage(percent);
	}
	
	#endregion
	
	
	#region UNITY MONOBEHAVIOUR METHODS
	
	/// <summary>
	/// Caches the transforms and collider used by every zoom method, and forces the main camera
	/// orthographic because all zooming works through orthographicSize.
	/// </summary>
	void Awake()
	{
		instance = this;
		mTransform = gameObject.transform;
		paintSurfaceTransform = paintSurfaceCamera.gameObject.transform;
		
		if ( !thisCamera.isOrthoGraphic )
		{
			thisCamera.isOrthoGraphic = true;
		}
		
		mCollider = mTransform.GetComponent<BoxCollider>();
	}
	
	// Use this for initialization
	void Start()
	{
		// ResetCamera does not read maxDragWidth, so it can run before the border width is set
		// below.
		ResetCamera();
		
		if ( 480 == Screen.width || 960 == Screen.width ) //iPhone
		{
			maxDragWidth = 30.0f;
		}
		else
		{
			maxDragWidth = 26.64f;
		}

		maxDragWidth *= 0.5f;
	}
	
	// Update is called once per frame
	void Update()
	{
		if ( null == mTransform )
		{
			mTransform = gameObject.transform;
			if ( null == mTransform )
			{
				return;
			}
		}

		// Input handling and border clamping happen only in zoom mode.
		if ( PaintAppManager.instance.CurrentPaintAppState == PaintAppManager.ePaintAppState.ZOOM_MODE )
		{
			// Editor, Android and desktop players take the key and mouse path; every other
			// platform takes the touch path.
			if ( Application.isEditor || 
				 Application.platform == RuntimePlatform.Android ||
				 Application.platform == RuntimePlatform.OSXEditor ||
				 Application.platform == RuntimePlatform.WindowsPlayer ||
				 Application.platform == RuntimePlatform.OSXPlayer )
			{
				#region mouse or keyboard control
				if ( Input.GetKey(KeyCode.I) ) //Zoom In
				{
					currentOrthoSize -= zoomStep;
					if ( maxZoom > currentOrthoSize )
					{
						currentOrthoSize = maxZoom;
					}
					
					UpdateToolbarSlider();
					
					isZoomUpdateRequired = true;
				}
				else if ( Input.GetKey(KeyCode.O) ) //Zoom Out
				{
					currentOrthoSize += zoomStep;
					if ( minZoom < currentOrthoSize )
					{
						currentOrthoSize = minZoom;
						// Reaching the largest size also recenters the target position.
						currentPosition = Vector3.zero;
						isDragUpdateRequired = true;
					}
					
					UpdateToolbarSlider();
					
					isZoomUpdateRequired = true;
				}
				else if ( Input.GetKeyDown(KeyCode.R) )
				{
					// R resets only when the view is not already at the default size and origin.
					if ( currentOrthoSize != DEFAULT_ORTHO_SIZE || 
						currentPosition.x != 0 || 
						currentPosition.y != 0 )
					{
						ResetCamera();
					}
				}
				else if ( Input.GetKey(KeyCode.UpArrow) ) //Up
				{
					currentPosition = new Vector3( currentPosition.x, currentPosition.y + moveStep, 0.0f );
					isDragUpdateRequired = true;
				}
				else if ( Input.GetKey(KeyCode.LeftArrow) ) //Left
				{
					currentPosition = new Vector3( currentPosition.x - moveStep, currentPosition.y, 0.0f );
					isDragUpdateRequired = true;
				}
				else if ( Input.GetKey(KeyCode.DownArrow) ) //Down
				{
					currentPosition = new Vector3( currentPosition.x, currentPosition.y - moveStep, 0.0f );
					isDragUpdateRequired = true;
				}
				else if ( Input.GetKey(KeyCode.RightArrow) ) //Right
				{
					currentPosition = new Vector3( currentPosition.x + moveStep, currentPosition.y, 0.0f );
					isDragUpdateRequired = true;
				}
				
				// A press is ignored while a zoom is pending, so a drag cannot begin in the same
				// frame as a key zoom.
				if ( Input.GetMouseButtonDown(0) && false == isZoomUpdateRequired )
				{
					bDragMouseDown = true;
					DragStartMousePos = new Vector2( Input.mousePosition.x, Input.mousePosition.y );
					DragStartPos = new Vector3( currentPosition.x, currentPosition.y, currentPosition.z );
				}
				if ( Input.GetMouseButtonUp(0) )
				{
					bDragMouseDown = false;
				}
				
				// The target is computed from the press position: dragging the mouse 100 pixels
				// right puts the camera 3 units left of where it started, so the picture follows
				// the pointer. It is skipped when a move is already flagged this frame.
				if ( true == bDragMouseDown && false == isZoomUpdateRequired )
				{
					Vector3 dragMoveAmount = new Vector3(Input.mousePosition.x - DragStartMousePos.x, Input.mousePosition.y - DragStartMousePos.y, 0.0f);
					if (!isDragUpdateRequired)
					{
						moveDir = dragMoveAmount;
						moveDir *= 0.03f;
						currentPosition = new Vector3( DragStartPos.x - moveDir.x, DragStartPos.y - moveDir.y, 0.0f );
						
						isDragUpdateRequired = true;
					}
				}
				#endregion
			}
			else
			{
				#region touch control
				// Two touches moving in nearly opposite directions (dot product below -0.7), with
				// their distance changed by more than 2 pixels, count as a pinch; each such frame
				// changes the size by one zoomStep.
				if ( 2 == Input.touchCount ) //Zoom In Out
				{
					Touch touchZero = Input.GetTouch(0);
					Touch touchOne = Input.GetTouch(1);
					
					Vector3 f0Move = new Vector3(touchZero.deltaPosition.x, touchZero.deltaPosition.y, 0.0f);
					Vector3 f1Move = new Vector3(touchOne.deltaPosition.x, touchOne.deltaPosition.y, 0.0f);
					float f0f1Dist = Vector3.Distance(touchZero.position, touchOne.position);
					
					
					if ( touchZero.phase == TouchPhase.Moved && touchOne.phase == TouchPhase.Moved )
					{
						Vector3 f0moveDirN = f0Move.normalized;
						Vector3 f1moveDirN = f1Move.normalized;
						float dot = Vector3.Dot( f0moveDirN, f1moveDirN );
						
						if ( false == isZoomUpdateRequired )
						{
							if ( dot < -0.7f ) //Zoom Detected
							{
								float moveAmount = f0f1Dist - lastf0f1Dist;
								
								if ( Mathf.Abs(moveAmount) > 2.0f )
								{
									
									if ( f0f1Dist > lastf0f1Dist ) //Zoom In
									{
										currentOrthoSize -= zoomStep;
										if ( maxZoom > currentOrthoSize )
										{
											currentOrthoSize = maxZoom;
										}
										
										float ortho = 1.0f - ((currentOrthoSize - 3.0f) / 7.0f);

										// Scales pan speed with zoom: at size 10 ortho is 0 and
										// moveStep is 0.17; at size 3 ortho is 1 and moveStep is
										// 0.007, equal to minMove.
										moveStep = maxMove + (-0.163f * ortho);

										GUIBackgroundPanel.instance.UpdateRangeByPercentage(ortho);

										isZoomUpdateRequired = true;
									}
									else if ( f0f1Dist < lastf0f1Dist ) //Zoom Out
									{
										currentOrthoSize += zoomStep;
										if ( minZoom < currentOrthoSize )
										{
											currentOrthoSize = minZoom;
										}
										
										float ortho = 1.0f - ((currentOrthoSize - 3.0f) / 7.0f);
										
										moveStep = maxMove + (-0.163f * ortho);
										
										GUIBackgroundPanel.instance.UpdateRangeByPercentage(ortho);
										
										isZoomUpdateRequired = true;
									}
								}
							}
						}
					}
					
					// Updated on every two-touch frame, pinch or not, so the next frame compares
					// against the current spacing.
					lastf0f1Dist = f0f1Dist;
				}
				Debug.Log("here"+Input.touchCount);
				// Also runs with two fingers, using the first touch; the isZoomUpdateRequired
				// check keeps a pinch frame from also panning.
				if ( 1 <= Input.touchCount ) //Move
				{
					Touch touchZero = Input.GetTouch(0);
					
					Vector3 f0Move = new Vector3(touchZero.deltaPosition.x, touchZero.deltaPosition.y, 0.0f);
					
					
					if ( touchZero.phase == TouchPhase.Moved && false == isDragUpdateRequired && false == isZoomUpdateRequired )
					{
						// Pans by the pixel delta times moveStep, against the finger direction: at
						// the default size a 10 pixel swipe moves the target 1.7 units.
						if (f0Move.magnitude > 1.5f)
						{
							moveDir = f0Move;
							moveDir *= moveStep;
							currentPosition = new Vector3( currentPosition.x - moveDir.x, currentPosition.y - moveDir.y, 0.0f );
							
							isDragUpdateRequired = true;
						}
					}
				}
				#endregion
			}
			
			#region Move Within Border
			// Half view width grows with size. At size 10 it is 15 on 480- or 960-wide screens and
			// 13.32 elsewhere, exactly maxDragWidth, so x clamps to 0 at the default size.
			if( 480 == Screen.width || 960 == Screen.width ) //iPhone
			{
				adjustedWidth = currentOrthoSize * 2.0f * ( 1.0f - 0.5f ) * 3.0f;
			}
			else
			{
				adjustedWidth = currentOrthoSize * 2.0f * ( 1.0f - 0.667f ) * 4.0f;
			}
			adjustedWidth *= 0.5f;
			if ( true == isDragUpdateRequired || true == isZoomUpdateRequired )
			{
				// A zoom alone also sets the drag flag, so LateUpdate writes the clamped position
				// and the view stays inside the border after zooming.
				isDragUpdateRequired = true;
				if ( currentPosition.x - adjustedWidth < -maxDragWidth )
				{
					currentPosition = new Vector3( -maxDragWidth + adjustedWidth, currentPosition.y, 0.0f );
				}
				if ( currentPosition.x + adjustedWidth > maxDragWidth )
				{
					currentPosition = new Vector3( maxDragWidth - adjustedWidth, currentPosition.y, 0.0f );
				}
				// Vertical limits are fixed by the default size: y stays within ±(10 - size), e.g.
				// ±5 at size 5 and 0 at size 10.
				if ( currentPosition.y + currentOrthoSize > DEFAULT_ORTHO_SIZE )
				{
					currentPosition = new Vector3( currentPosition.x, DEFAULT_ORTHO_SIZE - currentOrthoSize, 0.0f );
				}
				if ( currentPosition.y - currentOrthoSize < -DEFAULT_ORTHO_SIZE )
				{
					currentPosition = new Vector3( currentPosition.x, -DEFAULT_ORTHO_SIZE + currentOrthoSize, 0.0f );
				}
			}
			#endregion
			
		}
	}
	
	/// <summary>
	/// Runs after every Update and applies the targets once per frame to both cameras.
	/// </summary>
	void LateUpdate()
	{
		if ( true == isZoomUpdateRequired  )
		{
			thisCamera.orthographicSize = currentOrthoSize;
			paintSurfaceCamera.orthographicSize = currentOrthoSize;
			
			mCollider.size = new Vector3(currentOrthoSize * 2.0f, currentOrthoSize * 2.0f, 1.0f);
			
			lastOrthoSize = currentOrthoSize;
			lastPosition = currentPosition;
		}
		
		if ( true == isDragUpdateRequired )
		{
			// Each transform keeps its own z; only x and y follow the target.
			currentPosition = new Vector3(currentPosition.x, currentPosition.y, mTransform.position.z);
			mTransform.position = currentPosition;
			
			currentPosition = new Vector3(currentPosition.x, currentPosition.y, paintSurfaceTransform.position.z);
			paintSurfaceTransform.position = currentPosition;
			
			lastOrthoSize = currentOrthoSize;
			lastPosition = currentPosition;
		}
		
		// Flags are cleared every frame, so each request lasts one frame only.
		isZoomUpdateRequired = false;
		isDragUpdateRequired = false;
	}
	
	#endregion
}
