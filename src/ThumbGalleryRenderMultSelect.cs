/*
 * A Unity component that shows an FSItemList as pages of a 3x2 thumbnail grid, lets the user swipe
 * sideways between pages, and toggles items in a multi-selection list when a cell is tapped.
 * Update pumps the ThumbnailManager network queue and runs the drag and tap handling, which eases
 * m_ThumbCirclePos toward m_DestThumbCirclePos. OnPostRender then draws every page near that
 * position with immediate-mode GL quads. A 12-slot cache in m_ThumbGuids maps item guids to
 * ThumbnailTextureList texture indexes, and it is rebuilt on each render. Start must run before
 * ResetSelection or SetItemList, because it creates the lists those methods use.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThumbGalleryRenderMultSelect : MonoBehaviour {
	
	/// <summary>
	/// Materials used for GL drawing: m_ThumbMat0 has its mainTexture swapped per cell, the
	/// downloading material shows an animated sprite sheet, and the two frame materials draw the
	/// border behind each cell.
	/// </summary>
	public Material m_ThumbMat0;
	public Material m_ThumbDownloadingMat;
	public Material m_ThumbFrameMat;
	public Material m_ThumbHighlightedFrameMat;

	
	/// <summary>
	/// Distance in pixels between press and release below which a release counts as a tap rather
	/// than a drag; Start sets it from the screen width.
	/// </summary>
	float m_DragTolerance = 25.0f;
	int m_DragSelectedItem;
	Vector2 m_DragMouseOffset;
	eBrowserMode m_BrowserMode;
	/// <summary>
	/// Defaults only; Start rescales the page, block and spacing sizes from the screen size.
	/// </summary>
	int m_PageWidth = 460;
	int m_PageHeight = 250;
	int m_BlockIdealWidth = 256;
	int m_BlockIdealHeight = 192;
	int m_GalleryWidth = 3;
	int m_GalleryHeight = 2;
	int m_GalleryGridSpacing = 50;
	/// <summary>
	/// Cells per page, equal to m_GalleryWidth times m_GalleryHeight (3 x 2); the thumbnail cache
	/// holds twice this many slots.
	/// </summary>
	int m_GalleryImagesPerPage = 6;
	
	/// <summary>
	/// Centre of the page area in pixels, with Y measured from the top of the screen; Start moves X
	/// 120 pixels left of the screen centre.
	/// </summary>
	public int m_ThumbCentreX = Screen.width/2;
	public int m_ThumbCentreY = Screen.height/2;
	/// <summary>
	/// Fractional page position currently shown, eased each frame toward m_DestThumbCirclePos,
	/// which is set by dragging and snapped to a whole page on release.
	/// </summary>
	float m_ThumbCirclePos;
	float m_DestThumbCirclePos;
	bool m_bThumbCircleMouseDown;
	/// <summary>
	/// Mouse position and page position captured on press, so the drag offset is measured from the
	/// press point.
	/// </summary>
	float m_ThumbCircleMouseStartX;
	float m_ThumbCircleMouseStartY;
	float m_ThumbCircleMouseStartPos;
	/// <summary>
	/// Decreases by 7 per second and drives the frame of the downloading animation.
	/// </summary>
	float m_ThumbDownloadCircleOffset;
	
	
	int m_SelectedPage;	
	/// <summary>
	/// Last item toggled on, or -1 after a toggle-off or a reset; m_SelectedItems holds item
	/// indexes across all pages, not only the current page.
	/// </summary>
	int m_SelectedItem;
	List<int> m_SelectedItems;
	
	FSItemList m_CurItemList;
	
	/// <summary>
	/// One page placed for drawing: X and Y are its top-left corner with Y measured from the top,
	/// and ThumbIndex is the page number.
	/// </summary>
	struct sThumbCircle
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public float Alpha;
		public uint Colour;
		public uint ThumbIndex;
		public float Scale;
		public int TexIndex;
	};
	
	/// <summary>
	/// Texture cache slots; slot i corresponds to ThumbnailTextureList texture i, and a slot whose
	/// Guid equals the sentinel string is free.
	/// </summary>
	List<ThumbGuid> m_ThumbGuids;
	
	bool m_bVisible;
	bool m_bInputEnabled;
		
	float   m_TimeSinceLastSelection;
	
	bool m_bAllowDragging;
	
	public int SelectedPage
	{
		get{ return m_SelectedPage; }
		set
		{
			m_SelectedPage = value;
			// Snapping both the shown and target positions makes the new page appear at once
			// instead of easing to it.
			m_ThumbCirclePos = m_DestThumbCirclePos = m_SelectedPage;
		}
	}
	
	public delegate void ThumbnailRendererEventHandler();

	// Use this for initialization
	void Start () {
		m_SelectedItems = new List<int>();
		
		m_BrowserMode = eBrowserMode.IDLE;
		
		m_bAllowDragging = false;
		
		// At 1024x768 these fractions give the field defaults: 460, 250, 256, 192 and a spacing of
		// 50.
		m_PageWidth = (int)( 0.44921875f * Screen.width);
		m_PageHeight = (int)( 0.32552084f * Screen.height);
		
		m_BlockIdealWidth = (int)(0.25f * Screen.width);
		m_BlockIdealHeight = (int)(0.25f * Screen.height);
		m_GalleryGridSpacing = (int)(0.048828125f * Screen.width);
		
		if(Screen.width == 960)
		{
			m_DragTolerance = 45.0f;
		}
		else
		{
			m_DragTolerance = 25.0f;
		}
		
		m_ThumbCentreX = Screen.width/2 - 120;
		m_ThumbCentreY = Screen.height/2;
		
		m_ThumbMat0.color = Color.white;
		
		// The cache slots must exist before ResetSelection, because DestroyThumbCache indexes all
		// 12 of them.
		m_ThumbGuids = new List<ThumbGuid>();
		
		for( int i = 0 ; i < (m_GalleryImagesPerPage*2) ; i++ )
		{
			m_ThumbGuids.Add(new ThumbGuid());
		}
	
		ResetSelection();
		m_bVisible = true;
		m_bInputEnabled = true;
		
		TextManager.LoadLanguage("English");
	}
	
	
	public void SetAllowDragging(bool bAllow)
	{
		m_bAllowDragging = bAllow;
	}

	/// <summary>
	/// Returns to page 0 with no selection and no drag in progress, and empties the texture cache
	/// so every thumbnail is reloaded when drawn.
	/// </summary>
	public void ResetSelection()
	{
		m_ThumbCirclePos = 0.0f;
		m_DestThumbCirclePos = 0.0f;
		m_SelectedPage = 0;
		m_SelectedItem = -1;
		m_SelectedItems.Clear();
		m_bThumbCircleMouseDown = false;
		m_ThumbCircleMouseStartX = 0.0f;
		m_ThumbCircleMouseStartY = 0.0f;
		m_ThumbCircleMouseStartPos = 0.0f;
		m_ThumbDownloadCircleOffset = 0.0f;
		
		m_TimeSinceLastSelection = 100.0f;
		
		DestroyThumbCache();
	}
	
	public int GetSelectedPage()
	{
		return m_SelectedPage;
	}

	public int GetSelectedItem()
	{
		return m_SelectedItem;
	}
	
	public int[] GetSelectedItems()
	{
		return m_SelectedItems.ToArray();
	}
	
	public void SetVisible( bool bVisible )
	{
		m_bVisible = bVisible;		
	}
	
	public void SetInputEnabled( bool bInputEnabled )
	{
		m_bInputEnabled = bInputEnabled;		
	}
	
	public void SetPosition( int CentreX, int CentreY )
	{
	
	}

	public void SetItemList( FSItemList ItemList )
	{		
		m_CurItemList = ItemList;
		
		m_BrowserMode = eBrowserMode.BROWSING;
		
		// Browsing mode is set even for a null list; with null, Update and OnPostRender do
		// nothing.
		if( m_CurItemList == null )
		{
			return;
		}
		
		// Add thumbnails for the first two pages to the queue:
		int NumItems = m_CurItemList.GetNumItems();
		// Only the first two pages are queued here; later pages are queued when the page changes
		// during a swipe.
		if( NumItems > (m_GalleryImagesPerPage*2) )
		{
			NumItems = (m_GalleryImagesPerPage*2);
		}
		
		for( int i=0 ; i < NumItems ; i++ )
		{
			ThumbnailManager.GetInstance().AddToNetThumbQueue(m_CurItemList.GetItem(i).guid, m_CurItemList.GetItem(i).is_local, m_CurItemList.GetItem(i).is_app_resource);
		}
	}	
	
	// Update is called once per frame
	void Update () 
	{
		// The network queue is pumped even while the gallery is hidden, so downloads keep
		// progressing.
		ThumbnailManager.GetInstance().UpdateNetwork();
		
		if(m_bVisible)
		{
			UpdateUserThumbnailMovement();
		}
	}
	
	void UpdateUserThumbnailMovement()
	{
		m_TimeSinceLastSelection += Time.deltaTime;
		
		if( m_CurItemList == null )
		{
			return;
		}		
		
		UpdateTouch_PageMovementAndSelection();
		// Decreases steadily, so (int) of the offset steps the downloading animation through its
		// frames.
		m_ThumbDownloadCircleOffset -= Time.deltaTime*7.0f;
	}
	
	void UpdateTouch_PageMovementAndSelection()
	{
		// Integer division: 13 items give 2, so the position is clamped to pages 0 to 2.
		int NumPages = m_CurItemList.GetNumItems()/m_GalleryImagesPerPage;
		
		if( NumPages < 0)
		{
			NumPages = 0;
		}
		
		if( m_bThumbCircleMouseDown )
		{
			// Dragging left moves forward: 600 pixels of drag is one page, so a 300-pixel drag to
			// the left adds 0.5, and one drag moves at most 4 pages from the press position.
			float MouseDelt = m_ThumbCircleMouseStartX - Input.mousePosition.x;
			
			MouseDelt /= 600.0f;
			
			if(MouseDelt > 4.0f)
			{
				MouseDelt = 4.0f;
			}
			
			if(MouseDelt < -4.0f)
			{
				MouseDelt = -4.0f;
			}
			
			m_DestThumbCirclePos = m_ThumbCircleMouseStartPos + MouseDelt;
			
			if(m_DestThumbCirclePos < 0.0f)
			{
				m_DestThumbCirclePos = 0.0f;
			}
			
			if(m_DestThumbCirclePos > NumPages)
			{
				m_DestThumbCirclePos = (float)NumPages;
			}
			
			if( Input.GetMouseButtonUp(0) )
			{
				m_bThumbCircleMouseDown = false;
				
				// Release snaps to the nearest whole page: 1.5 becomes 2 and 1.49 becomes 1.
				m_DestThumbCirclePos = Mathf.Floor(m_DestThumbCirclePos + 0.5f);
				
				Vector2 UpPos = new Vector2(Input.mousePosition.x - m_ThumbCircleMouseStartX, Input.mousePosition.y - m_ThumbCircleMouseStartY);
				
				// This counts as a tap only when the pointer moved less than the tolerance and the
				// page has nearly stopped moving, so a tap during a swipe animation selects
				// nothing.
				if(UpPos.magnitude < m_DragTolerance)
				{
					float PosTemp = m_DestThumbCirclePos - m_ThumbCirclePos;
					if(PosTemp < 0.0f)
					{
						PosTemp = -PosTemp;
					}
					
					if(PosTemp < 0.05f)
					{
						// Input.mousePosition has its origin at the bottom left, while the grid
						// math measures Y from the top, so Y is flipped.
						int nPos = GetMouseSelectedItem(Input.mousePosition.x, Screen.height - Input.mousePosition.y, ref m_DragMouseOffset);
					
						if(nPos != -1)
						{
							bool bFound = false;
							
							// Tapping a selected item removes it; otherwise it is added and
							// becomes m_SelectedItem.
							for( int i=0 ; i < m_SelectedItems.Count ; i++ )
							{
								if(nPos == m_SelectedItems[i])
								{
									m_SelectedItems.Remove(nPos);
									m_SelectedItem = -1;
									bFound = true;
								}
								else
								{
									
								}
							}
							
							if(!bFound)
							{
								m_SelectedItems.Add(nPos);
								m_SelectedItem = nPos;
							}
						}
					}
				}
			}
		}
		else
		{
			// A drag starts only on a press inside the page rectangle, given here in Input's
			// bottom-up coordinates.
			if( Input.GetMouseButtonDown(0) && m_bInputEnabled)
			{
				int x = m_PageWidth;
				int y = m_PageHeight;
				if( IsMouseWithin((m_ThumbCentreX - (x/2)),(Screen.height - m_ThumbCentreY - (y/2)),x,y ))
				{
					m_bThumbCircleMouseDown = true;
					m_ThumbCircleMouseStartX = Input.mousePosition.x;
					m_ThumbCircleMouseStartY = Input.mousePosition.y;
					m_ThumbCircleMouseStartPos = m_ThumbCirclePos;
				}
			}
		}
		
		// Runs every frame, including while dragging, so the shown page follows the finger
		// smoothly.
		DeltaTend( ref m_ThumbCirclePos, m_DestThumbCirclePos, 5.0f, Time.deltaTime );
	
		int OldNum = m_SelectedPage;
		
		// Rounds to the nearest page; crossing a half page counts as a page change.
		m_SelectedPage = (int)(m_ThumbCirclePos + 0.5f);
	
		if(OldNum != m_SelectedPage)
		{	
			// Update Thumbnail Requests
			int nStart = 0;
			int nEnd = 0;
			
			// Queues the new page plus 8 items ahead. Moving from page 1 to page 2 queues items 12
			// to 25. Moving back to page 1 queues items 0 to 13. The end is clamped to the item
			// count.
			if(m_SelectedPage > OldNum)
			{
				nStart = m_SelectedPage * m_GalleryImagesPerPage;
				nEnd = (m_SelectedPage + 1) * m_GalleryImagesPerPage;
				nEnd += 8;
			}
			else
			{
				nStart = (m_SelectedPage - 1) * m_GalleryImagesPerPage;
				nEnd = m_SelectedPage * m_GalleryImagesPerPage;
				nEnd += 8;
			}
			
			if(nStart < 0)
			{
				nStart = 0;
			}
			
			if(nEnd > m_CurItemList.GetNumItems())
			{
				nEnd = m_CurItemList.GetNumItems();
			}
			
			for( int i = nStart ; i < nEnd ; i++ )
			{
				// Request New Thumbnail - add to the queue
				ThumbnailManager.GetInstance().AddToNetThumbQueue(
					m_CurItemList.GetItem(i).guid,
					m_CurItemList.GetItem(i).is_local,
					m_CurItemList.GetItem(i).is_app_resource);
			}
		}
	}
	
		
	/// <summary>
	/// Maps a top-down screen point to an item index, or -1 when the point is outside the page or
	/// past the list. At 1024x768 a cell is 135x110 with gaps of 26 and 28, so the cell pitch is
	/// 161 by 138. A point 300,200 from the page corner lands in column 1, row 1, which is cell 4
	/// on the current page.
	/// </summary>
	int GetMouseSelectedItem(float MouseX, float MouseY, ref Vector2 SelectedOffset)
	{
		int SelectedItem = -1;
		
		float PageStartX = (m_ThumbCentreX - (m_PageWidth/2));
		MouseX = MouseX - PageStartX;
		
		float PageStartY = (m_ThumbCentreY - (m_PageHeight/2));
		MouseY = MouseY - PageStartY;
	
		if(MouseX > 0.0f && MouseX < m_PageWidth &&
			MouseY > 0.0f && MouseY < m_PageHeight	)
		{
			int IdealWidth = (m_GalleryWidth * m_BlockIdealWidth) + ( (m_GalleryWidth-1) * m_GalleryGridSpacing );
			int IdealHeight = (m_GalleryHeight * m_BlockIdealHeight) + ( (m_GalleryHeight-1) * m_GalleryGridSpacing );
			
			float fMultX = (float)m_PageWidth/(float)IdealWidth;
			float fMultY = (float)m_PageHeight/(float)IdealHeight;
			
			int GridSquareWidth  = (int)(m_BlockIdealWidth  * fMultX);
			int GridSquareHeight = (int)(m_BlockIdealHeight * fMultY);
			
			int GridGridSpacingX = (int)(m_GalleryGridSpacing * fMultX);
			int GridGridSpacingY = (int)(m_GalleryGridSpacing * fMultY);
			
			float GridX = GridSquareWidth+GridGridSpacingX;
			float GridY = GridSquareHeight+GridGridSpacingY;
		
			MouseX = MouseX/GridX;
			MouseY = MouseY/GridY;
			// The offset inside the cell pitch: for the example above, about 139 by 62 pixels.
			SelectedOffset.x = (MouseX - (float)Mathf.FloorToInt(MouseX))*GridX;
			SelectedOffset.y = (MouseY - (float)Mathf.FloorToInt(MouseY))*GridY;
			
			// A point in the gap after a cell counts as that cell; clamping keeps the result
			// within the 6 cells of a page.
			SelectedItem = (int)MouseX + ((int)MouseY*m_GalleryWidth);
			if(SelectedItem < 0)
			{
				SelectedItem = 0;
			}
			
			if(SelectedItem >= m_GalleryImagesPerPage)
			{
				SelectedItem = m_GalleryImagesPerPage-1;
			}
			
			// Uses the rounded page, so during a swipe the target page is the one nearest the
			// shown position.
			SelectedItem += (GetSelectedPage() * m_GalleryImagesPerPage);
			
			
			if( SelectedItem < 0)
			{
				SelectedItem = -1;
			}
			
			if( SelectedItem >= m_CurItemList.GetNumItems())
			{
				SelectedItem = -1;
			}
		}
		
		return SelectedItem;
	}

	void OnPostRender()
	{
		if( m_CurItemList == null )
		{
			return;
		}

		if( m_CurItemList.GetNumItems() == 0 )
		{
			return;
		}

		if( !m_bVisible )
		{
			return;
		}
		
		// Counts are cleared here, set to 1 by GetThumbScreenshot for each cell drawn, and slots
		// still at 0 are freed after drawing, so only textures on screen this frame keep their
		// slot.
		ClearThumbCacheCount();
		
		// Make Circle from thumbs...
		sThumbCircle[] ThumbCircle = new sThumbCircle[10];
	
		// For page p = i+1 the loop's Angle equals p minus m_ThumbCirclePos; at position 1.25,
		// page 1 sits at -0.25 and page 2 at 0.75.
		float Delt  = m_ThumbCirclePos - Mathf.Floor(m_ThumbCirclePos);
		
		Delt = -Delt;
		
		int Select = (int)m_ThumbCirclePos;
		
		Delt -= 1.0f;
		
		// Only MaxAngle, pi/2 (about 1.57), is used: pages more than about 1.57 page widths from
		// the shown position are skipped.
		float AngleSteps = (45.0f/180.0f) * Mathf.PI;
		float MaxAngle = AngleSteps * 2.0f;
		
		float Angle = Delt;
		
		int NumCircleItems = 0;
		
		
		for(int i=Select-2 ; i < Select+3 ; i++ , Angle+=1.0f)
		{
			// Don't go off the left side of the item list
			if((i+1) < 0)
			{
				continue;
			}

			// Don't go off the right side of the item list
			if((i+1) >= m_CurItemList.GetNumItems())
			{
				continue;
			}
			
			// Don't go off the left side of the thumb circle
			if(Angle <= -MaxAngle)
			{
				continue;
			}
			
			// Don't go off the right side of the thumb circle
			if(Angle >= MaxAngle)
			{
				continue;
			}
			
			// Page p is skipped when it is negative or not below the item count; cells past the
			// end of the list are skipped later, one by one.
			FSItem CurItem = m_CurItemList.GetItem(i+1);
		
			// Pages are placed one screen width apart, centred on m_ThumbCentreX.
			float PosLRX = Angle*Screen.width;
			PosLRX += m_ThumbCentreX;
			
			float PosLRY = m_ThumbCentreY;

			float ScreenshotWidth = m_PageWidth;
			float ScreenshotHeight= m_PageHeight;

			PosLRX -= (ScreenshotWidth/2.0f);
			PosLRY -= (ScreenshotHeight/2.0f);
			
			// Pages wholly off the left or right edge are not drawn.
			if(PosLRX >= Screen.width)
			{
				continue;
			}
			
			if(PosLRX+ScreenshotWidth <= 0.0f)
			{
				continue;
			}
	
			ThumbCircle[NumCircleItems].X = (int)PosLRX;
			ThumbCircle[NumCircleItems].Y = (int)PosLRY;
			
			ThumbCircle[NumCircleItems].Width = (int)ScreenshotWidth;
			ThumbCircle[NumCircleItems].Height = (int)ScreenshotHeight;
			ThumbCircle[NumCircleItems].Colour = 0xFFFFFFFF;
			ThumbCircle[NumCircleItems].ThumbIndex = (uint)(i+1);
			ThumbCircle[NumCircleItems].Alpha = 1.0f;
			ThumbCircle[NumCircleItems].Scale = 1.0f;
			ThumbCircle[NumCircleItems].TexIndex = -1;
			NumCircleItems++;
		}
		
		int IdealWidth = (m_GalleryWidth * m_BlockIdealWidth) + ( (m_GalleryWidth-1) * m_GalleryGridSpacing );
		int IdealHeight = (m_GalleryHeight * m_BlockIdealHeight) + ( (m_GalleryHeight-1) * m_GalleryGridSpacing );
		
		float fMultX = (float)m_PageWidth/(float)IdealWidth;
		float fMultY = (float)m_PageHeight/(float)IdealHeight;
		
		int GridSquareWidth  = (int)(m_BlockIdealWidth  * fMultX);
		int GridSquareHeight = (int)(m_BlockIdealHeight * fMultY);
		
		int GridGridSpacingX = (int)(m_GalleryGridSpacing * fMultX);
		int GridGridSpacingY = (int)(m_GalleryGridSpacing * fMultY);

		// The pixel matrix puts the origin at the bottom left, which is why RenderGridThumb
		// subtracts Y from Screen.height.
		GL.PushMatrix();
		GL.LoadPixelMatrix();
		
		for(int CircleItem = 0 ; CircleItem < NumCircleItems ; CircleItem++)
		{	
			sThumbCircle CurCircle = ThumbCircle[CircleItem];
			
			// Adding the page slot makes adjacent pages show different frames; the U offset
			// alternates between two columns and the V offset cycles through three rows.
			int AnimFrame = (int)(m_ThumbDownloadCircleOffset);
			AnimFrame += (CircleItem);
			
			float fUOffset = ((1+AnimFrame)&1)*0.390625f;
			float fVOffset = ((AnimFrame>>1)%3)*0.333333f;
			
			
			Color RCol = Color.white;
			
			// Draw Thumbs
			for(int GridY = 0 ; GridY < m_GalleryHeight ; GridY++)
			{
				for(int GridX = 0 ; GridX < m_GalleryWidth ; GridX++)
				{
					int CurGridX = GridX * (GridSquareWidth + GridGridSpacingX);
					int CurGridY = GridY * (GridSquareHeight + GridGridSpacingY);
					
					CurGridX += CurCircle.X;
					CurGridY += CurCircle.Y;
					
					int CurTexIndex = -1;
					
                    bool bSelected = false;
					bool bRender = true;
				
					// Item index is page * 6 + row * 3 + column; for page 2, row 1, column 0 that
					// is 15.
					int GridItemToRender = (int)CurCircle.ThumbIndex*m_GalleryImagesPerPage;
					GridItemToRender += GridX;
					GridItemToRender += GridY * m_GalleryWidth;
					
					if(GridItemToRender < m_CurItemList.GetNumItems())
					{
						FSItem AppItem = m_CurItemList.GetItem(GridItemToRender);
						CurTexIndex = GetThumbScreenshot(AppItem.guid);
						
						foreach(int SelItem in m_SelectedItems)
						{
							if(GridItemToRender == SelItem)
							{
								bSelected = true;
							}
							else
							{
								
							}
						}

						// Items flagged selected_item leave their cell empty: no frame and no
						// thumbnail.
						if(AppItem.selected_item)
						{
							bRender = false;
						}
					}
					else
					{
						continue;
					}
	
					if( bRender == false )
					{
						continue;
					}

					RenderGridThumb( bSelected, CurTexIndex, fUOffset, fVOffset, CurGridX, CurGridY, GridSquareWidth, GridSquareHeight, RCol );
				}
			}
		}
        
		GL.PopMatrix();

		// Slots that were not drawn this frame become free for other thumbnails.
		FreeUnusedThumbCaches();
	}


	/// <summary>
	/// Draws one cell: a frame quad 6 pixels larger on every side, then either the downloading
	/// animation when CurTexIndex is -1 or the cached texture. Highlighted cells use the
	/// highlighted frame material tinted red.
	/// </summary>
	void RenderGridThumb(	bool bHighlighted, int CurTexIndex, float fUOffset, float fVOffset,
		int CurGridX, int CurGridY, int GridThumbRenderWidth, int GridThumbRenderHeight, Color RColour )
	{
		if( bHighlighted )
		{
			m_ThumbHighlightedFrameMat.SetPass(0);
			GL.Color( new Color(1.0f,0.0f,0.0f,1.0f) );
		}
		else
		{
			m_ThumbFrameMat.SetPass(0);
			GL.Color( RColour );
		}
		
		float EXTRASPACE = 6.0f;
		
		GL.Begin(GL.QUADS);
		GL.TexCoord2(0.0f,     0.25f);
		GL.Vertex3(CurGridX-EXTRASPACE, Screen.height - (CurGridY + EXTRASPACE +GridThumbRenderHeight), -1.0f);
		GL.TexCoord2(0.0f,     1.0f);
		GL.Vertex3(CurGridX-EXTRASPACE, Screen.height - (CurGridY-EXTRASPACE), -1.0f);
		GL.TexCoord2(1.0f,     1.0f);
		GL.Vertex3(CurGridX + EXTRASPACE +GridThumbRenderWidth, Screen.height - (CurGridY-EXTRASPACE), -1.0f);
		GL.TexCoord2(1.0f,     0.25f);
		GL.Vertex3(CurGridX + EXTRASPACE +GridThumbRenderWidth, Screen.height - (CurGridY + EXTRASPACE + GridThumbRenderHeight), -1.0f);
		GL.End();
		
		if(CurTexIndex == -1)
		{
			m_ThumbDownloadingMat.SetPass(0);
			
			GL.Begin(GL.QUADS);
			GL.Color( RColour );
			GL.TexCoord2(0.0f+fUOffset,     0.3333f+fVOffset);
			GL.Vertex3(CurGridX, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f);
			GL.TexCoord2(0.0f+fUOffset,     0.0f+fVOffset);
			GL.Vertex3(CurGridX, Screen.height - (CurGridY), -1.0f);
			GL.TexCoord2(0.390625f+fUOffset,     0.0f+fVOffset);
			GL.Vertex3(CurGridX + GridThumbRenderWidth, Screen.height - (CurGridY), -1.0f);
			GL.TexCoord2(0.390625f+fUOffset,     0.3333f+fVOffset);
			GL.Vertex3(CurGridX + GridThumbRenderWidth, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f);
			GL.End();
		}
		else
		{
			// V runs from 0.25 to 1.0, so only the top three quarters of the thumbnail texture is
			// shown, stretched to fill the cell.
			m_ThumbMat0.mainTexture = ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(CurTexIndex);
			m_ThumbMat0.SetPass(0);
			
			GL.Begin(GL.QUADS);
			GL.Color( RColour );
			GL.TexCoord2(0.0f,     0.25f);
			GL.Vertex3(CurGridX, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f);
			GL.TexCoord2(0.0f,     1.0f);
			GL.Vertex3(CurGridX, Screen.height - (CurGridY), -1.0f);
			GL.TexCoord2(1.0f,     1.0f);
			GL.Vertex3(CurGridX + GridThumbRenderWidth, Screen.height - (CurGridY), -1.0f);
			GL.TexCoord2(1.0f,     0.25f);
			GL.Vertex3(CurGridX + GridThumbRenderWidth, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f);
			GL.End();
		}
	}

	/// <summary>
	/// One cache slot: the guid whose image is loaded in the matching texture, and a Count that is
	/// 1 when the slot was used this frame.
	/// </summary>
	class ThumbGuid
	{
		public string Guid;
		public int Count;
		
		public ThumbGuid()
		{
		
		}
	}
	
	/// <summary>
	/// Marks every slot free and unused, so the next draw reloads textures from ThumbnailManager.
	/// </summary>
	void DestroyThumbCache()
	{
		for( int i = 0 ; i < m_GalleryImagesPerPage*2 ; i++)
		{
			m_ThumbGuids[i].Guid = "FFFFFFFFFFFFFFFF";
			m_ThumbGuids[i].Count = 0;	
		}
	}
	
	void ClearThumbCacheCount()
	{
		for( int i = 0 ; i < m_GalleryImagesPerPage*2 ; i++)
		{
			m_ThumbGuids[i].Count = 0;	
		}
	}
	
	void FreeUnusedThumbCaches()
	{
		for( int i = 0 ; i < m_GalleryImagesPerPage*2 ; i++)
		{
			if(m_ThumbGuids[i].Count == 0)
			{
				m_ThumbGuids[i].Guid = "FFFFFFFFFFFFFFFF";
			}
		}
	}
	
	enum eBrowserMode
	{
		IDLE,
		BROWSING
	};
	
	/// <summary>
	/// Returns the texture index holding guid's thumbnail, loading it into the first free slot if
	/// it is not cached. Returns -1 when the thumbnail has not arrived or all 12 slots are in use,
	/// and the cell then shows the downloading animation. A cached match is found before any free
	/// slot is used.
	/// </summary>
	int GetThumbScreenshot(string guid)
	{
		if(ThumbnailManager.GetInstance().DoesThumbExist(guid) == false)
		{
			return -1;
		}
		
		int FreeIndex = -1;
		
		for( int i = 0; i < m_GalleryImagesPerPage*2; i++)
		{
			if( guid == m_ThumbGuids[i].Guid)
			{
				m_ThumbGuids[i].Count = 1;				
				return i;
			}
			
			if(m_ThumbGuids[i].Guid == "FFFFFFFFFFFFFFFF")
			{
				if(FreeIndex == -1)
				{
					FreeIndex = i;
				}
			}
		}
		
		// Create new Index...
		if(FreeIndex != -1)
		{
			byte[] cur_thumb = ThumbnailManager.GetInstance().GetThumb( guid );
			
			if( cur_thumb != null )
			{
				ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(FreeIndex).LoadImage( cur_thumb );
			}
			
			ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(FreeIndex).Apply();
			
			m_ThumbGuids[FreeIndex].Guid = guid;
			m_ThumbGuids[FreeIndex].Count = 1;
			
			return FreeIndex;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Moves Current toward Target in fixed sub-steps that each close 20% of the gap, then a
	/// partial step. At dt 1/60 and mult 5, the scaled time is 0.417 steps, so Current moves 8.3%
	/// of the gap. At dt 0.1 it makes 2 full steps plus a 10% step, so a long frame cannot
	/// overshoot the target.
	/// </summary>
	void DeltaTend(ref float Current, float Target, float DeltaMult, float fDeltaTime)
	{
		float StepTime = 0.2f;
		float DeltaTime = fDeltaTime * DeltaMult;
		DeltaTime /= StepTime;
		
		int Steps = (int)DeltaTime;
		DeltaTime -= (float)Steps;
		DeltaTime *= StepTime;
		
		int i;
		for(i=0 ; i < Steps ; i++)
		{
			float Diff = Target - Current;
			Current += (Diff*StepTime);
		}
		
		float Diff2 = Target - Current;
		Current += (Diff2*DeltaTime);
	}
	
	/// <summary>
	/// Bounds are inclusive and measured in Input.mousePosition coordinates, where Y increases
	/// upward.
	/// </summary>
	bool IsMouseWithin(int X, int Y, int Width, int Height)
	{
		if(Input.mousePosition.x < X)
		{
			return false;
		}
		
		if(Input.mousePosition.y < Y)
		{
			return false;
		}
		if(Input.mousePosition.x > X + Width)
		{
			return false;
		}
		
		if(Input.mousePosition.y > Y + Height)
		{
			return false;
		}
		
		return true;
	}
	
}
