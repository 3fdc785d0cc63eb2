/*
 * Draws a paged grid of item thumbnails with immediate-mode GL and turns mouse input into either
 * horizontal page scrolling with tap selection, or drag-to-reorder of items in the current
 * FSItemList. Update pumps ThumbnailManager's network work, then routes input by m_bAllowDragging.
 * Page changes and SetItemList queue thumbnail downloads for the visible page plus a lookahead.
 * OnPostRender lays out up to five page slots around the scroll position, resolves each item's
 * texture through a guid cache of m_GalleryImagesPerPage * 2 slots, and frees slots that were not
 * touched during that render. Start must run first, because it sizes the layout from the screen
 * and creates the cache list that later calls index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThumbnailGalleryRenderer : MonoBehaviour
{
	/// <summary>
	/// Shared by both static events; handlers get no arguments and read the selection through
	/// GetSelectedItem.
	/// </summary>
	public delegate void ThumbnailRendererEventHandler();
	/// <summary>
	/// Raised after a drag has moved one item to a new index in the list.
	/// </summary>
	public static event ThumbnailRendererEventHandler ThumbnailsChangedOrder;
	/// <summary>
	/// Raised when a tap selects the item that was already selected before the press; only the
	/// indices are compared, with no time window.
	/// </summary>
	public static event ThumbnailRendererEventHandler ThumbnailDoubleTapped;
		
	eBrowserMode m_BrowserMode = eBrowserMode.IDLE;
	
	/// <summary>
	/// m_ThumbMat0 has its mainTexture swapped before each thumbnail pass, and
	/// m_ThumbDownloadingMat is sampled as a grid of animation frames through UV offsets.
	/// </summary>
	public Material m_ThumbMat0 = null;
	public Material m_ThumbDownloadingMat = null;
	public Material m_ThumbFrameMat = null;
	public Material m_ThumbHighlightedFrameMat = null;
	
	/// <summary>
	/// Largest pointer travel in pixels for a press and release to count as a tap rather than a
	/// drag.
	/// </summary>
	float m_DragTolerance = 25.0f;
	
	/// <summary>
	/// Pixel size of one page of the grid; Start recomputes it from the screen.
	/// </summary>
	int m_PageWidth = 460;
	int m_PageHeight = 250;
	
	/// <summary>
	/// Centre of the current page in top-left-origin pixels; Start moves it 120 px left of the
	/// screen centre.
	/// </summary>
	public int m_ThumbCentreX = Screen.width / 2;
	public int m_ThumbCentreY = Screen.height / 2;
	
	/// <summary>
	/// Fractional scroll position in pages, eased toward m_DestThumbCirclePos each frame; rounding
	/// it gives m_SelectedPage.
	/// </summary>
	float m_ThumbCirclePos = 0.0f;
	float m_DestThumbCirclePos = 0.0f;
	/// <summary>
	/// Press state for page scrolling: pointer position and scroll position captured when the press
	/// began.
	/// </summary>
	bool m_bThumbCircleMouseDown = false;
	float m_ThumbCircleMouseStartX = 0.0f;
	float m_ThumbCircleMouseStartY = 0.0f;
	float m_ThumbCircleMouseStartPos = 0.0f;
	/// <summary>
	/// Falls by 7 per second; its integer part picks the frame of the downloading animation.
	/// </summary>
	float m_ThumbDownloadCircleOffset = 0.0f;

	
	int m_SelectedPage = 0;
	/// <summary>
	/// Absolute index into the item list, or -1 when nothing is selected.
	/// </summary>
	int m_SelectedItem = -1;
	
	/// <summary>
	/// Unscaled tile size; the whole grid is later scaled to fit m_PageWidth by m_PageHeight.
	/// </summary>
	int m_BlockIdealWidth = 256;
	int m_BlockIdealHeight = 192;
	
	int m_GalleryWidth = 3;
	int m_GalleryHeight = 2;
	
	int m_GalleryGridSpacing = 50;
	
	/// <summary>
	/// Hit testing and drawing both assume this equals m_GalleryWidth * m_GalleryHeight, and twice
	/// this value sizes the texture cache.
	/// </summary>
	int m_GalleryImagesPerPage = 6;
	
	FSItemList m_CurItemList = null;
	
	List<ThumbGuid> m_ThumbGuids = null;
	
	/// <summary>
	/// One texture cache slot; its list index is also the texture index passed to
	/// ThumbnailTextureList, and Count is 1 only if the slot was looked up during the current
	/// render.
	/// </summary>
	class ThumbGuid
	{
		public string		Guid;
		public int			Count;
	}
	
	/// <summary>
	/// OnPostRender fills one entry per visible page and reads its position and ThumbIndex (the
	/// page number) when drawing tiles.
	/// </summary>
	struct sThumbCircle
	{
		public int	X;
		public int	Y;
		public int	Width;
		public int	Height;
		public float Alpha;
		public uint	Colour;
		public uint	ThumbIndex;
		public float Scale;
		public int	TexIndex;
	}
	
	// Use this for initialization
	void Start ()
	{
		m_BrowserMode = eBrowserMode.IDLE;
		m_bAllowDragging = false;
		
		// On a 1024x768 screen these fractions give 460, 250, 256, 192 and 50, which are the field
		// defaults.
		m_PageWidth = (int)(0.44921875f * Screen.width);
		m_PageHeight = (int)(0.32552084f * Screen.height);
		
		m_BlockIdealWidth = (int)(0.25f * Screen.width);
		m_BlockIdealHeight = (int)(0.25f * Screen.height);
		
		m_GalleryGridSpacing = (int)(0.048828125f * Screen.width);
		
		m_ThumbCentreX = Screen.width / 2 - 120;
		m_ThumbCentreY = Screen.height / 2;
		
		// A 960-pixel-wide screen gets a wider tap tolerance.
		if( Screen.width == 960 )
		{
			m_DragTolerance = 45.0f;
		}
		else
		{
			m_DragTolerance = 25.0f;
		}
		
		m_ThumbMat0.color = Color.white;
		
		// The cache list must exist before ResetSelection, because DestroyThumbCache indexes every
		// slot.
		m_ThumbGuids = new List<ThumbGuid>();
		for( int i = 0 ; i < m_GalleryImagesPerPage * 2 ; i++ )
		{
			m_ThumbGuids.Add( new ThumbGuid() );
		}
		ResetSelection();
		
		m_bVisible = true;
		m_bInputEnabled = true;
		
		TextManager.LoadLanguage( "English" );
	}
	
	/// <summary>
	/// m_bVisible gates both input handling in Update and drawing in OnPostRender.
	/// </summary>
	bool m_bVisible = true;
	bool m_bInputEnabled = true;
	
	/// <summary>
	/// Seconds since the last selection; selecting resets it to 0 and ResetSelection sets it to
	/// 100.
	/// </summary>
	float m_TimeSinceLastSelection = 0.0f;
	
	/// <summary>
	/// Switches Update between reorder mode and page mode; OnPostRender also draws a tile under the
	/// pointer only while this is true.
	/// </summary>
	public void SetAllowDragging( bool bAllow )
	{
		m_bAllowDragging = bAllow;
	}
	
	/// <summary>
	/// Returns to page 0 with no selection and marks every cache slot free, so all visible
	/// thumbnails are reloaded on the next render.
	/// </summary>
	public void ResetSelection()
	{
		m_ThumbCirclePos = 0.0f;
		m_DestThumbCirclePos = 0.0f;
		m_SelectedPage = 0;
		m_SelectedItem = -1;
		m_bThumbCircleMouseDown = false;
		m_ThumbCircleMouseStartX = 0.0f;
		m_ThumbCircleMouseStartY = 0.0f;
		m_ThumbCircleMouseStartPos = 0.0f;
		m_ThumbDownloadCircleOffset = 0.0f;	
		m_TimeSinceLastSelection = 100.0f;
		
		DestroyThumbCache();
	}
	
	/// <summary>
	/// The setter moves the scroll position instantly with no easing and queues no downloads.
	/// </summary>
	public int SelectedPage
	{
		get
		{
			return m_SelectedPage;
		}
		set
		{
			m_SelectedPage = value;
			m_ThumbCirclePos = m_DestThumbCirclePos = m_SelectedPage;
		}
	}
	
	public int GetSelectedItem()
	{
		return m_SelectedItem;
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
	
	/// <summary>
	/// Queues the current page plus 8 items ahead; for example, page 1 with 6 per page queues items
	/// 6 to 19, clamped to the item count. A null list still sets BROWSING, but input and drawing
	/// then do nothing.
	/// </summary>
	public void SetItemList( FSItemList ItemList )
	{
		m_CurItemList = ItemList;

		m_BrowserMode = eBrowserMode.BROWSING;

		if( m_CurItemList == null )
		{
			return;
		}

		int	iPageStart = 0;
		int	iPageEnd = 0;

		iPageStart = m_SelectedPage * m_GalleryImagesPerPage;
		iPageEnd = (m_SelectedPage + 1) * m_GalleryImagesPerPage;

		iPageEnd += 8;
		if( iPageEnd > m_CurItemList.GetNumItems() )	iPageEnd = m_CurItemList.GetNumItems();

		for (int i = iPageStart; i < iPageEnd; ++i)
		{
			ThumbnailManager.GetInstance().AddToNetThumbQueue( m_CurItemList.GetItem(i).guid, m_CurItemList.GetItem(i).is_local, m_CurItemList.GetItem(i).is_app_resource );
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Network work is pumped every frame, even while hidden.
		ThumbnailManager.GetInstance().UpdateNetwork();
		
		if( m_bVisible )
		{
			UpdateUserThumbnailMovement();
		}
	}
	
	bool m_bAllowDragging = false;
	bool m_bDragMouseDown = false;
	int  m_DragSelectedItem = 0;
	Vector2		m_DragMouseOffset = new Vector2();

	/// <summary>
	/// The selection timer advances even when no list is set; everything after the null check needs
	/// a list.
	/// </summary>
	void UpdateUserThumbnailMovement()
	{
		m_TimeSinceLastSelection += Time.deltaTime;

		if( m_CurItemList == null )	return;
		
		if( m_bAllowDragging == true )
		{
			UpdateTouch_ThumbnailDragging();
		}
		else
		{
			UpdateTouch_PageMovementAndSelection();
		}
		
		// The download animation advances only while a list is set and the renderer is visible.
		m_ThumbDownloadCircleOffset -= Time.deltaTime * 7.0f;
		
	}
	
	/// <summary>
	/// Screen position of the press, compared on release to tell a tap from a drag.
	/// </summary>
	Vector3 m_DragPosStart = Vector3.zero;
	
	/// <summary>
	/// Selection held before the latest press; if it equals the new selection,
	/// ThumbnailDoubleTapped fires.
	/// </summary>
	int m_LastSelectedItem = -1;
	/// <summary>
	/// A press on a valid item flags it selected_item, so the grid hides it and OnPostRender draws
	/// it under the pointer. A release within m_DragTolerance is a tap; otherwise the item is moved
	/// to the index under the pointer. Every release clears all the flags.
	/// </summary>
	void UpdateTouch_ThumbnailDragging()
	{
		if( m_bDragMouseDown == true )
		{
			if( Input.GetMouseButtonUp( 0 ) )
			{
				if( Vector3.Magnitude( Input.mousePosition - m_DragPosStart ) < m_DragTolerance )
				{
					m_bDragMouseDown = false;
					
					if( ThumbnailDoubleTapped != null && m_LastSelectedItem == m_SelectedItem )
					{
						ThumbnailDoubleTapped();
					}
					
					for( int i = 0 ; i < m_CurItemList.GetNumItems() ; i++ )
					{
						m_CurItemList.GetItem( i ).selected_item = false;
					}
					return;
				}
				
				// The y value is flipped because GetMouseSelectedItem works in top-left-origin
				// pixels.
				int	SelectedItem = GetMouseSelectedItem( Input.mousePosition.x, Screen.height - Input.mousePosition.y, ref m_DragMouseOffset );
				
				if( SelectedItem >= m_CurItemList.GetNumItems() )
				{
					SelectedItem = m_CurItemList.GetNumItems() - 1;
				}
				if( m_CurItemList.IsItemIndexValid( SelectedItem ) == true )
				{
					// Moving earlier: for example, dragging index 5 to 2 shifts items 4, 3 and 2
					// up to 5, 4 and 3, then puts the held item at 2.
					if( SelectedItem < m_DragSelectedItem )
					{
						FSItem TempItem = m_CurItemList.GetItem( m_DragSelectedItem );
						
						for( int i = m_DragSelectedItem ; i > SelectedItem ; i-- )
						{
							FSItem MoveItem = m_CurItemList.GetItem( i-1 );
							m_CurItemList.SetItem( i, MoveItem );
						}
						m_CurItemList.SetItem( SelectedItem, TempItem );
						
						m_SelectedItem = SelectedItem;
						
						if( ThumbnailsChangedOrder != null )
						{
							ThumbnailsChangedOrder();
						}
					}
					else
					if( SelectedItem > m_DragSelectedItem )
					{
						// Moving later: for example, dragging index 1 to 4 shifts items 2, 3 and 4
						// down to 1, 2 and 3, then puts the held item at 4.
						FSItem TempItem = m_CurItemList.GetItem( m_DragSelectedItem );
						
						for( int i = m_DragSelectedItem ; i < SelectedItem ; i++ )
						{
							FSItem MoveItem = m_CurItemList.GetItem( i+1 );
							m_CurItemList.SetItem( i, MoveItem );
						}
						m_CurItemList.SetItem( SelectedItem, TempItem );
						
						m_SelectedItem = SelectedItem;
						
						if( ThumbnailsChangedOrder != null )
						{
							ThumbnailsChangedOrder();
						}
					}
				}
				
				// Deselect all items
				for( int i = 0 ; i < m_CurItemList.GetNumItems() ; i++ )
				{
					m_CurItemList.GetItem( i ).selected_item = false;
				}
				
				m_bDragMouseDown = false;
			}
		}
		else
		{
			// A press starts a drag only while input is enabled, but a release is always handled
			// once a drag has started.
			if( Input.GetMouseButtonDown( 0 ) && m_bInputEnabled )
			{
				m_LastSelectedItem = m_SelectedItem;
				
				int	SelectedItem = GetMouseSelectedItem( Input.mousePosition.x, Screen.height - Input.mousePosition.y, ref m_DragMouseOffset );
				if( SelectedItem != -1 && m_CurItemList.IsItemIndexValid( SelectedItem ) == true )
				{
					m_bDragMouseDown = true;
					m_DragSelectedItem = SelectedItem;
					m_SelectedItem = SelectedItem;
					m_DragPosStart = Input.mousePosition;
					m_TimeSinceLastSelection = 0.0f;
					m_CurItemList.GetItem( m_DragSelectedItem ).selected_item = true;
				}
			}
		}
	}
	
	
	void UpdateTouch_PageMovementAndSelection()
	{
		// Integer division: 14 items give 2, so scrolling covers pages 0 to 2, and page 2 holds
		// items 12 and 13.
		int	TotalPageCount = m_CurItemList.GetNumItems() / m_GalleryImagesPerPage;
		if( TotalPageCount < 0 )	TotalPageCount = 0;
		
		if( m_bThumbCircleMouseDown == true )
		{
			// Dragging left scrolls forward, one page per 600 px, limited to 4 pages from where
			// the press began.
			float	MouseDelta = m_ThumbCircleMouseStartX - Input.mousePosition.x;
			MouseDelta /= 600.0f;
			if( MouseDelta > 4.0f )	MouseDelta = 4.0f;
			if( MouseDelta < -4.0f )	MouseDelta = -4.0f;

			m_DestThumbCirclePos = m_ThumbCircleMouseStartPos + MouseDelta;
			if( m_DestThumbCirclePos < 0 )	m_DestThumbCirclePos = 0;
			if( m_DestThumbCirclePos > TotalPageCount )		m_DestThumbCirclePos = TotalPageCount;
			
			if( Input.GetMouseButtonUp( 0 ) )
			{
				m_bThumbCircleMouseDown = false;
				
				// Release snaps to the nearest page, so 1.4 becomes 1 and 1.5 becomes 2.
				m_DestThumbCirclePos = Mathf.Floor( m_DestThumbCirclePos + 0.5f );
				
				/// If we didnt move the mouse, we should check if we need to select an icon
				Vector2	MouseMove = new Vector2( Input.mousePosition.x - m_ThumbCircleMouseStartX, Input.mousePosition.y - m_ThumbCircleMouseStartY );
				
				// A tap selects only when the scroll has nearly settled; a tap during a glide
				// snaps the scroll to the nearest page instead.
				if( MouseMove.magnitude < m_DragTolerance )
				{
					/// If we are stopping
					float	ThumbDiffOld = m_DestThumbCirclePos - m_ThumbCirclePos;
					if( ThumbDiffOld < 0 )	ThumbDiffOld = -ThumbDiffOld;
					
					if( ThumbDiffOld < 0.05f )
					{
						m_LastSelectedItem = m_SelectedItem;
						/// Weve Actually selected a new thumb
						int	SelectedItem = GetMouseSelectedItem( Input.mousePosition.x, Screen.height - Input.mousePosition.y, ref m_DragMouseOffset );
						
						if( SelectedItem != -1 )
						{
							m_SelectedItem = SelectedItem;
							
							if( ThumbnailDoubleTapped != null && m_LastSelectedItem == m_SelectedItem )
							{
								ThumbnailDoubleTapped();
							}
				
							m_TimeSinceLastSelection = 0.0f;
						}
					}
				}
			}
		}
		else
		{
			if( Input.GetMouseButtonDown( 0 ) && m_bInputEnabled )
			{
				int	PageWidth = m_PageWidth;
				int	PageHeight = m_PageHeight;
				
				// IsMouseWithin uses bottom-left-origin mouse coordinates, so the page's
				// top-left-origin rectangle is flipped vertically here.
				if( IsMouseWithin( m_ThumbCentreX - PageWidth / 2, Screen.height - m_ThumbCentreY - PageHeight / 2, PageWidth, PageHeight ) == true )
				{
					m_bThumbCircleMouseDown = true;
					m_ThumbCircleMouseStartX = Input.mousePosition.x;
					m_ThumbCircleMouseStartY = Input.mousePosition.y;
					m_ThumbCircleMouseStartPos = m_ThumbCirclePos;
				}
			}
		}
		
		// Easing runs every frame, so a snapped target keeps pulling the view after release.
		DeltaTend( ref m_ThumbCirclePos, m_DestThumbCirclePos, 5.0f, Time.deltaTime );
		
		int iPrevPage = m_SelectedPage;
		m_SelectedPage = (int)( m_ThumbCirclePos + 0.5f );
		
		// If we've changed page...
		if( iPrevPage != m_SelectedPage )
		{
			int	iPageStart = 0;
			int	iPageEnd = 0;

			// If we've cycled down the page, move downwards
			if( m_SelectedPage > iPrevPage )
			{
				iPageStart = m_SelectedPage * m_GalleryImagesPerPage;
				iPageEnd = (m_SelectedPage+1) * m_GalleryImagesPerPage;
				
				iPageEnd += 8;
			}
			// If we've cycled up the page, move upwards
			else
			{
				iPageStart = (m_SelectedPage-1) * m_GalleryImagesPerPage;
				iPageEnd = (m_SelectedPage) * m_GalleryImagesPerPage;
				
				iPageEnd += 8;
			}
			
			// Add all the new stuff to the queue
			
			if( iPageStart < 0 )	iPageStart = 0;
			if( iPageEnd > m_CurItemList.GetNumItems() )	iPageEnd = m_CurItemList.GetNumItems();
			
			for (int i=iPageStart; i < iPageEnd; ++i)
			{
				ThumbnailManager.GetInstance().AddToNetThumbQueue( m_CurItemList.GetItem(i).guid, m_CurItemList.GetItem(i).is_local, m_CurItemList.GetItem(i).is_app_resource );
			}
		}
	}
	
	/// <summary>
	/// Takes top-left-origin pixels and returns the absolute item index under the pointer, or -1 if
	/// the pointer is outside the page or past the list's end. SelectedOffset receives the
	/// pointer's offset within its cell, so a dragged tile keeps its grab point.
	/// </summary>
	int GetMouseSelectedItem( float MouseX, float MouseY, ref Vector2 SelectedOffset )
	{
		int	SelectedItemIndex = -1;
		
		// These lines turn the pointer into coordinates relative to the page's top-left corner.
		MouseX = (float)(m_ThumbCentreX - m_PageWidth/2) - MouseX;
		MouseY = (float)(m_ThumbCentreY - m_PageHeight/2) - MouseY;
		MouseX = -MouseX;
		MouseY = -MouseY;
		if( MouseX > 0 && MouseX < m_PageWidth && MouseY > 0 && MouseY < m_PageHeight )
		{
			int	TileTotalWidth = m_GalleryWidth * m_BlockIdealWidth + (m_GalleryWidth - 1) * m_GalleryGridSpacing;
			int	TileTotalHeight = m_GalleryHeight * m_BlockIdealHeight + (m_GalleryHeight - 1) * m_GalleryGridSpacing;
	
			float	ScaleX = (float)(m_PageWidth) / (float)(TileTotalWidth);
			float	ScaleY = (float)(m_PageHeight) / (float)(TileTotalHeight);
			
			// At 1024x768 the tile is int(256*460/868)=135 wide and the gap int(50*460/868)=26, a
			// step of 161; vertically the step is 110+28=138. A point at (200, 150) in the page
			// hits column 1, row 1, which is cell 4.
			int		GridThumbRenderWidth = (int)(m_BlockIdealWidth * ScaleX);
			int		GridThumbRenderHeight = (int)(m_BlockIdealHeight * ScaleY);
			
			int		GridSpaceWidth = (int)(m_GalleryGridSpacing * ScaleX);
			int		GridSpaceHeight = (int)(m_GalleryGridSpacing * ScaleY);
			
			float	MouseXStep = GridThumbRenderWidth + GridSpaceWidth;
			float	MouseYStep = GridThumbRenderHeight + GridSpaceHeight;
			
			MouseX /= MouseXStep;
			MouseY /= MouseYStep;
			
			
			SelectedOffset.x = (MouseX - Mathf.FloorToInt(MouseX)) * MouseXStep;
			SelectedOffset.y = (MouseY - Mathf.FloorToInt(MouseY)) * MouseYStep;
			
			SelectedItemIndex = (int)(MouseX) + (int)(MouseY) * m_GalleryWidth;
			
			// The cell is clamped to the page's slots before the page offset is added.
			if( SelectedItemIndex < 0 )											SelectedItemIndex = 0;
			if( SelectedItemIndex >= m_GalleryImagesPerPage )					SelectedItemIndex = m_GalleryImagesPerPage - 1;
			
			SelectedItemIndex += m_SelectedPage * m_GalleryImagesPerPage;
			
			if( SelectedItemIndex < 0 )
			{
				SelectedItemIndex = -1;
			}
			if( SelectedItemIndex >= m_CurItemList.GetNumItems() )
			{
				SelectedItemIndex = -1;
			}
						
		}
		
		return SelectedItemIndex;
	}
	
	void OnPostRender()
	{
		if( m_CurItemList == null )		return;
		if( m_CurItemList.GetNumItems() == 0 )		return;
		
		
		if( m_bVisible == false )	return;
		
		// Regenerate the thumb cache
		ClearThumbCacheCount();
		
		sThumbCircle[]	ThumbCircle = new sThumbCircle[10];
		
		// Page p ends up at an offset of p - m_ThumbCirclePos screen widths from the centre; at
		// 1.25, page 1 sits at -0.25 and page 2 at +0.75.
		float	CirclePos = m_ThumbCirclePos - Mathf.Floor( m_ThumbCirclePos );
		CirclePos = -CirclePos;
		int	CurThumb = (int)m_ThumbCirclePos;
		CirclePos -= 1.0f;
		
		// Diameter is π/2, about 1.57 screen widths; pages farther away are skipped before the
		// on-screen check.
		float	RawDiameter = Mathf.PI * 0.25f;
		float	Diameter = RawDiameter * 2.0f;	// 90 deg * 2
		
		float	ThisOffset = CirclePos;
		int		DrawCount = 0;
		for( int i = CurThumb - 2 ; i < CurThumb + 3 ; i++, ThisOffset++ )
		{
			// i+1 is the page number, and it is compared against the item count.
			if( i+1 < 0 )			continue;
			if( i+1 >= m_CurItemList.GetNumItems() )		continue;
			
			if( ThisOffset <= -Diameter )		continue;
			if( ThisOffset >= Diameter )		continue;
			
			FSItem	CurItem = m_CurItemList.GetItem( i+1 );
			
			float	ScreenX = ThisOffset;
			ScreenX *= (float)Screen.width;
			ScreenX += m_ThumbCentreX;
			float	ScreenY = m_ThumbCentreY;
			
			float	FinalWidth = (float)m_PageWidth;
			float	FinalHeight = (float)m_PageHeight;
			
			ScreenX -= FinalWidth / 2;
			ScreenY -= FinalHeight / 2;
			
			// If its too far off the right, early out
			if( ScreenX >= Screen.width )	continue;
			// If its too far off the left, early out
			if( ScreenX+FinalWidth <= 0 )	continue;
			
			ThumbCircle[DrawCount].X 		= (int)(ScreenX);
			ThumbCircle[DrawCount].Y 		= (int)(ScreenY);
			ThumbCircle[DrawCount].Width 	= (int)(FinalWidth);
			ThumbCircle[DrawCount].Height 	= (int)(FinalHeight);
			ThumbCircle[DrawCount].Colour 	= 0xffffffff;
			ThumbCircle[DrawCount].ThumbIndex = (uint)(i+1);
			ThumbCircle[DrawCount].Alpha 	= 1.0f;
			ThumbCircle[DrawCount].Scale 	= 1.0f;
			ThumbCircle[DrawCount].TexIndex = -1;
	
			DrawCount++;
			
		}
	
		// Same layout math as GetMouseSelectedItem, so hit testing matches what is drawn.
		int	GridTotalWidth = m_GalleryWidth * m_BlockIdealWidth + (m_GalleryWidth - 1) * m_GalleryGridSpacing;
		int	GridTotalHeight = m_GalleryHeight * m_BlockIdealHeight + (m_GalleryHeight - 1) * m_GalleryGridSpacing;
		
		float	ScaleX = (float)(m_PageWidth) / (float)(GridTotalWidth);
		float	ScaleY = (float)(m_PageHeight) / (float)(GridTotalHeight);
		
		int		GridThumbRenderWidth = (int)(m_BlockIdealWidth * ScaleX);
		int		GridThumbRenderHeight = (int)(m_BlockIdealHeight * ScaleY);
		
		int		GridSpaceWidth = (int)(m_GalleryGridSpacing * ScaleX);
		int		GridSpaceHeight = (int)(m_GalleryGridSpacing * ScaleY);
		
		
		GL.PushMatrix();
		// Pixel matrix with a bottom-left origin, which is why RenderGridThumb draws at
		// Screen.height - y.
		GL.LoadPixelMatrix();
		
		for( int i = 0 ; i < DrawCount ; i++ )
		{
			sThumbCircle	ThisThumb = ThumbCircle[i];
			
			// Frame n of the download animation picks column (n+1)&1 and row (n>>1)%3; n=4 gives
			// column 1, row 2. Adding i staggers the frames between pages.
			int	DownloadOffset = (int)m_ThumbDownloadCircleOffset + i;
			
			int	DownloadOffsetX = (DownloadOffset+1) & 1;
			int	DownloadOffsetY = (DownloadOffset >> 1) % 3;
			
			float	DownloadOffsetCircleXFraction = DownloadOffsetX * (1.0f/2.56f);
			float	DownloadOffsetCircleYFraction = DownloadOffsetY * 0.333333f;
			
			Color	RColour = new Color( 1.0f, 1.0f, 1.0f, 1.0f);
			
			for( int y = 0 ; y < m_GalleryHeight ; y++ )
			{
				for( int x = 0 ; x < m_GalleryWidth ; x++ )
				{
					int	GridX = x * (GridThumbRenderWidth+GridSpaceWidth);
					int	GridY = y * (GridThumbRenderHeight+GridSpaceHeight);
					
					GridX += ThisThumb.X;
					GridY += ThisThumb.Y;

					int	CurTexIndex = -1;
					
					// Item index = page * m_GalleryImagesPerPage + x + y * m_GalleryWidth.
					int	CurItemIndex = (int)ThisThumb.ThumbIndex * m_GalleryImagesPerPage;
					CurItemIndex += x;
					CurItemIndex += y * m_GalleryWidth;
					bool		bHighlighted = false;
					bool		bItemVisible = true;
					
					if( CurItemIndex < m_CurItemList.GetNumItems() )
					{
						FSItem	ThisItem = m_CurItemList.GetItem( CurItemIndex );
						CurTexIndex = GetThumbScreenshot( ThisItem.guid );
						
						if( CurItemIndex == m_SelectedItem )
						{
							bHighlighted = true;
						}
						// The item being dragged is skipped here and drawn under the pointer
						// below.
						if( ThisItem.selected_item == true )
						{
							bItemVisible = false;
						}
					}
					else
					{
						continue;
					}
					
					// If we are dragging this item, dont draw it here
					if( bItemVisible == false )	continue;
					
					RenderGridThumb( bHighlighted, CurTexIndex,
							DownloadOffsetCircleXFraction, DownloadOffsetCircleYFraction,
							GridX, GridY, GridThumbRenderWidth, GridThumbRenderHeight,
							RColour );
				}
			}
		}
		
		
		// The dragged tile is drawn last so it sits above the grid, placed at the pointer minus
		// the grab offset.
		if( m_bAllowDragging == true )
		{
			if( m_bDragMouseDown == true )
			{
				Color	RColour = new Color( 1.0f, 1.0f, 1.0f, 1.0f);
				
				int		GridX = (int)(Input.mousePosition.x);
				int		GridY = (int)(Screen.height - Input.mousePosition.y);
				
				GridX -= (int)m_DragMouseOffset.x;
				GridY -= (int)m_DragMouseOffset.y;
				
				int	CurTexIndex = -1;
				if( m_CurItemList.IsItemIndexValid( m_DragSelectedItem ) == true )
				{
					FSItem	ThisItem = m_CurItemList.GetItem( m_DragSelectedItem );
					CurTexIndex = GetThumbScreenshot( ThisItem.guid );
				}
				
				RenderGridThumb( true, CurTexIndex,
						0.0f, 0.0f,
						GridX, GridY, GridThumbRenderWidth, GridThumbRenderHeight,
						RColour );
			}
		}

		GL.PopMatrix();
		
		FreeUnusedThumbCaches();
	}
	
	/// <summary>
	/// Draws a frame 6 px larger than the tile on every side, red when highlighted, then draws the
	/// thumbnail texture or, when CurTexIndex is -1, one frame of the downloading sheet.
	/// </summary>
	void RenderGridThumb( bool bHighlighted, int CurTexIndex,
			float fUOffset, float fVOffset,
			int CurGridX, int CurGridY, int GridThumbRenderWidth, int GridThumbRenderHeight,
			Color RColour )
	{
		///// Draw Thumb Frame
		
		if( bHighlighted == true )
		{
			m_ThumbHighlightedFrameMat.SetPass( 0 );
			GL.Color( new Color(1.0f, 0.0f, 0.0f, 1.0f) );
		}
		else
		{
			m_ThumbFrameMat.SetPass( 0 );
			GL.Color( RColour );
		}
		
		float	ImageBorder = 6.0f;
		GL.Begin( GL.QUADS );
		
		// V runs from 0.25 to 1, so the bottom quarter of the texture is not shown; the thumbnail
		// quad below uses the same range.
		GL.TexCoord2( 0.0f, 0.25f );
		GL.Vertex3( CurGridX - ImageBorder
				, Screen.height - (CurGridY + ImageBorder + GridThumbRenderHeight)
				, -1.0f );

		GL.TexCoord2( 0.0f, 1.0f );
		GL.Vertex3( CurGridX - ImageBorder
				, Screen.height - (CurGridY - ImageBorder)
				, -1.0f );
		
		GL.TexCoord2( 1.0f, 1.0f );
		GL.Vertex3( CurGridX + ImageBorder + GridThumbRenderWidth
				, Screen.height - (CurGridY - ImageBorder)
				, -1.0f );

		GL.TexCoord2( 1.0f, 0.25f );
		GL.Vertex3( CurGridX + ImageBorder + GridThumbRenderWidth
				, Screen.height - (CurGridY + ImageBorder + GridThumbRenderHeight)
				, -1.0f );
		
		GL.End( );
		
		
		///// Draw Thumb Image
		
		if( CurTexIndex == -1 )
		{
			m_ThumbDownloadingMat.SetPass(0);
			
			GL.Begin( GL.QUADS );
			
			GL.Color( RColour );
			
			// Each frame is 0.390625 (1/2.56) by 0.3333 of the sheet, matching the column and row
			// steps computed in OnPostRender.
			GL.TexCoord2( 0.0f + fUOffset, 0.3333f + fVOffset );
			GL.Vertex3( CurGridX, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f );

			GL.TexCoord2( 0.0f + fUOffset, 0.0f + fVOffset );
			GL.Vertex3( CurGridX, Screen.height - CurGridY, -1.0f );
			
			GL.TexCoord2( 0.390625f + fUOffset, 0.0f + fVOffset );
			GL.Vertex3( CurGridX + GridThumbRenderWidth, Screen.height - CurGridY, -1.0f );
			
			GL.TexCoord2( 0.390625f + fUOffset, 0.3333f + fVOffset );
			GL.Vertex3( CurGridX + GridThumbRenderWidth, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f );
			
			GL.End( );
		}
		else
		{
			// The one material is shared by every thumbnail, so its texture must be set before
			// SetPass for each quad.
			m_ThumbMat0.mainTexture = (Texture)ThumbnailTextureList.GetInstance().GetThumbnailTexture2D( CurTexIndex );
			m_ThumbMat0.SetPass(0);
			
			GL.Begin( GL.QUADS );
			
			GL.Color( RColour );

			GL.TexCoord2( 0.0f, 0.25f );
			GL.Vertex3( CurGridX, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f );

			GL.TexCoord2( 0.0f, 1.0f );
			GL.Vertex3( CurGridX, Screen.height - CurGridY, -1.0f );
			
			GL.TexCoord2( 1.0f, 1.0f );
			GL.Vertex3( CurGridX + GridThumbRenderWidth, Screen.height - CurGridY, -1.0f );
			
			GL.TexCoord2( 1.0f, 0.25f );
			GL.Vertex3( CurGridX + GridThumbRenderWidth, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f );
			
			GL.End( );
		}
	}
	
	
	/// <summary>
	/// Writes the free marker into every slot and zeroes its count.
	/// </summary>
	public void DestroyThumbCache()
	{
		for( int i = 0 ; i < m_GalleryImagesPerPage * 2 ; i++ )
		{
			m_ThumbGuids[i].Guid = "FFFFFFFFFFFFFFFF";
			m_ThumbGuids[i].Count = 0;
		}
	}
	
	void ClearThumbCacheCount()
	{
		for( int i = 0 ; i < m_GalleryImagesPerPage * 2 ; i++ )			m_ThumbGuids[i].Count = 0;
	}
	
	/// <summary>
	/// Slots not looked up in this render become free; their guid must be loaded again if it
	/// reappears.
	/// </summary>
	void FreeUnusedThumbCaches()
	{
		for( int i = 0 ; i < m_GalleryImagesPerPage * 2 ; i++ )
		{
			if( m_ThumbGuids[i].Count == 0 )
			{
				m_ThumbGuids[i].Guid = "FFFFFFFFFFFFFFFF";
			}
		}
	}
	
	
	
	/// <summary>
	/// Returns -1 when ThumbnailManager has no thumbnail yet, which shows the download animation,
	/// and also when every slot is taken. A hit refreshes the slot's Count. A miss loads the bytes
	/// into the first free slot's texture; the slot is claimed even when the data is null.
	/// </summary>
	int	GetThumbScreenshot( string guid )
	{
		if( ThumbnailManager.GetInstance().DoesThumbExist( guid ) == false )
		{
			return -1;
		}
		
		int		FirstFreeStateIndex = -1;
		
		for( int i = 0 ; i < m_GalleryImagesPerPage * 2 ; i++ )
		{
			// Find matching cache
			if( guid == m_ThumbGuids[i].Guid )
			{
				m_ThumbGuids[i].Count = 1;	// Regenerate Count
				return	i;
			}
			// Find best free cache
			if( m_ThumbGuids[i].Guid == "FFFFFFFFFFFFFFFF" )
			{
				if( FirstFreeStateIndex == -1 )
				{
					FirstFreeStateIndex = i;
				}
			}
			
		}
		
		// Make a new cache out of the first free cache
		if( FirstFreeStateIndex != -1 )
		{
			byte[]		ImageData = ThumbnailManager.GetInstance().GetThumb( guid );
			
			if( ImageData != null )
			{
				ThumbnailTextureList.GetInstance().GetThumbnailTexture2D( FirstFreeStateIndex ).LoadImage(ImageData);
			}
			ThumbnailTextureList.GetInstance().GetThumbnailTexture2D( FirstFreeStateIndex ).Apply();
			
			m_ThumbGuids[FirstFreeStateIndex].Guid = guid;
			m_ThumbGuids[FirstFreeStateIndex].Count = 1;
			return FirstFreeStateIndex;
		}
	
		return -1;
	}
	
	/// <summary>
	/// Eases Current toward Target by 20% of the remaining gap per whole step, then applies a
	/// fraction for the leftover time. With deltaTime 0.05 and mult 5 this gives 1.25 steps: from 0
	/// toward 1 it goes to 0.2, then to 0.2+0.8*0.05=0.24.
	/// </summary>
	void DeltaTend( ref float Current, float Target, float DeltaMult, float fDeltaTime )
	{
		float BaseDelta = 0.2f;
		
		float	DivisionTime = fDeltaTime * DeltaMult / BaseDelta;
		
		int	DivisionStep = (int)DivisionTime;
		DivisionTime -= DivisionStep;
		DivisionTime *= BaseDelta;
		
		for( int i = 0 ; i < DivisionStep ; i++ )
		{
			float	DestDiff = Target - Current;
			
			Current += DestDiff * BaseDelta;
		}
		
		float	DestDiffT = Target - Current;
	
		Current += DestDiffT * DivisionTime;
	}
	
	/// <summary>
	/// Uses bottom-left-origin mouse coordinates, and points on the edges count as inside.
	/// </summary>
	bool IsMouseWithin( int X, int Y, int Width, int Height )
	{
		if( Input.mousePosition.x < X )			return false;
		if( Input.mousePosition.y < Y )			return false;
		if( Input.mousePosition.x > X+Width )	return false;
		if( Input.mousePosition.y > Y+Height )	return false;
		return true;
	}
	
	private enum eBrowserMode
	{
		IDLE = 0,
		BROWSING = 1,
	}
}
