/*
 * Draws a horizontally scrolling gallery of thumbnail pages, 3 by 2 per page, with immediate-mode
 * GL after the camera renders, and turns mouse input into page scrolling, item selection,
 * double-tap events and drag-to-reorder of the item list. Each frame, Update hit-tests a press
 * against the page rectangle and grid. The held press then becomes either a page drag, handled by
 * UpdateTouch_PageMovementAndSelection, or a thumbnail drag that moves list entries on release.
 * Page changes and SetItemList queue thumbnail downloads through ThumbnailManager. OnPostRender
 * gets decoded thumbnails through a twelve-slot cache whose use marks are cleared before drawing
 * and swept afterwards, and Start creates that cache list, which ResetSelection and rendering
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

//==========================================================//

public class ThumbnailGalleryRenderer02 : MonoBehaviour
{
  /// <summary>
  /// Stays IDLE from Start until SetItemList sets BROWSING.
  /// </summary>
  private eBrowserMode m_BrowserMode;

  //Picture Materials
  public Material m_ThumbMat0 = null;
  /// <summary>
  /// Animated placeholder shown while a thumbnail has no cached texture; its texture is read as 2
  /// columns by 3 rows of frames.
  /// </summary>
  public Material m_ThumbDownloadingMat = null;
  /// <summary>
  /// Frame materials are drawn as a quad 6 pixels larger than each thumbnail on every side; the
  /// highlighted one marks the selected item.
  /// </summary>
  public Material m_ThumbFrameMat = null;
  public Material m_ThumbHighlightedFrameMat = null;

  //Thumb Circle
  float m_ThumbCirclePos = 0.0f;
  /// <summary>
  /// m_ThumbCirclePos is the fractional page being shown (1.5 is halfway between pages 1 and 2);
  /// each frame DeltaTend eases it toward this target.
  /// </summary>
  float m_DestThumbCirclePos = 0.0f;
  /// <summary>
  /// Set on a press inside the page rectangle; the start coordinates and scroll position let a drag
  /// be measured from where it began.
  /// </summary>
  bool m_bThumbCircleMouseDown = false;
  float m_ThumbCircleMouseStartX = 0.0f;
  float m_ThumbCircleMouseStartY = 0.0f;
  float m_ThumbCircleMouseStartPos = 0.0f;
  /// <summary>
  /// Counts down by 7 per second and picks the placeholder animation frame; each page adds its own
  /// index, so neighbouring pages show different frames.
  /// </summary>
  float m_ThumbDownloadCircleOffset = 0.0f;

  /// <summary>
  /// Page index rounded from the scroll position; m_SelectedItem is an absolute list index, -1
  /// meaning none.
  /// </summary>
  int m_SelectedPage = 0;
  int m_SelectedItem = 0;

  /// <summary>
  /// Null until SetItemList; input handling and rendering do nothing while it is null.
  /// </summary>
  private FSItemList m_CurItemList = null;

  /// <summary>
  /// Pixel distance below which a press and release counts as a click or cancels a thumbnail drag;
  /// Start sets 45 on a 960-wide screen, otherwise 25.
  /// </summary>
  private float m_DragTolerance = 25.0f;

  /// <summary>
  /// Size of one page of thumbnails in pixels; Start rescales these from the screen size.
  /// </summary>
  int m_PageWidth = 460;
  int m_PageHeight = 250;

  /// <summary>
  /// Unscaled cell size; the 3 by 2 grid is laid out at this size with m_GalleryGridSpacing, then
  /// scaled to fit m_PageWidth by m_PageHeight.
  /// </summary>
  int m_BlockIdealWidth = 256;
  int m_BlockIdealHeight = 192;

  int m_GalleryWidth = 3;
  int m_GalleryHeight = 2;

  int m_GalleryGridSpacing = 50;
  /// <summary>
  /// Must equal m_GalleryWidth * m_GalleryHeight: hit-testing clamps slots to it, rendering
  /// multiplies page numbers by it, and the cache holds twice this many slots.
  /// </summary>
  int m_GalleryImagesPerPage = 6;

  /// <summary>
  /// Page centre in top-left-origin pixels (Y grows downward), as GetMouseSelectedItem and the
  /// render pass use it; Start recomputes both.
  /// </summary>
  public int m_ThumbCentreX = Screen.width / 2;
  public int m_ThumbCentreY = Screen.height / 2;

  /// <summary>
  /// Cache slot i describes texture i of ThumbnailTextureList.
  /// </summary>
  List<ThumbGuid> m_ThumbGuids;

  bool m_bVisible = false;
  bool m_bInputEnabled = false;

  /// <summary>
  /// Seconds since the last press or selection; movement over 2.5 pixels within 0.05 s of a press
  /// starts a page drag, while later movement starts a thumbnail drag.
  /// </summary>
  private float m_TimeSinceLastSelection = 0.0f;

  /// <summary>
  /// When false, Update sends all input to UpdateTouch_PageMovementAndSelection and reordering by
  /// drag is off.
  /// </summary>
  private bool m_bAllowDragging = false;
  private bool m_bDragMouseDown = false;
  /// <summary>
  /// At most one of m_bDragPageOn and m_bDragThumbOn is set; both are cleared when the gesture
  /// ends.
  /// </summary>
  private bool m_bDragPageOn = false;
  private bool m_bDragThumbOn = false;
  /// <summary>
  /// List index of the thumbnail taken by the press, and the selection before that press, used to
  /// detect a second tap on the same item.
  /// </summary>
  private int m_DragSelectedItem = -1;
  private int m_LastSelectedItem = -1;
  /// <summary>
  /// Mouse position at the press, in Unity's bottom-left-origin screen coordinates, used for the
  /// movement thresholds.
  /// </summary>
  private Vector3 m_DragPosStart = Vector3.zero;
  /// <summary>
  /// Press position inside its grid cell, filled by GetMouseSelectedItem, so a dragged thumbnail
  /// stays under the same point of the cursor.
  /// </summary>
  private Vector2 m_DragMouseOffset = Vector2.zero;

  void Start()
  {
    m_BrowserMode = eBrowserMode.IDLE;
    m_bAllowDragging = false;

    // At 1024 by 768 these factors give a 460 by 250 page, 256 by 192 blocks and 50-pixel spacing,
    // the same as the field defaults; other screens scale in proportion.
    m_PageWidth = (int)(0.44921875f * (float)Screen.width);
    m_PageHeight = (int)(0.32552084f * (float)Screen.height);

    m_BlockIdealWidth = (int)(0.25f * (float)Screen.width);
    m_BlockIdealHeight = (int)(0.25f * (float)Screen.height);

    m_GalleryGridSpacing = (int)(0.048828125f * (float)Screen.width);

    // The page centre sits 120 pixels left of the screen centre.
    m_ThumbCentreX = Screen.width / 2 - 120;
    m_ThumbCentreY = Screen.height / 2;

    if (Screen.width == 960)
      m_DragTolerance = 45.0f;
    else
      m_DragTolerance = 25.0f;

    m_ThumbMat0.color = Color.white;
    // The list must exist before ResetSelection, which writes every slot through
    // DestroyThumbCache.
    m_ThumbGuids = new List<ThumbGuid>();
    // Twelve slots, two pages' worth.
    for (int i = 0; i < m_GalleryImagesPerPage * 2; i++)
      m_ThumbGuids.Add(new ThumbGuid());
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
  /// Returns scrolling, selection and gesture state to the start and frees all cache slots;
  /// m_SelectedItem becomes -1, so nothing is highlighted.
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
    m_bDragMouseDown = false;
    m_bDragPageOn = false;
    DestroyThumbCache();
  }

  /// <summary>
  /// Setting the page jumps there without animation, because both the shown and the target scroll
  /// positions are set.
  /// </summary>
  public int SelectedPage
  {
    get { return m_SelectedPage; }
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

  public void SetVisible(bool bVisible)
  {
    m_bVisible = bVisible;
  }

  public void SetInputEnabled(bool bInputEnabled)
  {
    m_bInputEnabled = bInputEnabled;
  }

  public void SetPosition(int CentreX, int CentreY)
  {
  }

  /// <summary>
  /// Stores the list and queues thumbnails for the selected page and the 8 items after it, clamped
  /// to the list length: page 1 with 15 items queues 6 to 14, page 0 with 20 items queues 0 to 13.
  /// </summary>
  public void SetItemList(FSItemList ItemList)
  {
    m_CurItemList = ItemList;
    m_BrowserMode = eBrowserMode.BROWSING;

    if (m_CurItemList == null)
      return;

    int iStartPage = 0;
    int iEndPage = 0;

    iStartPage = m_SelectedPage * m_GalleryImagesPerPage;
    iEndPage = (m_SelectedPage + 1) * m_GalleryImagesPerPage;

    iEndPage += 8; //media preloading

    if (iEndPage > m_CurItemList.GetNumItems())
            iEndPage = m_CurItemList.GetNumItems();
    for (int i = iStartPage; i < iEndPage; i++)
      ThumbnailManager.GetInstance().AddToNetThumbQueue(m_CurItemList.GetItem(i).guid, m_CurItemList.GetItem(i).is_local, m_CurItemList.GetItem(i).is_app_resource);
  }

  /// <summary>
  /// The network update runs every frame even while hidden; only input handling depends on
  /// visibility.
  /// </summary>
  void Update()
  {
    ThumbnailManager.GetInstance().UpdateNetwork();

    if (m_bVisible)
    {
      UpdateUserThumbnailMovement();
    }
  }

  /// <summary>
  /// A press records what it hit; while it is held, later frames choose between page drag and
  /// thumbnail drag, and the release ends the gesture as a tap, a reorder or a cancelled drag.
  /// </summary>
  void UpdateUserThumbnailMovement()
  {
    m_TimeSinceLastSelection += Time.deltaTime;

    if (m_CurItemList == null)
      return;

    if (m_bAllowDragging)
    {
      // Press frame only; later frames take the else branch, so a press is handled once.
      if (Input.GetMouseButtonDown(0) && m_bInputEnabled)
      {
        int Width = m_PageWidth;
        int Height = m_PageHeight;

        int X = m_ThumbCentreX - (Width / 2);
        // Mouse Y counts from the bottom while m_ThumbCentreY counts from the top, so the
        // rectangle's Y is flipped for IsMouseWithin.
        int Y = (Screen.height - m_ThumbCentreY) - (Height / 2);

        if (IsMouseWithin(X, Y, Width, Height))
        {
          m_bThumbCircleMouseDown = true;
          m_ThumbCircleMouseStartX = Input.mousePosition.x;
          m_ThumbCircleMouseStartY = Input.mousePosition.y;
          m_ThumbCircleMouseStartPos = m_ThumbCirclePos;

          m_DragPosStart = Input.mousePosition;

          m_TimeSinceLastSelection = 0.0f;
        }

        // GetMouseSelectedItem takes a top-origin Y, hence the flip; it returns -1 outside the
        // page or past the list end.
        int NextSelectedItem = GetMouseSelectedItem(Input.mousePosition.x, Screen.height - Input.mousePosition.y, ref m_DragMouseOffset);

        if (NextSelectedItem != -1 && m_CurItemList.IsItemIndexValid(NextSelectedItem))
        {
          m_bDragMouseDown = true;
          // The old selection lets the release tell whether the same item was pressed twice in a
          // row.
          m_LastSelectedItem = m_SelectedItem;
          m_DragSelectedItem = NextSelectedItem;
          m_SelectedItem = NextSelectedItem;

          m_DragPosStart = Input.mousePosition;

          m_TimeSinceLastSelection = 0.0f;
        }
      }
      else
      {
        // Only gestures that began inside the page or on an item are followed.
        if (m_bDragMouseDown || m_bThumbCircleMouseDown)
        {
          if (m_bDragPageOn)
          {
            UpdateTouch_PageMovementAndSelection();
          }
          else if (m_bDragThumbOn)
          {
            if (Input.GetMouseButtonUp(0))
            {
              // A release nearer than m_DragTolerance to the press cancels the drag: no reorder,
              // and every item is shown again.
              if (Vector3.Magnitude(Input.mousePosition - m_DragPosStart) < m_DragTolerance)
              {
                m_bDragMouseDown = false;
                m_bThumbCircleMouseDown = false;
                m_bDragThumbOn = false;
                m_bDragPageOn = false;

                for (int i = 0; i < m_CurItemList.GetNumItems(); i++)
                {
                  m_CurItemList.GetItem(i).selected_item = false;
                }

                return;
              }
              int NextSelectedItem = GetMouseSelectedItem(Input.mousePosition.x, Screen.height - Input.mousePosition.y, ref m_DragMouseOffset);
              // A drop past the last item counts as a drop on the last item.
              if (NextSelectedItem >= m_CurItemList.GetNumItems())
                NextSelectedItem = m_CurItemList.GetNumItems() - 1;
              if (m_CurItemList.IsItemIndexValid(NextSelectedItem))
              {
                // Moving up: each item from the target to just before the dragged one moves one
                // index higher, and the dragged item lands in the target slot. Dragging 5 to 2
                // moves items 4, 3, 2 to 5, 4, 3 and old item 5 to 2.
                if (NextSelectedItem < m_DragSelectedItem)
                {
                  {
                    FSItem StartItem = m_CurItemList.GetItem(m_DragSelectedItem);
                    for (int i = m_DragSelectedItem; i > NextSelectedItem; i--)
                    {
                      FSItem FromItem = m_CurItemList.GetItem(i - 1);
                      m_CurItemList.SetItem(i, FromItem);
                    }
                    m_CurItemList.SetItem(NextSelectedItem, StartItem);
                    m_SelectedItem = NextSelectedItem;

                    // Fired only when the order actually changed.
                    if (ThumbnailsChangedOrder != null)
                      ThumbnailsChangedOrder();
                  }
                }
                else if (NextSelectedItem > m_DragSelectedItem)
                {
                  {
                    // Moving down: dragging 2 to 5 moves items 3, 4, 5 to 2, 3, 4 and old item 2
                    // to 5; all other items keep their places.
                    FSItem StartItem = m_CurItemList.GetItem(m_DragSelectedItem);
                    for (int i = m_DragSelectedItem; i < NextSelectedItem; i++)
                    {
                      FSItem ToItem = m_CurItemList.GetItem(i + 1);
                      m_CurItemList.SetItem(i, ToItem);
                    }
                    m_CurItemList.SetItem(NextSelectedItem, StartItem);
                    m_SelectedItem = NextSelectedItem;

                    if (ThumbnailsChangedOrder != null)
                      ThumbnailsChangedOrder();
                  }
                }
              }
              // Clearing selected_item on every item makes the dropped thumbnail render in the
              // grid again.
              for (int i = 0; i < m_CurItemList.GetNumItems(); i++)
              {
                m_CurItemList.GetItem(i).selected_item = false;
              }

              m_bDragMouseDown = false;
              m_bThumbCircleMouseDown = false;
              m_bDragThumbOn = false;
              m_bDragPageOn = false;
            }
          }
          else
          {
            if (Input.GetMouseButtonUp(0))
            {
              // A double tap needs the press to have hit an item, and that item to be the one
              // already selected before the press.
              bool bItemPressed = m_bDragMouseDown;
              m_bDragMouseDown = false;
              m_bThumbCircleMouseDown = false;
              m_bDragThumbOn = false;
              m_bDragPageOn = false;


              if (ThumbnailDoubleTapped != null)
              {
                if (bItemPressed && m_LastSelectedItem == m_SelectedItem)
                  ThumbnailDoubleTapped();
              }

              for (int i = 0; i < m_CurItemList.GetNumItems(); i++)
              {
                m_CurItemList.GetItem(i).selected_item = false;
              }

              return;
            }
            else
            {
              // A press that does not hit an item and does not move fast enough within this window
              // stays undecided until release.
              if (m_TimeSinceLastSelection < 0.05f)
              {
                if (Vector3.Magnitude(Input.mousePosition - m_DragPosStart) > 2.5f)
                {
                  m_bDragPageOn = true;
                  m_bDragThumbOn = false;
                }
              }
              else
              {
                if (m_bDragMouseDown && Vector3.Magnitude(Input.mousePosition - m_DragPosStart) > 2.5f)
                {
                  m_bDragPageOn = false;
                  m_bDragThumbOn = true;
                  // The flag hides the item from the grid; OnPostRender draws it under the cursor
                  // instead.
                  m_CurItemList.GetItem(m_DragSelectedItem).selected_item = true;
                }
              }
            }
          }
        }
      }
    }
    else
    {
      UpdateTouch_PageMovementAndSelection();
    }

    m_ThumbDownloadCircleOffset -= Time.deltaTime * 7.0f;

  }

  /// <summary>
  /// Turns horizontal drag distance into a target page, rounds it on release, treats short moves as
  /// clicks, eases the shown position toward the target and queues downloads when the rounded page
  /// changes.
  /// </summary>
  void UpdateTouch_PageMovementAndSelection()
  {
    // Integer division: 13 items give 2, so the scroll is clamped to pages 0 to 2; 12 items also
    // give 2.
    int NumPages = m_CurItemList.GetNumItems() / m_GalleryImagesPerPage;
    if (NumPages < 0)
      NumPages = 0;

    if (m_bThumbCircleMouseDown)
    {
      // Dragging 600 pixels left moves the target one page forward and dragging right moves it
      // back; the offset is capped at 4 pages from where the drag began.
      float fMag = m_ThumbCircleMouseStartX - Input.mousePosition.x;
      fMag /= 600.0f;

      if (fMag > 4.0f)
        fMag = 4.0f;
      if (fMag < -4.0f)
        fMag = -4.0f;

      m_DestThumbCirclePos = m_ThumbCircleMouseStartPos + fMag;

      if (m_DestThumbCirclePos < 0.0f)
        m_DestThumbCirclePos = 0.0f;
      if (m_DestThumbCirclePos > NumPages)
        m_DestThumbCirclePos = NumPages;

      if (Input.GetMouseButtonUp(0))
      {
        m_bThumbCircleMouseDown = false;

        //Round to nearest page
        m_DestThumbCirclePos = Mathf.Floor(m_DestThumbCirclePos + 0.5f);

        Vector2 MoveVector = new Vector2(Input.mousePosition.x - m_ThumbCircleMouseStartX, Input.mousePosition.y - m_ThumbCircleMouseStartY);
        float fMoveMag = MoveVector.magnitude;

        // A release nearer than m_DragTolerance to the press counts as a click rather than a
        // scroll.
        if (fMoveMag < m_DragTolerance)
        {
          //It's a click

          float fClickDistance = m_DestThumbCirclePos - m_ThumbCirclePos;
          if (fClickDistance < 0.0f)
            fClickDistance = -fClickDistance;
          if (fClickDistance < 0.05f)
          {
            //Only click if we are already past the scroll
            m_LastSelectedItem = m_SelectedItem;
            int NextSelectedItem = GetMouseSelectedItem(Input.mousePosition.x, Screen.height - Input.mousePosition.y, ref m_DragMouseOffset);
            if (NextSelectedItem != -1)
            {
              m_SelectedItem = NextSelectedItem;

              //IF we are not dragging, TAP will just happen
              if ((m_bAllowDragging == false) && (ThumbnailDoubleTapped != null))
              {
                // Fires only when the click lands on the item that was already selected.
                if (m_LastSelectedItem == m_SelectedItem)
                  ThumbnailDoubleTapped();
              }

              m_TimeSinceLastSelection = 0.0f;
            }
          }
        }
      }
    }

    // The eased position is then rounded to pick the page, so 1.49 shows page 1 and 1.5 shows page
    // 2.
    DeltaTend(ref m_ThumbCirclePos, m_DestThumbCirclePos, 5.0f, Time.deltaTime);
    int PrevPage = m_SelectedPage;
    m_SelectedPage = (int)(m_ThumbCirclePos + 0.5f);

    // Clears the gesture flags once the button is up and the shown position is within 0.005 of its
    // target.
    if ((m_bThumbCircleMouseDown == false) && (m_bDragPageOn == true) && (Mathf.Abs(m_DestThumbCirclePos - m_ThumbCirclePos) < 0.005f))
    {
      m_bDragMouseDown = false;
      m_bThumbCircleMouseDown = false;
      m_bDragThumbOn = false;
      m_bDragPageOn = false;
    }

    if (PrevPage != m_SelectedPage)
    {
      //force reload
      int iStartPage = 0;
      int iEndPage = 0;

      // Forward queues the new page and 8 items past it; back queues the page before the new one
      // plus 8 items into the new page. Page 2 to 1 queues items 0 to 13; page 1 to 2 with 20
      // items queues 12 to 19.
      if (m_SelectedPage > PrevPage)
      {
        iStartPage = m_SelectedPage * m_GalleryImagesPerPage;
        iEndPage = (m_SelectedPage + 1) * m_GalleryImagesPerPage;
        iEndPage += 8; //8 image preloading
      }
      else
      {
        iStartPage = (m_SelectedPage - 1) * m_GalleryImagesPerPage;
        iEndPage = m_SelectedPage * m_GalleryImagesPerPage;
        iEndPage += 8; //8 image preloading
      }

      if (iStartPage < 0)
              iStartPage = 0;
      if (iEndPage > m_CurItemList.GetNumItems())
              iEndPage = m_CurItemList.GetNumItems();

      for (int i = iStartPage; i < iEndPage; i++)
        ThumbnailManager.GetInstance().AddToNetThumbQueue(m_CurItemList.GetItem(i).guid, m_CurItemList.GetItem(i).is_local, m_CurItemList.GetItem(i).is_app_resource);

    }
  }

  /// <summary>
  /// Maps a top-origin mouse point to an absolute item index, or -1 outside the page or past the
  /// list end; SelectedOffset gets the point's position inside its cell. The scaling must match
  /// OnPostRender's so hits land on drawn thumbnails.
  /// </summary>
  int GetMouseSelectedItem(float MouseX, float MouseY, ref Vector2 SelectedOffset)
  {
    int SelectedItem = -1;
    float StartX = (float)(m_ThumbCentreX - (m_PageWidth / 2));
    float StartY = (float)(m_ThumbCentreY - (m_PageHeight / 2));

    MouseX = MouseX - StartX;
    MouseY = MouseY - StartY;

    if ((MouseX > 0.0f) && (MouseX < m_PageWidth) && (MouseY > 0.0f) && (MouseY < m_PageHeight))
    {
      //What's the grid coords

      int GridPixelY = (m_GalleryHeight * m_BlockIdealHeight) + ((m_GalleryHeight - 1) * m_GalleryGridSpacing);
      int GridPixelX = (m_GalleryWidth * m_BlockIdealWidth) + ((m_GalleryWidth - 1) * m_GalleryGridSpacing);

      // At 1024 by 768 the ideal grid is 868 by 434, giving 135 by 110 thumbnails with 26 and 28
      // pixel gaps, so a cell steps 161 across and 138 down.
      float Convert2RealWorldWidth = (float)m_PageWidth / (float)GridPixelX;
      float Convert2RealWorldHeight = (float)m_PageHeight / (float)GridPixelY;

      int NewThumbRenderWidth = (int)((float)m_BlockIdealWidth * Convert2RealWorldWidth);
      int NewThumbRenderHeight = (int)((float)m_BlockIdealHeight * Convert2RealWorldHeight);

      int NewGridWidth = (int)((float)m_GalleryGridSpacing * Convert2RealWorldWidth);
      int NewGridHeight = (int)((float)m_GalleryGridSpacing * Convert2RealWorldHeight);

      float XAddWidth = (float)NewThumbRenderWidth + (float)NewGridWidth;
      float YAddHeight = (float)NewThumbRenderHeight + (float)NewGridHeight;

      // A point in a gap counts for the cell before it. From the page corner, 170, 150 gives cell
      // 1, 1 (slot 4) with offset 9, 12; on page 1 that is item 10.
      MouseX = MouseX / XAddWidth;
      MouseY = MouseY / YAddHeight;

      SelectedOffset.x = ((MouseX - Mathf.FloorToInt(MouseX)) * XAddWidth);
      SelectedOffset.y = ((MouseY - Mathf.FloorToInt(MouseY)) * YAddHeight);

      int GridX = (int)MouseX;
      int GridY = (int)MouseY;

      SelectedItem = GridX + (GridY * m_GalleryWidth);

      // Slots are clamped to the page's 0 to 5 range before the page offset is added.
      if (SelectedItem < 0)
        SelectedItem = 0;
      if (SelectedItem >= m_GalleryImagesPerPage)
        SelectedItem = m_GalleryImagesPerPage - 1;

      SelectedItem += m_SelectedPage * m_GalleryImagesPerPage;

      if (SelectedItem < 0)
        SelectedItem = -1;
      if (SelectedItem >= m_CurItemList.GetNumItems())
        SelectedItem = -1;
    }

    return SelectedItem;
  }

  /// <summary>
  /// Places up to five neighbouring pages around the scroll position and draws each page's grid of
  /// framed thumbnails or placeholders in pixel space. Then it draws the dragged thumbnail on top
  /// and frees cache slots unused this frame.
  /// </summary>
  void OnPostRender()
  {
    if (m_CurItemList == null)
      return;

    if (m_CurItemList.GetNumItems() == 0)
      return;

    if (!m_bVisible)
      return;

    // One placeholder frame in texture space: 100/256 wide and a third high.
    float fThumbTexCoordMaxX = 100.0f / 256.0f;
    float fThumbTexCoordMaxY = 0.333333f;

    // GetThumbScreenshot marks the slots this frame draws, and FreeUnusedThumbCaches releases the
    // rest at the end.
    ClearThumbCacheCount();

    // The loop below runs five times, so at most five entries are filled.
    sThumbCircle[] Circles = new sThumbCircle[10];

    // Pages sit one screen width apart, shifted by the fractional scroll: page i+1 is placed (i+1
    // - m_ThumbCirclePos) widths from the centre, so at 2.25 page 3 sits 0.75 widths to the right.
    int ScrollCurIndex = (int)m_ThumbCirclePos;
    float ScrollCurPos = m_ThumbCirclePos - Mathf.Floor(m_ThumbCirclePos);
    ScrollCurPos = -ScrollCurPos;

    ScrollCurPos -= 1;

    float fHalfHorzAngle = 0.7853982f;
    float fFullHorzAngle = fHalfHorzAngle * 2.0f;

    float fCircleIterPos = ScrollCurPos;

    int NumCircles = 0;

    for (int i = ScrollCurIndex - 2; i < ScrollCurIndex + 3; i++, fCircleIterPos += 1)
    {
      if (i + 1 < 0)
              continue;
      if (i + 1 >= m_CurItemList.GetNumItems())
        continue;

      // Pages more than about 1.57 screen widths from the current position are skipped, as are
      // pages wholly off screen below.
      if (fCircleIterPos <= -fFullHorzAngle)
        continue;
      if (fCircleIterPos >= fFullHorzAngle)
        continue;

      FSItem CurItem = m_CurItemList.GetItem(i + 1);

      float pX = fCircleIterPos * Screen.width;
      pX += m_ThumbCentreX;
      float pY = m_ThumbCentreY;
      float CurRenderWidth = m_PageWidth;
      float CurRenderHeight = m_PageHeight;

      //Center Right
      pX -= CurRenderWidth / 2.0f;
      pY -= CurRenderHeight / 2.0f;

      if (pX >= Screen.width)
        continue;
      if ((pX + CurRenderWidth) <= 0.0f)
        continue;

      Circles[NumCircles].X = (int)pX;
      Circles[NumCircles].Y = (int)pY;
      Circles[NumCircles].Width = (int)CurRenderWidth;
      Circles[NumCircles].Height = (int)CurRenderHeight;
      Circles[NumCircles].Colour = 0xFFFFFFFF;
      Circles[NumCircles].ThumbIndex = (uint)(i + 1);
      Circles[NumCircles].Alpha = 1.0f;
      Circles[NumCircles].Scale = 1.0f;
      Circles[NumCircles].TexIndex = -1;
      NumCircles++;
    }

    // Same scaling as GetMouseSelectedItem; if the two differ, clicks select the wrong thumbnails.
    int GridY = (m_GalleryHeight * m_BlockIdealHeight) + ((m_GalleryHeight - 1) * m_GalleryGridSpacing);
    int GridX = (m_GalleryWidth * m_BlockIdealWidth) + ((m_GalleryWidth - 1) * m_GalleryGridSpacing);

    float Convert2RealWorldWidth = (float)m_PageWidth / (float)GridX;
    float Convert2RealWorldHeight = (float)m_PageHeight / (float)GridY;

    int GridThumbRenderWidth = (int)((float)m_BlockIdealWidth * Convert2RealWorldWidth);
    int GridThumbRenderHeight = (int)((float)m_BlockIdealHeight * Convert2RealWorldHeight);

    int GridWidth = (int)((float)m_GalleryGridSpacing * Convert2RealWorldWidth);
    int GridHeight = (int)((float)m_GalleryGridSpacing * Convert2RealWorldHeight);

    GL.PushMatrix();
    // Pixel coordinates with a bottom-left origin, which is why top-origin grid Y values are
    // flipped against Screen.height when drawn.
    GL.LoadPixelMatrix();

    for (int i = 0; i < NumCircles; i++)
    {
      sThumbCircle cCircle = Circles[i];

      // HorzIndex alternates 0 and 1, and VertIndex advances every two steps through 3 rows. As
      // the offset counts down and C# % keeps the sign, VertIndex falls in -2 to 0 once AnimOffset
      // is negative: for -3 it is -2, with HorzIndex 0.
      int AnimOffset = (int)m_ThumbDownloadCircleOffset;
      AnimOffset += i;
      int HorzIndex = (AnimOffset + 1) & 1;
      int VertIndex = (AnimOffset >> 1) % 3;

      float fUOffset = (float)HorzIndex * fThumbTexCoordMaxX;
      float fVOffset = (float)VertIndex * fThumbTexCoordMaxY;

      Color White = new Color(1.0f, 1.0f, 1.0f, 1.0f);

      for (int y = 0; y < m_GalleryHeight; y++)
      {
        {
          for (int x = 0; x < m_GalleryWidth; x++)
          {
            int CurGridPosX = x * (GridThumbRenderWidth + GridWidth);
            int CurGridPosY = y * (GridThumbRenderHeight + GridHeight);

            CurGridPosX += cCircle.X;
            CurGridPosY += cCircle.Y;

            int CurTexIndex = -1;
            // Page 2, column 1, row 1 gives 2*6 + 1 + 3 = 16.
            int ImageID = (int)cCircle.ThumbIndex * m_GalleryImagesPerPage;
            ImageID += x;
            ImageID += y * m_GalleryWidth;

            bool bHighlighted = false;
            bool bRender = true;
            if (ImageID < m_CurItemList.GetNumItems())
            {
              FSItem CurItem = m_CurItemList.GetItem(ImageID);

              // -1 means no cached texture, so the placeholder animation is drawn.
              CurTexIndex = GetThumbScreenshot(CurItem.guid);

              if (ImageID == m_SelectedItem)
                bHighlighted = true;

              // The thumbnail being dragged is left out here and drawn at the cursor below.
              if (CurItem.selected_item)
                bRender = false;
            }
            else
              continue;

            if (bRender == false)
              continue;

            RenderGridThumb(bHighlighted, CurTexIndex, fUOffset, fVOffset, CurGridPosX, CurGridPosY, GridThumbRenderWidth, GridThumbRenderHeight, White);
          }
        }
      }
    }

    // Drawn last, so the dragged thumbnail lies over the grid; subtracting the grab offset keeps
    // it where the cursor first took hold of it.
    if (m_bAllowDragging)
    {
      if (m_bDragMouseDown)
      {
        int CurTexIndex = -1;
        if (m_CurItemList.IsItemIndexValid(m_DragSelectedItem))
        {
          if (m_CurItemList.GetItem(m_DragSelectedItem).selected_item)
          {
            Color White = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            int CurGridPosX = (int)Input.mousePosition.x;
            int CurGridPosY = (int)(Screen.height - Input.mousePosition.y);

            CurGridPosX -= (int)m_DragMouseOffset.x;
            CurGridPosY -= (int)m_DragMouseOffset.y;

            FSItem CurItem = m_CurItemList.GetItem(m_DragSelectedItem);

            CurTexIndex = GetThumbScreenshot(CurItem.guid);

            RenderGridThumb(true, CurTexIndex, 0.0f, 0.0f, CurGridPosX, CurGridPosY, GridThumbRenderWidth, GridThumbRenderHeight, White);
          }
        }
      }
    }

    GL.PopMatrix();

    FreeUnusedThumbCaches();
  }

  /// <summary>
  /// Draws a frame quad 6 pixels larger than the thumbnail on each side, then the thumbnail or the
  /// placeholder over it. Grid Y is top-origin and is flipped for the pixel matrix; highlighted
  /// frames use their own material and a red vertex colour.
  /// </summary>
  void RenderGridThumb(bool bHighlighted, int CurTexIndex, float fUOffset, float fVOffset, int CurGridX, int CurGridY, int GridThumbRenderWidth, int GridThumbRenderHeight, Color RColour)
  {
    if (bHighlighted)
    {
      m_ThumbHighlightedFrameMat.SetPass(0);
      GL.Color(new Color(1.0f, 0.0f, 0.0f, 1.0f));
    }
    else
    {
      m_ThumbFrameMat.SetPass(0);
      GL.Color(RColour);
    }

    float fOutlineOffset = 6.0f;

    GL.Begin(GL.QUADS);
    GL.TexCoord2(0.0f, 1.0f / 4.0f);
    GL.Vertex3(CurGridX - fOutlineOffset, Screen.height - (CurGridY + fOutlineOffset + GridThumbRenderHeight), -1.0f);

    GL.TexCoord2(0.0f, 1.0f);
    GL.Vertex3(CurGridX - fOutlineOffset, Screen.height - (CurGridY - fOutlineOffset), -1.0f);

    GL.TexCoord2(1.0f, 1.0f);
    GL.Vertex3(CurGridX + fOutlineOffset + GridThumbRenderWidth, Screen.height - (CurGridY - fOutlineOffset), -1.0f);

    GL.TexCoord2(1.0f, 1.0f / 4.0f);
    GL.Vertex3(CurGridX + fOutlineOffset + GridThumbRenderWidth, Screen.height - (CurGridY + fOutlineOffset + GridThumbRenderHeight), -1.0f);
    GL.End();

    // The placeholder samples a 100/256 by 0.3333 window of the downloading texture, shifted by
    // the frame offsets.
    if (CurTexIndex == -1)
    {
      m_ThumbDownloadingMat.SetPass(0);
      GL.Begin(GL.QUADS);
      GL.Color(RColour);

      GL.TexCoord2(0.0f + fUOffset, 0.3333f + fVOffset);
      GL.Vertex3(CurGridX, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f);

      GL.TexCoord2(0.0f + fUOffset, 0.0f + fVOffset);
      GL.Vertex3(CurGridX, Screen.height - CurGridY, -1.0f);

      GL.TexCoord2((1.0f / 256.0f) * 100 + fUOffset, 0.0f + fVOffset);
      GL.Vertex3(CurGridX + GridThumbRenderWidth, Screen.height - CurGridY, -1.0f);

      GL.TexCoord2((1.0f / 256.0f) * 100 + fUOffset, 0.3333f + fVOffset);
      GL.Vertex3(CurGridX + GridThumbRenderWidth, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f);

      GL.End();
    }
    else
    {
      // The shared material is given the cached texture before SetPass, so each draw shows its own
      // thumbnail; V runs from 0.25 to 1, leaving out the texture's bottom quarter.
      m_ThumbMat0.mainTexture = ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(CurTexIndex);

      m_ThumbMat0.SetPass(0);
      GL.Begin(GL.QUADS);
      GL.Color(RColour);

      GL.TexCoord2(0.0f, 1.0f / 4.0f);
      GL.Vertex3(CurGridX, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f);

      GL.TexCoord2(0.0f, 1.0f);
      GL.Vertex3(CurGridX, Screen.height - CurGridY, -1.0f);

      GL.TexCoord2(1.0f, 1.0f);
      GL.Vertex3(CurGridX + GridThumbRenderWidth, Screen.height - CurGridY, -1.0f);

      GL.TexCoord2(1.0f, 1.0f / 4.0f);
      GL.Vertex3(CurGridX + GridThumbRenderWidth, Screen.height - (CurGridY + GridThumbRenderHeight), -1.0f);
      GL.End();
    }
  }

  /////////////////////////// Thumbnail Management

  void DestroyThumbCache()
  {
    // Marks all twelve slots free by writing the sentinel string, without touching the textures.
    for (int i = 0; i < m_GalleryImagesPerPage * 2; i++)
    {
      m_ThumbGuids[i].Guid = "FFFFFFFFFFFFFFFF";
      m_ThumbGuids[i].Count = 0;
    }
  }

  void ClearThumbCacheCount()
  {
    // Each slot keeps its guid, so a thumbnail still on screen is found again without reloading.
    for (int i = 0; i < m_GalleryImagesPerPage * 2; i++)
    {
      m_ThumbGuids[i].Count = 0;
    }
  }

  void FreeUnusedThumbCaches()
  {
    // Slots not marked during this frame's draw become free and may be overwritten by the next new
    // thumbnail.
    for (int i = 0; i < m_GalleryImagesPerPage * 2; i++)
    {
      if (m_ThumbGuids[i].Count == 0)
        m_ThumbGuids[i].Guid = "FFFFFFFFFFFFFFFF";
    }
  }

  /// <summary>
  /// Returns the slot holding this guid's texture, or -1 when ThumbnailManager has no thumbnail yet
  /// or all twelve slots are taken. A hit marks the slot used; a miss decodes the bytes into the
  /// first free slot's texture.
  /// </summary>
  int GetThumbScreenshot(string guid)
  {
    if(!ThumbnailManager.GetInstance().DoesThumbExist(guid))
    {
      return -1;
    }

    int FreeCache = -1;
    for (int i = 0; i < m_GalleryImagesPerPage * 2; i++)
    {
      if (guid == m_ThumbGuids[i].Guid)
      {
        m_ThumbGuids[i].Count = 1;
        return i;
      }
      // Remembers the first free slot but keeps scanning, since a later slot may already hold this
      // guid.
      if (m_ThumbGuids[i].Guid == "FFFFFFFFFFFFFFFF")
        if (FreeCache == -1)
          FreeCache = i;
    }
    if (FreeCache != -1)
    {
      byte [] ThumbData = ThumbnailManager.GetInstance().GetThumb(guid);

      if (ThumbData != null)
      {
        ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(FreeCache).LoadImage(ThumbData);
      }

      // With null data nothing is decoded, yet Apply still runs and the slot is still claimed for
      // this guid.
      ThumbnailTextureList.GetInstance().GetThumbnailTexture2D(FreeCache).Apply();
      m_ThumbGuids[FreeCache].Guid = guid;
      m_ThumbGuids[FreeCache].Count = 1;
      return FreeCache;
    }
    else
      return -1;
  }

  /// <summary>
  /// Each step moves Current 20% of the remaining distance, and a call makes
  /// fDeltaTime*DeltaMult/0.2 steps with the fractional step scaled down. At rate 5, a 1/60 s frame
  /// makes 0.42 steps, moving about 8.3%, while a 0.1 s frame makes two full steps, then 10% of
  /// what remains.
  /// </summary>
  void DeltaTend(ref float Current, float Target, float DeltaMult, float fDeltaTime)
  {
    float TendRatio = 0.2f;

    float Steps = fDeltaTime * DeltaMult / TendRatio;
    int StepIntegral = (int)Steps;
    Steps -= (float)StepIntegral;
    Steps *= TendRatio;

    for (int i = 0; i < StepIntegral; i++)
    {
      float Dist = Target - Current;
      Current += Dist * TendRatio;
    }

    float Dist2 = Target - Current;
    Current += Dist2 * Steps;
  }

  /// <summary>
  /// Unity mouse coordinates with a bottom-left origin; points on the edges count as inside.
  /// </summary>
  bool IsMouseWithin(int X, int Y, int Width, int Height)
  {
    if (Input.mousePosition.x < X)
      return false;
    if (Input.mousePosition.y < Y)
      return false;

    if (Input.mousePosition.x > X + Width)
      return false;
    if (Input.mousePosition.y > Y + Height)
      return false;

    return true;
  }

  public delegate void ThumbnailRendererEventHandler();

  /// <summary>
  /// Static events, so handlers receive them from every instance of this renderer, and no sender is
  /// passed.
  /// </summary>
  public static event ThumbnailRendererEventHandler ThumbnailsChangedOrder;
  public static event ThumbnailRendererEventHandler ThumbnailDoubleTapped;

  /// <summary>
  /// Guid holds the guid loaded into the matching texture or the free sentinel; Count is 1 when
  /// used in the current frame, otherwise 0.
  /// </summary>
  private class ThumbGuid
  {
    public string Guid;
    public int Count;
  }
  private enum eBrowserMode
  {
    IDLE = 0,
    BROWSING
  }
  //Item Page sThumbCircle
  private struct sThumbCircle
  {
    /// <summary>
    /// X and Y are a page's top-left corner in top-origin pixels, and ThumbIndex is its page
    /// number.
    /// </summary>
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
}
