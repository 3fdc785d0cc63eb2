/*
 * Draws the items of an FSItemList as a curved, scrollable strip of thumbnails with immediate-mode
 * GL after its camera renders. It also turns mouse or touch input into scrolling and a double-tap
 * event. SetItemList queues every item's thumbnail with ThumbnailManager, and Update calls that
 * manager's UpdateNetwork each frame. Update eases m_ThumbCirclePos, a fractional item index,
 * toward the dragged target. OnPostRender places the items around that index on an arc, eases each
 * item's own z-offset and tilt, and binds loaded images to six texture slots through
 * GetThumbScreenshot, drawing an animated placeholder where no image is cached yet.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThumbnailRenderer : MonoBehaviour
{
	public float m_ThumbCentreY = -5.0f;
	public Material m_ThumbMat0;
	public Material m_ThumbDownloadingMat;	
	public float m_ThumbCentreX;
	public Camera m_ThumbCamera;
	
	/// <summary>
	/// Number of texture slots in m_ThumbGuids, and the number of items OnPostRender considers each
	/// frame.
	/// </summary>
	private int m_maxThumbnails = 6;
	
	private enum eBrowserMode
	{
		IDLE,
		BROWSING,
	}
	
	private eBrowserMode m_BrowserMode;
	
	/// <summary>
	/// Fractional index of the item at the centre of the arc; 4.5 puts items 4 and 5 half a step
	/// either side of centre.
	/// </summary>
	private float m_ThumbCirclePos;
	private float m_DestThumbCirclePos;
	private bool m_bThumbCircleMouseDown;
	private float m_ThumbCircleMouseStartX;
	private float m_ThumbCircleMouseStartPos;
	
	/// <summary>
	/// Grows by 7 per second and picks the frame of the loading animation.
	/// </summary>
	private float m_ThumbDownloadCircleOffset;
	
	
	private int m_SelectedLevel;
	
	private float m_ThumbGlobalScale;
	private float m_GlobalMaxZOffset;
	
	// ITEM LIST
	FSItemList m_CurItemList;

	List<ThumbGuid> m_ThumbGuids;

	private bool m_bVisible;
	private bool m_bInputEnabled;

	/// <summary>
	/// Tap state kept across frames: a first release in the thumbnail area sets isSingleTapped and
	/// tapStartedAt, and a second one within 0.5 seconds fires OnThumbnailTapped.
	/// </summary>
	bool isSingleTapped = false;
	bool isDoubleTapped = false;
	bool isDragged = false;
	float tapStartedAt = 0.0f;


	void Start ()
	{
		m_BrowserMode = eBrowserMode.IDLE;
		
		m_ThumbMat0.mainTexture= ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(0);
		m_ThumbMat0.color = Color.white;
		
		m_ThumbGuids = new List<ThumbGuid>();
		for( int n=0; n<m_maxThumbnails; n++)
		{
			m_ThumbGuids.Add( new ThumbGuid() );
		}
		
		ResetSelection();
		
		m_bVisible = true;
		m_bInputEnabled = true;
	}

	public void ResetSelection()
	{
		m_ThumbCirclePos = 0.0f;
		m_DestThumbCirclePos = 0.0f;
		m_SelectedLevel = 0;
		
		m_bThumbCircleMouseDown = false;
		m_ThumbCircleMouseStartX = 0.0f;
		m_ThumbCircleMouseStartPos = 0.0f;
		
		m_ThumbDownloadCircleOffset = 0.0f;
	}
	
	public void SetSelectedItem( int CurItem )
	{
		if( m_CurItemList == null )
		{
			Debug.Log("Couldn't set selected thumbnail as no item list is set");
			return;
		}
		
		// Clamps into the list: with 10 items, 12 becomes 9, and an empty list gives -1 and then
		// 0.
		if( CurItem >= m_CurItemList.GetNumItems() )
			CurItem = m_CurItemList.GetNumItems()-1;
		if( CurItem < 0)
			CurItem = 0;
		
		// Setting both current and target positions jumps straight to the item with no easing.
		m_ThumbCirclePos = m_DestThumbCirclePos = (float)CurItem;
		m_SelectedLevel = CurItem;
	}
	
	public int GetSelectedItem()
	{
		return m_SelectedLevel;
	}

	public void SetVisible( bool bVisible )
	{
		m_bVisible = bVisible;
	}

	public bool IsInputEnabled()
	{
		return m_bInputEnabled;
	}

	public void SetInputEnabled( bool bInputEnabled )
	{
		m_bInputEnabled = bInputEnabled;
	}

	public delegate void ThumbnailRendererHandler();
	public static event ThumbnailRendererHandler OnThumbnailTapped;

	public void SetPosition( float CentreX, float CentreY )
	{
		m_ThumbCentreX = CentreX;
		m_ThumbCentreY = CentreY;
	}
	
	public void SetGlobalScale( float Scale = 0.7f)
	{
		m_ThumbGlobalScale = Scale;
	}
	
	public void SetGlobalMaxZOffset( float Offset=15.0f)
	{
		m_GlobalMaxZOffset = Offset;
	}
	
	public void SetSpacing( float Spacing )
	{
	}
	
	public void SetItemList( FSItemList ItemList )
	{
		m_CurItemList = ItemList;
		m_BrowserMode = eBrowserMode.BROWSING;
		
		int numitems = m_CurItemList.GetNumItems();
		if( numitems > 0) {
			for( int n= numitems-1; n>=0; n--)
			{
				// 9999 makes OnPostRender take the computed z-offset and angle outright on first
				// draw instead of easing in from an old value.
				m_CurItemList.GetItem(n).render_zoffset = 9999.0f;
				m_CurItemList.GetItem(n).render_angle = 9999.0f;
				// Queued last to first; UpdateNetwork takes requests from the end of the queue, so
				// item 0 loads first.
				ThumbnailManager.GetInstance().AddToNetThumbQueue(m_CurItemList.GetItem(n).guid, m_CurItemList.GetItem(n).is_local, m_CurItemList.GetItem(n).is_app_resource);
			}
			
			SetSelectedItem(0);
		}
	}

	void OnHelpEvent()
	{
		m_bInputEnabled = !m_bInputEnabled;
	}

	void Update ()
	{

		// Runs even when hidden or input is off, so queued thumbnails keep loading.
		ThumbnailManager.GetInstance().UpdateNetwork();
		
		if( m_bVisible && m_bInputEnabled)
		{
			UpdateForUserInput();
			UpdateUserThumbnailMovement();
		}
	}

	void UpdateForUserInput()
	{
		// In help mode, a release in the thumbnail area disables input and shows the help text for
		// the current panel; panels not listed show nothing.
		if (PopupManager.instance.CurrentGuiState == eGuiState.HELP)
		{
			if( Input.GetMouseButtonUp(0) && IsMouseWithinThumbArea() )
			{
				m_bInputEnabled=false;
				UIPanelBase panel = MainMenuManager.instance.menuPanelManager.CurrentPanel;

				switch(panel.name)
				{
					case "MainMenu":
						PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_THUMBRENDERER_SWIPE_SELECT_PACKS"));
					break;
					
					case "CommunityGallery":
						if(PlayerPrefs.GetString("NextPanelFunction") == "CommunityPicturesGallery"){
							PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_THUMBRENDERER_SWIPE_SELECT_PICS"));
						}else{
							PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_THUMBRENDERER_SWIPE_SELECT_STORIES"));
						}
						
					break;	
					case "Tutorials":
						PopupManager.instance.ShowHelpOk(TextManager.GetText("HELP_THUMBRENDERER_SWIPE_SELECT_TUTORIALS"));

					break;
				}
				
			}
		}
	
		else if (m_bInputEnabled){
			// Mouse path: a press clears the double-tap flag, and releases inside the area count
			// as taps.
			if( Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor ){
				if(Input.GetMouseButtonDown(0))
				{
					isDoubleTapped = false;
				}
				else if (Input.GetMouseButtonUp(0) && !isSingleTapped && IsMouseWithinThumbArea())
				{
					isSingleTapped = true;
					tapStartedAt = Time.time;
				}
				else if (Input.GetMouseButtonUp(0) && isSingleTapped && IsMouseWithinThumbArea())
				{
					isDoubleTapped = true;
					if (null != OnThumbnailTapped) OnThumbnailTapped();
				}
				
				// Both flags clear 0.5 seconds after the first tap, so a slower second tap starts
				// a new pair.
				if(isSingleTapped || isDoubleTapped)
				{
					if(Time.time - tapStartedAt > 0.5f)
					{
						isSingleTapped = false;
						isDoubleTapped = false;
					}
				}

			}
			
			else{
				
				if(Input.touchCount >= 1)
				{
					Touch theTouch = Input.GetTouch(0);
					if(theTouch.phase == TouchPhase.Began)
					{
						isDoubleTapped = false;
						isDragged = false;
					}
					else if(theTouch.phase == TouchPhase.Moved)
					{
						// Any movement cancels a pending tap, so a swipe never counts as one.
						isDragged = true;
						isSingleTapped = false;
						isDoubleTapped = false;
					}
					else if (theTouch.phase == TouchPhase.Ended && !isDragged && !isSingleTapped && IsMouseWithinThumbArea())
					{
						isSingleTapped = true;
						tapStartedAt = Time.time;
					}
					else if (theTouch.phase == TouchPhase.Ended && !isDragged && isSingleTapped && IsMouseWithinThumbArea())
					{
						isDoubleTapped = true;
						if (null != OnThumbnailTapped) OnThumbnailTapped();
					}

				if(isSingleTapped || isDoubleTapped)
				{
					if(Time.time - tapStartedAt > 0.5f)
					{
						isSingleTapped = false;
						isDoubleTapped = false;
					}
				}
				}

				
				
			}
		}
	}

	void UpdateUserThumbnailMovement()
	{
		
		if( m_CurItemList == null )
			return;
			
		// Projects the pointer onto the plane 50 units in front of m_ThumbCamera, the same depth
		// that IsMouseWithinThumbArea uses.
		Vector3 ThumbCamMpos = Input.mousePosition;
		ThumbCamMpos.z = 50.0f;
		
		Vector3 WorldPos = m_ThumbCamera.ScreenToWorldPoint(ThumbCamMpos);
		int maxthumbstouch = m_CurItemList.GetNumItems()-1;
		
		if( maxthumbstouch < 0)
			maxthumbstouch = 0;
			
		if(m_bThumbCircleMouseDown)
		{
			// Seven world units of drag move one item, capped at 10 items per drag, and the result
			// is clamped to the first and last item. For example, dragging left by 35 units adds 5
			// to the start position.
			float disdelt = m_ThumbCircleMouseStartX-WorldPos.x;
			disdelt /= 7.0f;
			if(disdelt > 10.0f)
				disdelt=10.0f;
			if(disdelt < -10.0f)
				disdelt=-10.0f;
			
			m_DestThumbCirclePos=m_ThumbCircleMouseStartPos+disdelt;
	
			if(m_DestThumbCirclePos < 0.0f)
				m_DestThumbCirclePos=0.0f;
			if(m_DestThumbCirclePos > ((float)maxthumbstouch) )
				m_DestThumbCirclePos=((float)maxthumbstouch);
			
			if( Input.GetMouseButtonUp(0))
			{
				m_bThumbCircleMouseDown=false;
				// On release the target snaps to the nearest item, so 3.6 becomes 4.
				m_DestThumbCirclePos = Mathf.Floor(m_DestThumbCirclePos+0.5f);
			}
		}
		else if( Input.GetMouseButtonDown(0) && IsMouseWithinThumbArea() )
		{
			m_bThumbCircleMouseDown = true;
			m_ThumbCircleMouseStartX = WorldPos.x;
			m_ThumbCircleMouseStartPos = m_ThumbCirclePos;
		}
		
		
		// Eases the shown position toward the target at rate 5; the selected item is the nearest
		// whole index.
		DeltaTend( ref m_ThumbCirclePos, m_DestThumbCirclePos, 5.0f, Time.deltaTime);
		
		m_SelectedLevel = (int)(m_ThumbCirclePos+0.5f);
		
		m_ThumbDownloadCircleOffset += (Time.deltaTime*7.0f);
		
	}
	
	/// <summary>
	/// Rotates InVec about the Y axis by Angle radians; for the quad corners, whose z is 0, x
	/// becomes cos·x and z becomes −sin·x.
	/// </summary>
	void RotateWorldY( ref Vector3 InVec, float Angle)// InVec vector rotated about Y axis
	{
		float Sin = Mathf.Sin(Angle);
		float Cos = Mathf.Cos(Angle);
		float x = InVec.x;
		float z = InVec.z;
		InVec.x = (Cos*x)+(Sin*z);
		InVec.z = (Cos*z)-(Sin*x);
	}
	
	private struct sThumbCircle
	{
	    public float X;
	    public float Y;
	    public float Width;
	    public float Height;
	    public float Alpha;
	    public float Angle;
	    public uint ThumbIndex;
    	public float Scale;// overall scale
	    public float ZOffset;
	    public int TexIndex;
	}
	
	void OnPostRender()
	{
		if( m_CurItemList == null )
			return;
		if( m_CurItemList.GetNumItems()==0 )
			return;
		if( !m_bVisible )
			return;
			
		// Every slot's use flag is cleared here and set again by GetThumbScreenshot for thumbnails
		// drawn this frame, so FreeUnusedThumbCaches can then free the rest.
		ClearThumbCacheCount();

		
		sThumbCircle[] CircleArray = new sThumbCircle[m_maxThumbnails];
		
		// The first item's angle is -(fraction) - 1 steps of 17 degrees, minus one more step, and
		// the loop covers items level-2 to level+3. At position 4.0, items 2 to 7 sit at -34, -17,
		// 0, 17, 34 and 51 degrees, so item 4 is centred. At 4.5, items 4 and 5 sit at -8.5 and
		// 8.5 degrees.
		float ThumbCirclePower = m_ThumbCirclePos - Mathf.Floor(m_ThumbCirclePos);
		ThumbCirclePower = -ThumbCirclePower;
		
		int ThumbCircleLevel = (int)m_ThumbCirclePos;

		ThumbCirclePower -= 1.0f;
		
		float thumbslidespace = 0.29670596f;// 17 degrees
		
		float Angle = ThumbCirclePower * thumbslidespace;
		uint AddCount = 0;
		
		int startFrom = ThumbCircleLevel-3;
		int maxThumbs = ThumbCircleLevel+3;
		Angle -= (thumbslidespace * 1.0f);
		for(int thumb=startFrom; thumb<maxThumbs; thumb++, Angle += thumbslidespace)
		{
			// Skips indices before the first or after the last item; angles beyond ±100 degrees
			// are skipped as well.
			if( (thumb + 1) < 0)
				continue;
			if( (thumb + 1) >= m_CurItemList.GetNumItems())
				continue;
			if( Angle <= -1.7453293f)// -100 degrees
				continue;
			if( Angle >= 1.7453293f)// 100 degrees
				continue;
			



			FSItem item = m_CurItemList.GetItem( thumb+1 );

			// A circle of radius 55 seen edge-on: 34 degrees gives x of about 30.8.
			float fXPos = Mathf.Sin(Angle) * 55.0f;
			float fYPos = m_ThumbCentreY;

			float Width = 28.8f;
			float Height = 21.6f;

			float fAlpha;
			float fXAbs = Mathf.Abs(fXPos);
			// Fully opaque within 32 units of centre, fading to zero at 35; 51 degrees gives x of
			// about 42.7 and a negative alpha, so that item is skipped.
			if(fXAbs > 32.0f)
				fAlpha = (35.0f - fXAbs)/3.0f;
			else
				fAlpha = 1.0f;
			if(fAlpha < 0.0f)
				fAlpha = 0.0f;
			if(fAlpha > 1.0f)
				fAlpha = 1.0f;

			

			if(fAlpha <= 0.0f)
				continue;

			fXPos += m_ThumbCentreX;
			
			float Pos2DZ = 0.0f;
			float Pos2DA = 0.0f;
			float Pos2DZOffset;
			
			float HighlightAngleDeg = 6.5f;
			float maxangledeg = 75.0f;
			float DestGlobalMaxZOffset = m_GlobalMaxZOffset;
			float ttangleindeg = Angle*57.29578f;

			// Within 6.5 degrees of centre the thumbnail faces front at the full z-offset. Outside
			// that band the tilt grows 20 degrees per degree beyond it, capped at 75, and the
			// z-offset shrinks linearly to 0 at 75. For example, with offset 15: at -8.5 degrees
			// the tilt is -40 and the offset is (1 - 40/75)*15 = 7. At -17 degrees the tilt caps
			// at -75 and the offset is 0.
			if(ttangleindeg > -HighlightAngleDeg && ttangleindeg < HighlightAngleDeg)	// well within range of centre thumb
			{
				Pos2DZ = 0.0f;
				Pos2DZOffset = DestGlobalMaxZOffset;
			}
			else if( ttangleindeg <= -HighlightAngleDeg )
			{
				Pos2DZ = (ttangleindeg + HighlightAngleDeg) * 20.0f;
				if(Pos2DZ < -maxangledeg)
					Pos2DZ = -maxangledeg;
				Pos2DZOffset = (1.0f - (-Pos2DZ/maxangledeg)) * DestGlobalMaxZOffset;
			}
			else
			{
				Pos2DZ = (ttangleindeg - HighlightAngleDeg) * 20.0f;
				if(Pos2DZ > maxangledeg)
					Pos2DZ = maxangledeg;
				Pos2DZOffset = (1.0f -  (Pos2DZ/maxangledeg)) * DestGlobalMaxZOffset;
			}
			
			if(item.render_zoffset > 9998.0f)
				item.render_zoffset = Pos2DZOffset;
			if(item.render_angle > 9998.0f)
				item.render_angle = Pos2DZ*0.017453292f;
			
			// Each item keeps its eased values in its FSItem, so thumbnails animate smoothly as
			// they shift between positions.
			DeltaTend( ref item.render_zoffset, Pos2DZOffset, 8.2f, Time.deltaTime );
			DeltaTend( ref item.render_angle, Pos2DZ*0.017453292f, 8.2f, Time.deltaTime );
			
			CircleArray[AddCount].Angle = item.render_angle;
			CircleArray[AddCount].ZOffset = item.render_zoffset;
			
			CircleArray[AddCount].X = fXPos;
			CircleArray[AddCount].Y = fYPos;
			CircleArray[AddCount].Width = Width;
			CircleArray[AddCount].Height = Height;
			CircleArray[AddCount].ThumbIndex = (uint)(thumb+1);
			CircleArray[AddCount].Alpha = fAlpha;
			CircleArray[AddCount].Scale = 0.5f;

			// -1 means no image is available, which selects the loading animation below.
			CircleArray[AddCount].TexIndex = GetThumbScreenshot(item.guid);

			AddCount++;
		}



		
		GL.PushMatrix();
		
		for(int thumbta=0; thumbta<AddCount; thumbta++)
		{
			sThumbCircle ThumbC = CircleArray[thumbta];
			
			// Adding the draw order offsets neighbouring placeholders by one frame. colofs
			// alternates 0 and 1 and rowofs cycles 0 to 2, picking one of six cells that are
			// 0.390625 wide and one third high. For example, thumbanim 5 gives column 0, row 2.
			int thumbanim = (int)m_ThumbDownloadCircleOffset;
			
			thumbanim += thumbta;
			
			int colofs = ((thumbanim+1)&1);
			int rowofs = (thumbanim>>1) % 3;
			
			
			float LeftSideUOfs = ((float)(colofs))*0.390625f;
			float LeftSideVOfs = ((float)(rowofs))*0.333333f;
			
			Color ThumbCol1 = new Color( 0.5f, 0.5f, 0.5f, 1.0f * ThumbC.Alpha);
			Color ThumbCol2 = new Color( 0.5f, 0.5f, 0.5f, 0.47f * ThumbC.Alpha);
			Color ThumbCol3 = new Color( 0.5f, 0.5f, 0.5f, 0.0f * ThumbC.Alpha);
			
			// m_ThumbGlobalScale divides here, so it must be set non-zero before rendering; a
			// larger z-offset lowers the quad's z.
			float Pos2DZReScale = 50.0f * (1.0f/m_ThumbGlobalScale);
			Vector3 Stagger = new Vector3( ThumbC.X, ThumbC.Y, Pos2DZReScale-ThumbC.ZOffset);

			// Corners A, B, C and D are top-left, top-right, bottom-right and bottom-left, with
			// the quad standing on Y and rising Height above it.
			Vector3 Pos2DA = new Vector3(-(ThumbC.Width/2.0f), ThumbC.Height, 0.0f);
			Vector3 Pos2DB = new Vector3( (ThumbC.Width/2.0f), ThumbC.Height, 0.0f);
			Vector3 Pos2DC = new Vector3( (ThumbC.Width/2.0f), 0.0f, 0.0f);
			Vector3 Pos2DD = new Vector3(-(ThumbC.Width/2.0f), 0.0f, 0.0f);
			
			Vector3 Pos3DA = new Vector3(-(ThumbC.Width/2.0f), -ThumbC.Height, 0.0f);
			Vector3 Pos3DB = new Vector3( (ThumbC.Width/2.0f), -ThumbC.Height, 0.0f);

			RotateWorldY( ref Pos2DA, ThumbC.Angle);
			RotateWorldY( ref Pos2DB, ThumbC.Angle);
			RotateWorldY( ref Pos2DC, ThumbC.Angle);
			RotateWorldY( ref Pos2DD, ThumbC.Angle);
			RotateWorldY( ref Pos3DA, ThumbC.Angle);
			RotateWorldY( ref Pos3DB, ThumbC.Angle);
			
			Pos2DA += Stagger;
			Pos2DB += Stagger;
			Pos2DC += Stagger;
			Pos2DD += Stagger;
			Pos3DA += Stagger;
			Pos3DB += Stagger;
			
			
			if( ThumbC.TexIndex == -1 )
			{
				m_ThumbDownloadingMat.SetPass(0);
				
				GL.Begin (GL.QUADS);
				
				GL.Color( ThumbCol1 );
				GL.TexCoord2 ((0.0f)+LeftSideUOfs, (0.0f)+LeftSideVOfs);
				GL.Vertex3( Pos2DA.x, Pos2DA.y, Pos2DA.z );
				
				GL.Color( ThumbCol1 );
				GL.TexCoord2 ((0.390625f)+LeftSideUOfs, (0.0f)+LeftSideVOfs);
				GL.Vertex3( Pos2DB.x, Pos2DB.y, Pos2DB.z );
				
				GL.Color( ThumbCol1 );
				GL.TexCoord2 ((0.390625f)+LeftSideUOfs, (0.333f)+LeftSideVOfs);
				GL.Vertex3( Pos2DC.x, Pos2DC.y, Pos2DC.z );
				
				GL.Color( ThumbCol1 );
				GL.TexCoord2 ((0.0f)+LeftSideUOfs, (0.333f)+LeftSideVOfs);
				GL.Vertex3( Pos2DD.x, Pos2DD.y, Pos2DD.z );
				
				GL.End();
			}
			else
			{
				m_ThumbMat0.mainTexture= 
					ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(ThumbC.TexIndex);
				m_ThumbMat0.SetPass(0);
				GL.Begin (GL.QUADS);
				
				GL.Color( ThumbCol1 );
				// Samples the texture from v 0.25 to 1 rather than its full height.
				GL.TexCoord2 ( 0.0f, 1.0f );
				GL.Vertex3( Pos2DA.x, Pos2DA.y, Pos2DA.z );
				
				GL.Color( ThumbCol1 );
				GL.TexCoord2 ( 1.0f, 1.0f );
				GL.Vertex3( Pos2DB.x, Pos2DB.y, Pos2DB.z );
				
				GL.Color( ThumbCol1 );
				GL.TexCoord2 ( 1.0f, 0.25f );
				GL.Vertex3( Pos2DC.x, Pos2DC.y, Pos2DC.z );
				
				GL.Color( ThumbCol1 );
				GL.TexCoord2 ( 0.0f, 0.25f );
				GL.Vertex3( Pos2DD.x, Pos2DD.y, Pos2DD.z );
				
				GL.End();
			}
			
		}
		
		GL.PopMatrix();
		
		// Slots not drawn this frame become free for other guids.
		FreeUnusedThumbCaches();
	}
	
	/// <summary>
	/// Frees every slot, but only once Start has built the full list.
	/// </summary>
	public void DestroyThumbCache()
	{
		if( m_ThumbGuids != null)
		{
			if( m_ThumbGuids.Count >= m_maxThumbnails )
			{
				for(int n=0; n<m_maxThumbnails; n++)
				{
					m_ThumbGuids[n].Guid = "FFFFFFFFFFFFFFFF";
					m_ThumbGuids[n].Count = 0;
				}
			}
		}
	}
	
	private void ClearThumbCacheCount()
	{
		for(int n=0; n<m_maxThumbnails; n++)
		{
			m_ThumbGuids[n].Count = 0;
		}
	}
	
	private void FreeUnusedThumbCaches()
	{
		for(int n=0; n<m_maxThumbnails; n++)
		{
			if( m_ThumbGuids[n].Count == 0)
			{
				m_ThumbGuids[n].Guid = "FFFFFFFFFFFFFFFF";
			}
		}
	}
	
	/// <summary>
	/// Returns a texture slot holding guid's image, or -1 when ThumbnailManager has no bytes for it
	/// or all six slots are taken. A slot already holding guid is reused without decoding again.
	/// Otherwise the first free slot gets the bytes decoded with LoadImage.
	/// </summary>
	private int GetThumbScreenshot( string guid )
	{
		if( !ThumbnailManager.GetInstance().DoesThumbExist(guid) )
		{
			return -1;
		}
			
		int FreeIndex = -1;

		for(int n=0; n<m_maxThumbnails; n++)
		{
			if( guid == m_ThumbGuids[n].Guid )
			{
				m_ThumbGuids[n].Count = 1;
				return n;
			}
			
			if( (m_ThumbGuids[n].Guid == "FFFFFFFFFFFFFFFF") &&
				(FreeIndex == -1) )
				FreeIndex = n;
		}

		
		if( FreeIndex != -1 )
		{
			
			byte[] hMem = ThumbnailManager.GetInstance().GetThumb( guid );
			
			if(hMem != null) 
				ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(FreeIndex).LoadImage(hMem);
				
			ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(FreeIndex).Apply();

			m_ThumbGuids[FreeIndex].Guid = guid;
			m_ThumbGuids[FreeIndex].Count = 1;
			return FreeIndex;
		}
		return -1;
	}
	
	
	/// <summary>
	/// Count is a per-frame use flag, set to 1 when the slot is drawn this frame.
	/// </summary>
	private class ThumbGuid
	{
		public string Guid;
		public int Count;
	}
	
	/// <summary>
	/// Frame-rate independent easing: the scaled time is split into whole steps, each closing 20
	/// percent of the gap, plus a remainder applied once. For example, with rate 5 at 1/60 s there
	/// are no whole steps and the gap shrinks by about 8.3 percent. At 0.1 s, two steps leave 0.64
	/// of the gap, and the remainder's 0.1 leaves 0.576.
	/// </summary>
	private void DeltaTend( ref float Current, float Target, float DeltaMult, float fDeltaTime )
	{
		float DeltaTime = 0.20f;
			
		float deltamult = (fDeltaTime * DeltaMult) / DeltaTime;
		int timestep = (int) deltamult;
		
		deltamult -= timestep;
		deltamult *= DeltaTime;
		
		for( int n=0; n<timestep; n++)
		{
			float delta = ( Target - Current);
			Current += delta * DeltaTime;
		}
		
		float delta2 = ( Target - Current);
		Current += delta2 * deltamult;
	}
	
	/// <summary>
	/// True when the pointer lies within 55×scale either side of m_ThumbCentreX and between
	/// m_ThumbCentreY and 25×scale above it; with scale 0.7 that area is ±38.5 by 17.5 units.
	/// </summary>
	private bool IsMouseWithinThumbArea()
	{
		Vector3 ThumbCamMpos = Input.mousePosition;
		ThumbCamMpos.z = 50.0f;
		Vector3 WorldPos = m_ThumbCamera.ScreenToWorldPoint(ThumbCamMpos);
		
		float thumbwidth=27.5f*2.0f;
		thumbwidth *= m_ThumbGlobalScale;
		float thumbheight = 25f * m_ThumbGlobalScale;

		if(WorldPos.x < (m_ThumbCentreX-thumbwidth) )
			return false;
		if(WorldPos.x > (m_ThumbCentreX+thumbwidth) )
			return false;
		if(WorldPos.y > (m_ThumbCentreY+thumbheight) )
			return false;
		if(WorldPos.y < (m_ThumbCentreY) )
			return false;
		
		return true;
	}
}
