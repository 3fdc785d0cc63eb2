/*
 * Keeps a 1024×1024 paint surface in a RenderTexture and records every edit as a PaintAction:
 * brush settings, stroke segments, stamps, flood fills, screen erases, and finger down and up
 * markers. Because of that log, the picture can be rebuilt at any time by clearing the surface and
 * replaying the list through RedrawPicture. Update drives a three-state machine: Idle waits for a
 * press, TrackingFinger draws into the surface each frame until release, and Redrawing replays the
 * log a little more each frame. Undo and redo move whole strokes between two lists and then
 * replay, while SavePicture and LoadPicture turn the list into a compact binary file and back.
 * Flood fills copy the surface into a shared CPU texture, fill it there, and draw it back, and
 * OnPostRender shows the top 1024×768 band of the surface on a world-space quad.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;



public partial class PaintBrushSurface : MonoBehaviour
{
	/// <summary>
	/// Converts the mouse position from screen to world coordinates before it is mapped onto the
	/// surface's pixel grid.
	/// </summary>
	public Camera m_PaintBrushCamera;
	
	/// <summary>
	/// SetupBrush reads each brush source texture with GetPixels over 128×128 pixels, so each must
	/// be CPU-readable and at least that large.
	/// </summary>
	public Texture2D m_BrushTex_Pen;
	public Texture2D m_BrushTex_Pencil;
	public Texture2D m_BrushTex_Crayon;
	public Texture2D m_BrushTex_FeltTip;
	public Texture2D m_BrushTex_PaintBrush;
	/// <summary>
	/// SetupBrush overwrites this with whatever pattern texture it is given, so the Pattern brush
	/// always draws the most recently passed pattern.
	/// </summary>
	public Texture2D m_BrushTex_Pattern;
	
	/// <summary>
	/// Its main texture is replaced in Start by the generated 128×128 m_BrushTex, which every
	/// SetupBrush call rewrites.
	/// </summary>
	public Material m_BrushMat;
	/// <summary>
	/// Drawn as the bottom layer when a redraw starts from index 0; the eraser and
	/// RenderEraseScreen also draw with it to re-expose the background.
	/// </summary>
	public Material m_PaintBackgroundMat;
	public Material m_PaintForegroundMat;
	public Material m_PaintSurfaceMat;
	public Material m_StampMat;
	/// <summary>
	/// Bound to m_FillScreenshotTex after a fill so the filled copy can be drawn back over the
	/// whole surface.
	/// </summary>
	public Material m_FillMat;		//Need this for RT support of ReadPixels
	
	/// <summary>
	/// Only suppresses the on-screen quads in OnPostRender; painting into the surface texture
	/// carries on.
	/// </summary>
	public bool m_bDisableRender = false;
	
	//Fill fields
	public int m_FillTolerance = 30;
	
	private Color m_PaintBackgroundColour;
	private Color m_PaintForegroundColour;
	
	/// <summary>
	/// CPU-side 1024×1024 copy of the surface, created on first use and shared by the flood fill
	/// code and the thumbnail writer.
	/// </summary>
	private Texture2D m_FillScreenshotTex;
	
	public bool m_bUseAlphaBrushes = true;
	public float m_RenderZValue = -100.0f;	//-1.0f for decal shader, -100.0f for default shader
		
	/// <summary>
	/// Set whenever the surface changes; RenderFloodFillMain re-reads the surface only while this
	/// is true and clears it after reading.
	/// </summary>
	private bool m_bGrabFillScreenshot = true;
	
	// State
	private enum SCState
	{
		Idle,
		TrackingFinger,
		Redrawing,
	}
	private SCState m_CurState;
	/// <summary>
	/// Action index from which the next incremental redraw continues; it holds RedrawPicture's
	/// return value from the previous frame.
	/// </summary>
	private int m_LastRedrawIndex;
	/// <summary>
	/// Fraction of the action list replayed so far, from 0 to 1; UpdateState_Redrawing clamps it at
	/// 1.
	/// </summary>
	private float m_RedrawPercentage;
	
	//Texture management
	private Texture2D m_BrushTex;
	
	//Brush state
	public enum BrushType
	{
		Pen,
		Pencil,
		FeltTip,
		Brush,
		Crayon,
		Pattern,
    Eraser,
    Invalid
	};
	private BrushType m_CurBrushType;
	private Texture2D m_CurBrushPattern;
	private Color m_CurBrushColour;
	private float m_CurBrushRadius;
	private float m_CurBrushHardness;

	/// <summary>
	/// Rotation bounds are in radians and scatter is in pixels at a radius of 64; both are taken
	/// from the pattern texture's name in SetupBrush.
	/// </summary>
	private float m_CurBrushPatternRotationMin;
	private float m_CurBrushPatternRotationMax;
	private float m_CurBrushPatternScatterSize;
	
	/// <summary>
	/// Set to the fill colour of the flood fill most recently undone or redone.
	/// </summary>
	private Color m_CurFloodFillColour;

	//Brush management
	private BrushType m_LastBrushType;
	private int m_LastBrushIndex;
	
	//Render management
	private RenderTexture m_OldRenderTex;
	/// <summary>
	/// The single 1024×1024 ARGB32 target for all painting, created in Start and destroyed in
	/// OnDestroy.
	/// </summary>
	private RenderTexture m_PaintSurfaceTex;
	private float m_PaintSurfaceWidth;
	private float m_PaintSurfaceHeight;
	/// <summary>
	/// Both display sizes equal the surface size after Start, so the background quad in
	/// RedrawPicture spans the whole texture.
	/// </summary>
	private float m_PaintSurfaceDisplayWidth;
	private float m_PaintSurfaceDisplayHeight;
	
	//Input
	private Vector2 m_LastFingerPos;
	/// <summary>
	/// Cleared when a stroke ends, so another stroke needs EnableInput(true) first.
	/// </summary>
	private bool m_bInputEnabled = false;
	
	//Undo/Redo redraw delay
	private bool isFloodFillUndoOn;
	private bool isFloodFillRedoOn;
	
	//Ratios
	// 1.333 = iPad 4:3
	// 1.500 = iPad 3:2
	private float m_WidthRatio = 1.3333f;
	
	
	//Undo/Redo state
	public enum PaintActionType
	{
		BrushChange,
		BrushPaint,
		FingerDown,
		FingerUp,
		StampRender,
		EraseScreen,
		StampRenderV2,
    FloodFill,
	};
	
	/// <summary>
	/// One recorded edit; only the fields belonging to its Type carry meaning, and SavePicture
	/// writes only those fields.
	/// </summary>
	public class PaintAction
	{
		public PaintActionType Type;

		//Used only for PaintActionType.BrushChange:
		public BrushType BrushType;
		public string BrushPattern;
		public Color BrushColour;
		public float BrushRadius;
		public float BrushHardness;
		
		//Only used for PaintActionType.StampRender:
		public float StampPosX;
		public float StampPosY;
		public float StampScale;
		public float StampRotation;
		public bool StampXFlip;
		public bool StampYFlip;
		public string StampPrefab;
		public Color StampColour;
		
		//Only used for PaintActionType.BrushPaint:
		public Vector2 PaintLastPos;
		public Vector2 PaintCurPos;
		
		//Only used for PaintActionType.FloodFill:
		public Color FillColour;
		/// <summary>
		/// FloodFill actions store their seed pixel in PaintLastPos rather than in a field of their
		/// own.
		/// </summary>
		public int FillTolerance;
	};

	/// <summary>
	/// SetupBrush sets this to 6, or to 2 for the Pattern brush.
	/// </summary>
	private float m_CurMovementTriggerDivider = 6.0f;

	/// <summary>
	/// "__Internal" binds to native functions linked into the player; the int argument they receive
	/// is the native id of the fill texture.
	/// </summary>
	[DllImport ("__Internal")]
  	private static extern void _CPPFloodFill(int data, int x, int y, uint FillColour);
	[DllImport ("__Internal")]
	private static extern void _CPPFloodFill_Stage1(int data);
	[DllImport ("__Internal")]
	private static extern void _CPPFloodFill_Stage2(int data, int x, int y, uint FillColour);
	[DllImport ("__Internal")]
	private static extern void _CPPFloodFill_Stage3(int data);
  	[DllImport ("__Internal")]
  	private static extern void _CPPReadPixels(int textureID);
				
	/// <summary>
	/// Ordered log of everything drawn: RedrawPicture replays it from the start, and SavePicture
	/// writes it out.
	/// </summary>
	private List<PaintAction> m_PaintActions;
	/// <summary>
	/// Used as a stack: the last element is the next thing to redo, so entries for a stroke sit
	/// here in reverse order.
	/// </summary>
	private List<PaintAction> m_RedoPaintActions;

	public BrushType BrushTypeCurrent
	{
		get { return m_CurBrushType; }
	}

	/// <summary>
	/// Setting the radius only stores it; the brush texture and the action log stay unchanged until
	/// the next SetupBrush call.
	/// </summary>
	public float BrushRadius
	{
		get { return m_CurBrushRadius; }
		set { m_CurBrushRadius = value; }
	}

	public float BrushHardness
	{
		get { return m_CurBrushHardness; }
	}

	public Color BrushColour
	{
		get { return m_CurBrushColour; }
	}

	public Color FloodFillColour
	{
		get { return m_CurFloodFillColour; }
	}

	/// <summary>
	/// Builds the surface and brush textures, picks the width ratio, applies the default brush and
	/// records it as the first action, then clears the surface through a full redraw.
	/// </summary>
	void Start()
	{
		m_CurState = SCState.Idle;
		
		// Create render texture
		m_PaintSurfaceTex = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);
		// OnPostRender draws the surface through this material.
		m_PaintSurfaceMat.mainTexture = m_PaintSurfaceTex;
		m_PaintSurfaceMat.color = Color.white;
		
		//Setup our variables.
		m_PaintBackgroundColour = Color.white;
		m_PaintForegroundColour = Color.white;
		m_bInputEnabled = false;
		m_bGrabFillScreenshot = true;
		
		// A screen width of 480 or 960 gives a 1.5 ratio and any other width gives 4/3; the ratio
		// sets the world half-width of the surface to 10×ratio.
		switch (Screen.width)
		{
			case 480:
			case 960:
				m_WidthRatio = 1.5f;
				break;
			default:
				m_WidthRatio = (4.0f/3.0f);
				break;
		}
		
		m_PaintSurfaceWidth = 512;
		m_PaintSurfaceHeight = 512;
		m_PaintSurfaceDisplayWidth = 480;
		m_PaintSurfaceDisplayHeight = 320;
		
		// These assignments replace the four above, so the surface and its displayed area are both
		// 1024×1024.
		m_PaintSurfaceWidth = 1024;
		m_PaintSurfaceHeight = 1024;
		m_PaintSurfaceDisplayWidth = 1024;
		m_PaintSurfaceDisplayHeight = 1024;
		
		//Create brush texture
		m_BrushTex = new Texture2D(128, 128, TextureFormat.ARGB32, false);
		// m_BrushTex is the texture every brush stamp samples, and SetupBrush regenerates it.
		m_BrushMat.mainTexture = m_BrushTex;
		m_BrushMat.color = Color.white;
		
		//Setup brush setup
		m_PaintActions = new List<PaintAction>();
		m_RedoPaintActions = new List<PaintAction>();
		
		m_LastBrushType = BrushType.Invalid;
		m_LastBrushIndex = -1;
		
		//Alter variables below to adjust defaults
		m_CurBrushType = BrushType.Pattern;
		m_CurBrushPattern = null;
		m_CurBrushRadius = 24;
		m_CurBrushHardness = 1.0f;
		m_CurBrushColour = Color.red;
		m_CurBrushPatternRotationMin = 0.0f;
		m_CurBrushPatternRotationMax = 6.283f;
		m_CurBrushPatternScatterSize = 28.0f;

		// Passing true makes a BrushChange holding these defaults the first entry in the log, so a
		// replay starts from known brush settings.
		SetupBrush(m_CurBrushType, m_CurBrushPattern, m_CurBrushColour, m_CurBrushRadius, m_CurBrushHardness, true);

		//Clear render texture
		RedrawPicture(1.0f, 0);
		// The full redraw has consumed the whole log, so a later incremental redraw starts again
		// from 0.
		m_LastRedrawIndex = 0;
	}

	/// <summary>
	/// Releases the three textures this component creates itself; the textures assigned in the
	/// Inspector are left alone.
	/// </summary>
	void OnDestroy()
	{

		Debug.Log("Destroy paint surface textures");

		if ( m_PaintSurfaceTex != null )
		{
			UnityEngine.Object.Destroy( m_PaintSurfaceTex );
			m_PaintSurfaceTex = null;
		}
		
		if ( m_BrushTex != null )
		{
			UnityEngine.Object.Destroy( m_BrushTex );
			m_BrushTex = null;
		}
		
		if ( m_FillScreenshotTex != null )
		{
			UnityEngine.Object.Destroy( m_FillScreenshotTex );
			m_FillScreenshotTex = null;
		}
	}
	
	
	/// <summary>
	/// Clears both the action log and the redo stack; nothing is redrawn, so the surface keeps its
	/// pixels until the next RedrawPicture.
	/// </summary>
	public void ClearUndoRedoLists()
	{
		if ( m_PaintActions != null && m_PaintActions.Count > 0 )
			m_PaintActions.Clear();

		if ( m_RedoPaintActions != null && m_RedoPaintActions.Count > 0 )
			m_RedoPaintActions.Clear();
	}
	
	
	public void EnableInput(bool bEnable)
	{
		m_bInputEnabled = bEnable;
	}
	
	/// <summary>
	/// A new background changes what a redraw produces, so the cached fill snapshot is marked
	/// stale.
	/// </summary>
	public void SetBackground(Texture2D bgTexture)
	{
		m_PaintBackgroundMat.mainTexture = bgTexture;
		m_bGrabFillScreenshot = true;
	}

	public void SetBackgroundColour(Color BackColour)
	{
		m_PaintBackgroundColour = BackColour;
		m_bGrabFillScreenshot = true;
	}

	/// <summary>
	/// No stale flag is needed because the foreground is drawn only on screen in OnPostRender and
	/// never into the surface.
	/// </summary>
	public void SetForeground(Texture2D fgTexture)
	{
		m_PaintForegroundMat.mainTexture = fgTexture;
	}	
	
	public void SetForegroundColour(Color ForeColour)
	{
		m_PaintForegroundColour = ForeColour;
	}
	
	
	/// <summary>
	/// Removes every FloodFill from both lists. After each RemoveAt the index steps back, because
	/// the next entry has shifted into the slot just checked: removing entry 2 of [A, F, F, B]
	/// moves the second F to index 1, and it is then re-examined.
	/// </summary>
	public void ClearFillActions()
	{
		//Trash all actions related to FloodFill
		for ( int i=0; i<m_PaintActions.Count; ++i )
		{
			if ( m_PaintActions[i].Type == PaintActionType.FloodFill )
			{
				m_PaintActions.RemoveAt(i);
				--i;
			}
		}
		
		for ( int i=0; i<m_RedoPaintActions.Count; ++i )
		{
			if ( m_RedoPaintActions[i].Type == PaintActionType.FloodFill )
			{
				m_RedoPaintActions.RemoveAt(i);
				--i;
			}
		}
	}
	
	
	/// <summary>
	/// The editor, Windows, Android and macOS builds use persistentDataPath. Any other platform
	/// uses the user's personal folder and appends "Documents" when that folder does not already
	/// end with it.
	/// </summary>
	public string GetDocPath()
	{
		string DocPath = String.Empty;
		
		if ( Application.isEditor ||
		     Application.platform == RuntimePlatform.WindowsPlayer ||
		     Application.platform == RuntimePlatform.Android ||
		     Application.platform == RuntimePlatform.OSXPlayer ||
		     Application.platform == RuntimePlatform.OSXEditor )
		{
			DocPath = Application.persistentDataPath;
		}
		else
		{
			string MyDocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			if( !MyDocumentsPath.EndsWith("Documents") )
			{
				MyDocumentsPath = System.IO.Path.Combine( MyDocumentsPath, "Documents" );
			}
			
			DocPath = MyDocumentsPath;
		}
		
		return DocPath;
	}
	
	/// <summary>
	/// A coroutine that captures the screen into the shared texture and writes the encoded JPEG to
	/// FullPath; the file write happens at the end of the frame, not when the coroutine is started.
	/// </summary>
	private IEnumerator SaveThumbnailInternal(string FullPath, int DestWidth, int DestHeight, int TexPageSize, float fQuality, int WriteWidth, int WriteHeight)
	{
		int SourceWidth = Screen.width;
		int SourceHeight = Screen.height;
		
		if ( m_FillScreenshotTex == null )
		{
			m_FillScreenshotTex = new Texture2D(1024,1024,TextureFormat.ARGB32,false);
		}
		
		// Waits until the frame has finished rendering, so ReadPixels captures the completed
		// image.
		yield return new WaitForEndOfFrame();
		
		// ReadPixels copies from the currently active render target, starting at the bottom-left,
		// into the 1024×1024 shared texture.
		m_FillScreenshotTex.ReadPixels(new Rect(0,0,SourceWidth,SourceHeight), 0, 0);
		m_FillScreenshotTex.Apply();
		
		JPGEncoder NewEncoder = new JPGEncoder(m_FillScreenshotTex,1024,SourceWidth,SourceHeight,DestWidth,DestHeight,fQuality,WriteWidth,WriteHeight);
		NewEncoder.doEncoding();
		
		byte[] TexData = NewEncoder.GetBytes();

		// The shared texture now holds a screenshot instead of the surface, so the next flood fill
		// must read the surface again.
		m_bGrabFillScreenshot = true;
		
		System.IO.File.WriteAllBytes(FullPath, TexData);
		
	}
	
	/// <summary>
	/// Writes two JPEGs into the document folder: "&lt;guid&gt;.jpg" at 256×192 and quality 90, and
	/// "&lt;guid&gt;_XL.jpg" at 1024×768 and quality 88.
	/// </summary>
	public void SaveThumbnail(string guid)
	{
		string DocPath = GetDocPath();
		string DocPathTumb = DocPath + "/" + guid + ".jpg";

		//Also save an XL thumb for the library
		string DocPathTumbLarge = DocPath + "/" + guid + "_XL.jpg";

		StartCoroutine(SaveThumbnailInternal(DocPathTumb, 256, 192, 256, 90.0f, 256,256));
		StartCoroutine(SaveThumbnailInternal(DocPathTumbLarge, 1024, 768, 1024, 88.0f, 1024,1024));
	}
	
	/// <summary>
	/// Makes sure a folder under My Pictures exists, then starts a coroutine that writes a 1024×768
	/// JPEG there. The folder path is returned at once, before the file exists.
	/// </summary>
	public string SavePictureToHardDrive()
	{
		System.DateTime RightNow = System.DateTime.Now;
		
		string FilePath = System.Environment.GetFolderPath( System.Environment.SpecialFolder.MyPictures ) + "\\Tom Gates";
		string ReturnFilePath = FilePath;
		
		if ( !System.IO.Directory.Exists(FilePath) )
		{
			System.IO.Directory.CreateDirectory(FilePath);
		}
		
		FilePath += "\\";
		// The name has minute resolution, and File.WriteAllBytes replaces existing files, so two
		// saves within the same minute leave only the later image.
		FilePath += RightNow.ToString("dd_MM_yy___H_mm");
		FilePath += ".jpg";
		
		StartCoroutine(SaveThumbnailInternal(FilePath, 1024, 768, 1024, 95.0f, 1024, 768));
		
		return ReturnFilePath;
	}
	
	/// <summary>
	/// Binary layout: an Int32 action count, then for each action an Int16 type followed by that
	/// type's payload. Runs of BrushPaint are packed together, and EraseScreen, FingerDown and
	/// FingerUp have no payload.
	/// </summary>
	public void SavePicture(string guid)
	{
		string DocPath = GetDocPath();
		string DocPathBin = DocPath + "/" + guid + ".bin";

		System.IO.FileStream file = new System.IO.FileStream(DocPathBin, System.IO.FileMode.Create);
		System.IO.BinaryWriter bw = new System.IO.BinaryWriter(file);
		
		int NumPaintActions = m_PaintActions.Count;
		bw.Write(NumPaintActions);
		
		
		for ( int i=0; i<m_PaintActions.Count; ++i )
		{
			if ( m_PaintActions[i].Type == PaintActionType.StampRender )
			{
				// Changes the in-memory entry to StampRenderV2 before writing, so the list is
				// altered as a side effect of saving.
				m_PaintActions[i].Type = PaintActionType.StampRenderV2;
			}
			
			// The enum value is stored as a number, so reordering PaintActionType would change the
			// meaning of existing files.
			bw.Write((Int16)m_PaintActions[i].Type);

			switch ( m_PaintActions[i].Type )
			{
				case PaintActionType.BrushChange:
				{
					bw.Write((int)m_PaintActions[i].BrushType);
					// BinaryWriter prefixes the string with its length; SetupBrush stores
					// string.Empty rather than null when there is no pattern.
					bw.Write(m_PaintActions[i].BrushPattern);
					// Colour channels are truncated to bytes: 0.5 × 255 = 127.5 becomes 127, so a
					// save-and-load round trip can lower a channel by up to 1/255.
					bw.Write((byte)((m_PaintActions[i].BrushColour.r * 255.0f)));
					bw.Write((byte)((m_PaintActions[i].BrushColour.g * 255.0f)));
					bw.Write((byte)((m_PaintActions[i].BrushColour.b * 255.0f)));
					bw.Write((byte)((m_PaintActions[i].BrushColour.a * 255.0f)));
					bw.Write(m_PaintActions[i].BrushRadius);
					bw.Write(m_PaintActions[i].BrushHardness);
				}
				break;
				
				case PaintActionType.StampRenderV2:
				{
					bw.Write(m_PaintActions[i].StampPosX);
					bw.Write(m_PaintActions[i].StampPosY);
					bw.Write(m_PaintActions[i].StampScale);
					bw.Write(m_PaintActions[i].StampRotation);
					bw.Write(m_PaintActions[i].StampPrefab);
					bw.Write(m_PaintActions[i].StampXFlip);
					bw.Write(m_PaintActions[i].StampYFlip);
					bw.Write((byte)((m_PaintActions[i].StampColour.r*255.0f)));
					bw.Write((byte)((m_PaintActions[i].StampColour.g*255.0f)));
					bw.Write((byte)((m_PaintActions[i].StampColour.b*255.0f)));
					bw.Write((byte)((m_PaintActions[i].StampColour.a*255.0f)));
				}
				break;
				
				case PaintActionType.FloodFill:
				{
					//Position is a float but we don't need such high accuracy as long as we keep it in the normal 1024x1024 coords section
					Int16 PosX = (Int16)(m_PaintActions[i].PaintLastPos.x);
					Int16 PosY = (Int16)(m_PaintActions[i].PaintLastPos.y);
					
					bw.Write(PosX);
					bw.Write(PosY);
					
					bw.Write((byte)((m_PaintActions[i].FillColour.r * 255.0f)));
					bw.Write((byte)((m_PaintActions[i].FillColour.g * 255.0f)));
					bw.Write((byte)((m_PaintActions[i].FillColour.b * 255.0f)));
					bw.Write((byte)((m_PaintActions[i].FillColour.a * 255.0f)));
					
					bw.Write((Int16)m_PaintActions[i].FillTolerance);
				}
				break;
				
				// A run of consecutive BrushPaint actions is written as the first start point, the
				// delta of each action's end point from the previous one, and then 9999. For
				// example, three segments ending at (103,205), (110,205) and (110,210) from
				// (100,200) are written as 100,200, 3,5, 7,0, 0,10, 9999.
				case PaintActionType.BrushPaint:
				{
					//Write last pos
					Int16 LastX = (Int16)(m_PaintActions[i].PaintLastPos.x);
					Int16 LastY = (Int16)(m_PaintActions[i].PaintLastPos.y);
					
					bw.Write(LastX);
					bw.Write(LastY);
					
					//Write points, use diff.
					for ( ; i<m_PaintActions.Count; ++i )
					{
						if ( m_PaintActions[i].Type != PaintActionType.BrushPaint )
							break;
						
						Int16 CurX = (Int16)(m_PaintActions[i].PaintCurPos.x);
						Int16 CurY = (Int16)(m_PaintActions[i].PaintCurPos.y);
						
						// Positions are cut to Int16 before the difference is taken, so the
						// fractional part of every point is lost from the file.
						Int16 DiffX = CurX;
						DiffX -= LastX;
						
						Int16 DiffY = CurY;
						DiffY -= LastY;
						
						bw.Write(DiffX);
						bw.Write(DiffY);
						
						LastX = CurX;
						LastY = CurY;
					}
					
					// The inner loop stops on the first non-BrushPaint entry, and the outer ++i
					// would skip it, so the index steps back one.
					i--;
					
					//Terminate!
					bw.Write((Int16)9999);
				}
				break;

				case PaintActionType.EraseScreen:
				{
				}
				break;
				
				case PaintActionType.FingerDown:
				{
				}
				break;
				
				case PaintActionType.FingerUp:
				{
				}
				break;
			}
		}
		
		bw.Close();
		file.Close();
    }

	/// <summary>
	/// Besides appending, notifies PaintAppManager's undo stack with this surface as the origin; in
	/// this class only FingerUp is recorded this way.
	/// </summary>
	private void AddPaintAction(PaintAction item)
	{
		m_PaintActions.Add(item);
		
		//Save
		PaintAppManager.instance.SaveToUndoStack(eUndoRedoOrigin.PAINTSURFACE);
	}

	/// <summary>
	/// Replaces both lists with the actions read from "&lt;guid&gt;.bin". Nothing is drawn here, so
	/// the surface changes only on the next RedrawPicture.
	/// </summary>
	public void LoadPicture(string guid)
	{
		string DocPath = GetDocPath();
		string DocPathBin = DocPath + "/" + guid + ".bin";

		m_PaintActions.Clear();
		m_RedoPaintActions.Clear();
		
		System.IO.FileStream file = new System.IO.FileStream(DocPathBin, System.IO.FileMode.Open);
		System.IO.BinaryReader br = new System.IO.BinaryReader(file);

		// A zero-length file leaves both lists empty and returns without reading.
		if(file.Length == 0)
		{
			Debug.Log("LoadPicture failed because file was 0 bytes - guid " + guid);

			br.Close();
			file.Close();
			return;
		}
		
		// The stored count includes every packed BrushPaint, so the BrushPaint branch raises i
		// once for each extra segment it decodes.
		int NumPaintActions = br.ReadInt32();

		System.Int16 paintActionType = 0;
		for ( int i=0; i<NumPaintActions; ++i )
		{
			paintActionType = br.ReadInt16();

			switch ( (PaintActionType)paintActionType )
			{
				case PaintActionType.BrushChange:
				{
					PaintAction action = new PaintAction();
					action.Type = PaintActionType.BrushChange;
					
					action.BrushType = (BrushType)br.ReadInt32();
					action.BrushPattern = br.ReadString();
					action.BrushColour.r = br.ReadByte() / 255.0f;
					action.BrushColour.g = br.ReadByte() / 255.0f;
					action.BrushColour.b = br.ReadByte() / 255.0f;
					action.BrushColour.a = br.ReadByte() / 255.0f;
					action.BrushRadius = br.ReadSingle();
					action.BrushHardness = br.ReadSingle();
					
					m_PaintActions.Add(action);
				}
				break;
				
				// Older stamp records carry no flip flags, so both flips are set to false.
				case PaintActionType.StampRender:
				{
					PaintAction action = new PaintAction();
					action.Type = PaintActionType.StampRenderV2;
					action.StampPosX = br.ReadSingle();
					action.StampPosY = br.ReadSingle();
					action.StampScale = br.ReadSingle();
					action.StampRotation = br.ReadSingle();
					action.StampPrefab = br.ReadString();
					action.StampXFlip = false;
					action.StampYFlip = false;
					action.StampColour.r = br.ReadByte() / 255.0f;
					action.StampColour.g = br.ReadByte() / 255.0f;
					action.StampColour.b = br.ReadByte() / 255.0f;
					action.StampColour.a = br.ReadByte() / 255.0f;
					
					m_PaintActions.Add(action);
				}
				break;
				
				case PaintActionType.StampRenderV2:
				{
					PaintAction action = new PaintAction();
					action.Type = PaintActionType.StampRender;
					action.StampPosX = br.ReadSingle();
					action.StampPosY = br.ReadSingle();
					action.StampScale = br.ReadSingle();
					action.StampRotation = br.ReadSingle();
					action.StampPrefab = br.ReadString();
					action.StampXFlip = br.ReadBoolean();
					action.StampYFlip = br.ReadBoolean();
					action.StampColour.r = br.ReadByte() / 255.0f;
					action.StampColour.g = br.ReadByte() / 255.0f;
					action.StampColour.b = br.ReadByte() / 255.0f;
					action.StampColour.a = br.ReadByte() / 255.0f;
					
					m_PaintActions.Add(action);
				}
				break;
				
				case PaintActionType.FloodFill:
				{
					// Fill positions come back as whole pixel coordinates on the surface.
					Int16 PosX = br.ReadInt16();
					Int16 PosY = br.ReadInt16();
					
					PaintAction action = new PaintAction();
					action.Type = PaintActionType.FloodFill;
					action.PaintLastPos = new Vector2(PosX,PosY);
					
					action.FillColour.r = br.ReadByte() / 255.0f;
					action.FillColour.g = br.ReadByte() / 255.0f;
					action.FillColour.b = br.ReadByte() / 255.0f;
					action.FillColour.a = br.ReadByte() / 255.0f;
					
					action.FillTolerance = br.ReadInt16();

					m_PaintActions.Add(action);
				}
				break;
				
				// Undoes the packing done by SavePicture: each delta yields one action from the
				// running point to the point plus the delta, until 9999 is read where the next
				// delta x would be.
				case PaintActionType.BrushPaint:
				{
					//Read last pos
					Int16 LastX = br.ReadInt16();
					Int16 LastY = br.ReadInt16();
					
					Int16 DiffX = br.ReadInt16();
					Int16 DiffY = br.ReadInt16();
					
					bool bDone = false;
					while ( !bDone )
					{
						PaintAction action = new PaintAction();
						action.Type = PaintActionType.BrushPaint;
						action.PaintLastPos = new Vector2(LastX, LastY);
						action.PaintCurPos = new Vector2(LastX + DiffX, LastY + DiffY);
						m_PaintActions.Add(action);
						
						LastX += DiffX;
						LastY += DiffY;
						
						DiffX = br.ReadInt16();
						// When the terminator appears no delta y follows it, so the reader stops
						// after the single Int16.
						if ( DiffX == 9999 )
						{
							bDone = true;
						}
						else
						{
							DiffY = br.ReadInt16();
							// Each additional decoded segment counts as one of NumPaintActions.
							++i;
						}
					}
				}
				break;
				
				case PaintActionType.FingerDown:
				{
					PaintAction action = new PaintAction();
					action.Type = PaintActionType.FingerDown;
					
					m_PaintActions.Add(action);
				}
				break;
				
				case PaintActionType.FingerUp:
				{
					PaintAction action = new PaintAction();
					action.Type = PaintActionType.FingerUp;
					
					m_PaintActions.Add(action);
				}
				break;
				case PaintActionType.EraseScreen:
				{
					PaintAction action = new PaintAction();
					action.Type = PaintActionType.EraseScreen;
					
					m_PaintActions.Add(action);
				}
				break;
			}
		}
		
		br.Close();
		file.Close();
	}
	
	
	/// <summary>
	/// Replays m_PaintActions from StartIndex up to a fraction of the list into the surface and
	/// returns the index reached. Only a start of 0 clears the surface, so callers continue a
	/// partial redraw by passing the previous return value.
	/// </summary>
	public int RedrawPicture(float Percentage, int StartIndex)
	{
		//Force the screenshot to be regrabbed for fill
		m_bGrabFillScreenshot = true;

		//Start rendering to our render texture
		RenderToRTStart();
		
		//Wipe the background first!
		if ( StartIndex == 0 )
		{
			// Clears to opaque black and then covers the area with the tinted background quad.
			GL.Clear(false /* use depth buffer */,
					 true /* clear colour */,
			         new Color(0,0,0,1));
			
			m_PaintBackgroundMat.color = m_PaintBackgroundColour;
			m_PaintBackgroundMat.SetPass(0);
			
			// Pixel matrix: one unit equals one surface pixel, with the origin at the bottom-left.
			GL.LoadPixelMatrix(0, m_PaintSurfaceWidth, 0, m_PaintSurfaceHeight);
			
			GL.Begin(GL.QUADS);
			GL.Color(m_PaintBackgroundColour);
			
			//Bottom left
			GL.TexCoord2(0,1);
			// Texture V is flipped here (y 0 samples V 1), matching RenderEraserQuad, so erasing
			// re-exposes the same background pixels.
			GL.Vertex3(0,0,-100);
			
			//Top left
			GL.TexCoord2(0,1.0f-(m_PaintSurfaceDisplayHeight/m_PaintSurfaceHeight));
			GL.Vertex3(0,m_PaintSurfaceDisplayHeight,-100);
			
			//Top right
			GL.TexCoord2((m_PaintSurfaceDisplayWidth/m_PaintSurfaceWidth),1.0f-(m_PaintSurfaceDisplayHeight/m_PaintSurfaceHeight));
			GL.Vertex3(m_PaintSurfaceDisplayWidth,m_PaintSurfaceDisplayHeight,-100);
			
			//Bottom right
			GL.TexCoord2((m_PaintSurfaceDisplayWidth/m_PaintSurfaceWidth),1);
			GL.Vertex3(m_PaintSurfaceDisplayWidth,0,-100);
			
			GL.End();
		}
		
		//Calculate our last idx
		int LastActionIdx = m_PaintActions.Count;
		// With 200 actions and Percentage 0.25 the replay stops before index 50; at 1.0 every
		// action is drawn.
		LastActionIdx = (int)(LastActionIdx * Percentage);
		if ( LastActionIdx >= m_PaintActions.Count )
			LastActionIdx = (m_PaintActions.Count);
		
		//Draw!
		bool bFirstPaintAction = true;
		// The brush texture is rebuilt only when type, pattern, colour, radius or hardness differ
		// from the previous BrushChange in this replay. The first one always rebuilds.
		BrushType LastBrushType = BrushType.Pencil;
		Texture2D LastBrushPatTex = null;
		Color LastBrushColour = Color.white;
		float LastBrushRadius = 0.0f;
		float LastBrushHardness = 0.0f;
		for ( int i=StartIndex; i<LastActionIdx; ++i )
		{
			switch ( m_PaintActions[i].Type )
			{
				case PaintActionType.BrushChange:
				{
					m_CurBrushType = m_PaintActions[i].BrushType;
					// The recorded pattern is looked up by name, so a renamed pattern resource
					// resolves differently on replay.
					m_CurBrushPattern = ResourcesPaintApp.instance.GetTexture(m_PaintActions[i].BrushPattern);
					m_CurBrushColour = m_PaintActions[i].BrushColour;
					m_CurBrushRadius = m_PaintActions[i].BrushRadius;
					m_CurBrushHardness = m_PaintActions[i].BrushHardness;
					
					//Only generate a new one if our type, pattern, colour, radius or hardness has changed
					//Else it's wasteful
					bool bRefresh = false;
					if ( bFirstPaintAction )
					{
						bRefresh = true;
					}
					else
					{
						if ( m_CurBrushType != LastBrushType )
						{
							bRefresh = true;
						}
						else if ( m_CurBrushPattern != LastBrushPatTex )
						{
							bRefresh = true;
						}
						else if ( m_CurBrushColour != LastBrushColour )
						{
							bRefresh = true;
						}
						else if ( m_CurBrushRadius != LastBrushRadius || m_CurBrushHardness != LastBrushHardness )
						{
							bRefresh = true;
						}
					}
					
					LastBrushType = m_CurBrushType;
					LastBrushPatTex = m_CurBrushPattern;
					LastBrushColour = m_CurBrushColour; 
					LastBrushRadius = m_CurBrushRadius;
					LastBrushHardness = m_CurBrushHardness;
					bFirstPaintAction = false;
					
					if ( bRefresh )
					{
						// false keeps the replay from adding BrushChange entries to the log it is
						// reading.
						SetupBrush(m_CurBrushType, m_CurBrushPattern, m_CurBrushColour, m_CurBrushRadius, m_CurBrushHardness, false);
					}
				}
				break;
				
				case PaintActionType.StampRender:
        case PaintActionType.StampRenderV2:
				{
					// Replay calls RenderStampMain directly, not AddStamp, because the stored
					// rotation already includes the flip adjustment AddStamp applied.
					RenderStampMain(	m_PaintActions[i].StampPosX, m_PaintActions[i].StampPosY,
										m_PaintActions[i].StampScale, m_PaintActions[i].StampRotation, 
										m_PaintActions[i].StampPrefab, m_PaintActions[i].StampColour,
                                        m_PaintActions[i].StampXFlip, m_PaintActions[i].StampYFlip, false);
					m_bGrabFillScreenshot = true;
				}
				break;
				
				case PaintActionType.FloodFill:	
				{
					int NumFloodFills = 0;
					
					// Counts how many FloodFill entries follow in a row so one snapshot serves all
					// of them. For [Paint, Fill, Fill, Fill, Paint] at i = 1 the count is 3, i
					// becomes 3, and the loop resumes at the final Paint.
					for ( int k=i; k<LastActionIdx; ++k )
					{
						if ( m_PaintActions[k].Type == PaintActionType.FloodFill )
						{
							NumFloodFills++;
						}
						else
						{
							break;
						}
					}
					
					//Old method
					if ( NumFloodFills == 1 )
					{
						RenderFloodFillMain(m_PaintActions[i].PaintLastPos.x,m_PaintActions[i].PaintLastPos.y,
											m_PaintActions[i].FillColour,m_PaintActions[i].FillTolerance,
						                    false);
					}
					else
					{
						//New multi fill method
						RenderFloodFillMultiMain(i,NumFloodFills);
					}
					
					i += (NumFloodFills-1);
				}
				break;
				
				case PaintActionType.EraseScreen:
				{
					RenderEraseScreen(false);
					m_bGrabFillScreenshot = true;
				}
				break;
				
				case PaintActionType.BrushPaint:
				{
					// Passes the action index i, in the same argument position where live drawing
					// in UpdateState_TrackingFinger passes m_PaintActions.Count.
					RenderBrush(ref m_PaintActions[i].PaintLastPos,
					            m_PaintActions[i].PaintCurPos,false,false,i);
					m_bGrabFillScreenshot = true;
				}
				break;
			}
		}
		
		//Finish rendering to RT
		RenderToRTEnd();
		
		// UpdateState_Redrawing uses this value as the next StartIndex.
		return LastActionIdx;
	}

	/// <summary>
	/// Compares red, green and blue within m_FillTolerance/256 per channel and ignores alpha. With
	/// a tolerance of 30 the window is about ±0.117, so a target red of 0.5 matches source reds
	/// from about 0.383 to 0.617.
	/// </summary>
	public bool DoColoursMatch(Color Src, Color Dst)
	{
		float Diff = ((float)(m_FillTolerance) / 256.0f);
		
		if ( Src.r < (Dst.r - Diff) || Src.r > (Dst.r + Diff) )
			return false;
		
		if ( Src.g < (Dst.g - Diff) || Src.g > (Dst.g + Diff) )
			return false;
		
		if ( Src.b < (Dst.b - Diff) || Src.b > (Dst.b + Diff) )
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Grows outward from StartX along row StartY while pixels match TargetColour and paints that
	/// span with FillColour. MinX comes back inclusive and MaxX exclusive.
	/// </summary>
	public void GetExtents(Color32[] PixelBuffer,int StartX,int StartY,ref int MinX,ref int MaxX,Color TargetColour,Color FillColour)
	{
		MinX = StartX;
		MaxX = StartX;
		
		// The buffer is treated as 1024 pixels wide; row y starts at y × 1024.
		int StartPixIdx = (StartY * 1024);
		
		//Search min X
		while ( MinX >= 0 )
		{
			Color Col = PixelBuffer[MinX + StartPixIdx];
			
			if ( DoColoursMatch(Col,TargetColour) )
			{
				MinX--;
			}
			else
			{
				break;
			}
			
		}
		
		// The left scan stops one pixel past the last match (possibly at -1), so one step back
		// gives the first matching pixel.
		MinX++;		//Step back in
		
		//Search max X
		while ( MaxX <= 1023 )
		{
			Color Col = PixelBuffer[MaxX + StartPixIdx];
			
			if ( DoColoursMatch(Col,TargetColour) )
			{
				MaxX++;
			}
			else
			{
				break;
			}
		}
		
		if ( MaxX > 1024 )
			MaxX = 1024;
		
		//Fill in our segment
		for ( int i=MinX; i<MaxX; ++i )
		{
			// Filled pixels are written at once so later scans see them as no longer matching the
			// target, which keeps spans from being found twice.
			PixelBuffer[i+StartPixIdx] = FillColour;
		}
		
	}

	/// <summary>
	/// One horizontal span found by FloodFill, using the same inclusive MinX and exclusive MaxX as
	/// GetExtents. The flags say whether the neighbouring rows still need scanning.
	/// </summary>
	public class FloodFillSegment
	{
		public int MinX;
		public int MaxX;
		public int Y;
		public bool bCheckAbove;
		public bool bCheckBelow;
	}
	
	/// <summary>
	/// Scan-line flood fill over the 1024-wide buffer: fills the seed span, then checks the rows
	/// above and below every span found. Each matching run there becomes a new span appended to
	/// SegList.
	/// </summary>
	public void FloodFill(Color32[] PixelBuffer,int StartX,int StartY,Color TargetColour,Color FillColour)
	{
		//Calculate the X +/- using the scanline algo.
		int FirstX = 0;
		int LastX = 0;
		GetExtents(PixelBuffer,StartX,StartY,ref FirstX,ref LastX, TargetColour, FillColour);
		
		//Now we have a segment, we need to scan up & down and find them.
		List<FloodFillSegment> SegList = new List<FloodFillSegment>();
		
		FloodFillSegment NewSeg = new FloodFillSegment();
		NewSeg.MinX = FirstX;
		NewSeg.MaxX = LastX;				//Start and end works with <
		NewSeg.Y = StartY;
		NewSeg.bCheckAbove = true;
		NewSeg.bCheckBelow = true;
		
		SegList.Add(NewSeg);
		
		// SegList works as a queue that grows while it is walked, so the loop ends once every
		// queued span has been checked.
		for ( int i=0; i<SegList.Count; ++i )
		{
			// Processing stops after about ten thousand spans, which can leave a very fragmented
			// region only partly filled.
			if ( i > 10000 )
			{
				Debug.Log("Flood fill overflowed!");
				break;
			}

			//Take seg
			FloodFillSegment Seg = SegList[i];
			
			// Row 0 has nothing above it.
			if ( Seg.Y > 0 && Seg.bCheckAbove )
			{
				int YPix = (Seg.Y - 1) * (1024);
				
				for ( int j=Seg.MinX; j<Seg.MaxX; ++j )
				{
					Color Col = PixelBuffer[j+YPix];

					//Check if match
					int NewMin = 0;
					int NewMax = 0;
					
					if ( DoColoursMatch(Col,TargetColour) )
					{
						GetExtents(PixelBuffer,j,Seg.Y-1, ref NewMin, ref NewMax, TargetColour, FillColour);
						
						FloodFillSegment NewSegment = new FloodFillSegment();
						NewSegment.MinX = NewMin;
						NewSegment.MaxX = NewMax;
						NewSegment.Y = Seg.Y-1;
						NewSegment.bCheckAbove = true;
						NewSegment.bCheckBelow = true;
						
						// A span above that lies inside its parent's span has only the
						// already-filled parent row below it, so that direction is skipped.
						if ( NewMin >= Seg.MinX && NewMax <= Seg.MaxX )
						{
							NewSegment.bCheckBelow = false;
						}
						
						SegList.Add(NewSegment);

						// Resumes the row scan past the span just filled, since its pixels no
						// longer match the target.
						j = NewMax+2;
					}
					
				}
			}
			
			// The downward check stays within rows 0 to 767, the 768-row band that the input
			// mapping produces and OnPostRender shows.
			if ( Seg.Y < 767 && Seg.bCheckBelow )
			{
				int YPix = (Seg.Y + 1) * (1024);
				
				for ( int j=Seg.MinX; j<Seg.MaxX; ++j )
				{
					Color Col = PixelBuffer[j+YPix];
					
					//Check if match
					int NewMin = 0;
					int NewMax = 0;
					
					if ( DoColoursMatch(Col,TargetColour) )
					{
						GetExtents(PixelBuffer, j, Seg.Y + 1, ref NewMin, ref NewMax, TargetColour, FillColour);
						
						FloodFillSegment NewSegment = new FloodFillSegment();
						NewSegment.MinX = NewMin;
						NewSegment.MaxX = NewMax;
						NewSegment.Y = Seg.Y+1;
						NewSegment.bCheckAbove = true;
						NewSegment.bCheckBelow = true;
						
						if ( NewMin >= Seg.MinX && NewMax <= Seg.MaxX )
						{
							NewSegment.bCheckAbove = false;
						}
						
						SegList.Add(NewSegment);

						j = NewMax+2;
					}
					
				}
				
			}
		}
	}
	
	/// <summary>
	/// Maps a world point onto the surface the same way pen input is mapped, clamps it into
	/// 0..1023, then fills and records it. With a 4/3 ratio, world (0,0) becomes pixel (512,384).
	/// </summary>
	public void AddFloodFill(float X, float Y, Color FillColour, int Tolerance)
	{
		RenderToRTStart();
		
		//Convert into surface coordinates
		Vector3 vCamPos = new Vector3(X, Y, 0.0f);
		
		vCamPos.x += 10.0f * m_WidthRatio;
		vCamPos.y *= -1;
		vCamPos.y += 10.0f;
		
		vCamPos.x *= 51.2f / m_WidthRatio;
		vCamPos.y *= 38.4f;
		
		int FillX = (int)vCamPos.x;
		int FillY = (int)vCamPos.y;
		
		if ( FillX < 0 )
			FillX = 0;
		
		if ( FillY < 0 )
			FillY = 0;
		
		if ( FillX > 1023 )
			FillX = 1023;
		
		if ( FillY > 1023 )
			FillY = 1023;
		
		RenderFloodFillMain(FillX,FillY,FillColour,Tolerance,true);
		RenderToRTEnd();
	}

	/// <summary>
	/// Applies NumberOfFills consecutive logged fills starting at ActionIdx with one surface read
	/// and one write-back, instead of one read and write per fill.
	/// </summary>
	private void RenderFloodFillMultiMain(int ActionIdx, int NumberOfFills)
	{
		GL.PushMatrix();
		GL.LoadPixelMatrix(0,m_PaintSurfaceWidth, 0,m_PaintSurfaceHeight);
		
		int BufferWidth = 1024;
		int BufferHeight = 1024;
		
		if ( m_FillScreenshotTex == null )
		{
			m_FillScreenshotTex = new Texture2D(BufferWidth,BufferHeight,TextureFormat.ARGB32,false);
		}

		// Always re-reads the surface, since replayed actions before this batch may have changed
		// it.
		m_FillScreenshotTex.ReadPixels(new Rect(0,0,BufferWidth,BufferHeight), 0, 0, false);
		m_bGrabFillScreenshot = false;
		
		Color32[] PixelBuffer = null;
		
		// The editor, Windows, Android and macOS builds fill a managed Color32 array; other
		// platforms hand the texture to native code, which is called in order: stage 1 once, stage
		// 2 for each fill, stage 3 once.
		if ( Application.isEditor ||
		     Application.platform == RuntimePlatform.WindowsPlayer ||
		     Application.platform == RuntimePlatform.Android ||
		     Application.platform == RuntimePlatform.OSXPlayer ||
		     Application.platform == RuntimePlatform.OSXEditor )
		{
			PixelBuffer = m_FillScreenshotTex.GetPixels32(0);
		}
		else
		{
			_CPPFloodFill_Stage1( m_FillScreenshotTex.GetNativeTextureID() );
		}
		
		for ( int i=0; i<NumberOfFills; ++i )
		{
			// Logged fill positions are already in surface pixels, so no mapping is applied.
			float X = m_PaintActions[i+ActionIdx].PaintLastPos.x;
			float Y = m_PaintActions[i+ActionIdx].PaintLastPos.y;
			Color FillColour = m_PaintActions[i+ActionIdx].FillColour;
			
			int FloodFillX = (int)X;
			int FloodFillY = (int)Y;
			
			// On the CPU path this reads the buffer being filled, where earlier fills in the batch
			// already are (they reach the texture only at SetPixels32).
			Color SourceColour = (null != PixelBuffer) ? (Color)PixelBuffer[FloodFillY * BufferWidth + FloodFillX] : m_FillScreenshotTex.GetPixel(FloodFillX,FloodFillY);
			
			//There seems to be some inconsistency as to which order they appear, but this does seem to work with <= Tolerance..
			Color EdgeColour;
			
			EdgeColour = new Color();
			// The edge colour moves each channel by half its range, wrapping past 1: a red of 0.8
			// becomes 1.3 and then 0.3. Alpha stays at the default 0.
			EdgeColour.r = FillColour.r + 0.5f;
			EdgeColour.g = FillColour.g + 0.5f;
			EdgeColour.b = FillColour.b + 0.5f;
			
			if ( EdgeColour.r > 1.0f )
				EdgeColour.r -= 1.0f;

			if ( EdgeColour.g > 1.0f )
				EdgeColour.g -= 1.0f;
			
			if ( EdgeColour.b > 1.0f )
				EdgeColour.b -= 1.0f;
			
			// Converting to Color32 gives 0–255 channels; alpha is forced opaque for the native
			// call.
			Color32 DstC32 = FillColour;
			
			DstC32.a = 255;

			// Packs the colour as A, B, G, R from the high byte down: opaque red (255,0,0,255)
			// becomes 0xFF0000FF.
			int RGBAColA = (DstC32.a << 24) | (DstC32.b << 16) | (DstC32.g << 8) | DstC32.r;
			
			if ( Application.isEditor ||
			     Application.platform == RuntimePlatform.WindowsPlayer ||
			     Application.platform == RuntimePlatform.Android ||
			     Application.platform == RuntimePlatform.OSXPlayer ||
			     Application.platform == RuntimePlatform.OSXEditor )
			{
				// When the seed already matches the fill colour, filled pixels would still match
				// the target, so the span scan could not tell filled from unfilled. The region is
				// first filled with the edge colour, which is 0.5 away per channel and so outside
				// any tolerance under 128, and then that colour is replaced.
				if ( DoColoursMatch(SourceColour,FillColour) == true )
				{
					FloodFill (PixelBuffer,FloodFillX,FloodFillY,SourceColour,EdgeColour);
					SourceColour = EdgeColour;
				}
				
				FloodFill (PixelBuffer,FloodFillX,FloodFillY,SourceColour,FillColour);
			}
			else
			{
				_CPPFloodFill_Stage2( m_FillScreenshotTex.GetNativeTextureID(), FloodFillX, FloodFillY, (uint)RGBAColA );
			}
		}
		
		if ( Application.isEditor ||
		     Application.platform == RuntimePlatform.WindowsPlayer ||
		     Application.platform == RuntimePlatform.Android ||
		     Application.platform == RuntimePlatform.OSXPlayer ||
		     Application.platform == RuntimePlatform.OSXEditor )
		{
			// The filled array has to reach the texture before the texture is drawn back onto the
			// surface.
			m_FillScreenshotTex.SetPixels32(PixelBuffer,0);
			m_FillScreenshotTex.Apply(); 
		}
		else
		{
			_CPPFloodFill_Stage3( m_FillScreenshotTex.GetNativeTextureID() );
		}
		
		
		//Now write the answer back to the render texture.
		m_FillMat.mainTexture = m_FillScreenshotTex;
		m_FillMat.SetPass(0);
		
		// The quad covers the whole 1024×1024 surface in pixel coordinates, so every snapshot
		// pixel lands where it was read.
		GL.Begin(GL.QUADS);
		GL.Color(m_PaintBackgroundColour);
		
		//Bottom left
		GL.TexCoord2(0,0);
		GL.Vertex3(0,0,0);
		
		//Top left
		GL.TexCoord2(0,1);
		GL.Vertex3(0,1024,0);
		
		//Top right
		GL.TexCoord2(1,1);
		GL.Vertex3(1024,1024,0);
		
		//Bottom right
		GL.TexCoord2(1,0);
		GL.Vertex3(1024,0,0);
		
		GL.End();
		
		
		GL.PopMatrix();
	}
	
	/// <summary>
	/// Fills one seed point using the cached snapshot, re-reading the surface only when it is
	/// marked stale. When bSaveToUndo is true, the fill is also logged with its surface
	/// coordinates.
	/// </summary>
	private void RenderFloodFillMain(float X, float Y, Color FillColour, int Tolerance, bool bSaveToUndo)
	{
		if ( bSaveToUndo )
		{
			//Undo variables
			PaintAction action = new PaintAction();
			action.Type = PaintActionType.FloodFill;
			action.PaintLastPos.x = X;
			action.PaintLastPos.y = Y;
			action.FillColour = FillColour;
			action.FillTolerance = Tolerance;
			
			// Appended directly, so PaintAppManager's undo stack is not notified for fills.
			m_PaintActions.Add(action);
		}
		
		GL.PushMatrix();
		GL.LoadPixelMatrix(0,m_PaintSurfaceWidth, 0,m_PaintSurfaceHeight);
		
		int BufferWidth = 1024;
		int BufferHeight = 1024;

		if ( m_FillScreenshotTex == null )
		{
			m_FillScreenshotTex = new Texture2D(BufferWidth,BufferHeight,TextureFormat.ARGB32,false);
		}

		// Back-to-back fills with no painting in between reuse the snapshot, which already holds
		// the earlier fill's result.
		if ( m_bGrabFillScreenshot )
		{
			m_FillScreenshotTex.ReadPixels(new Rect(0,0,BufferWidth,BufferHeight), 0, 0, false);
			m_bGrabFillScreenshot = false;
		}
		
		int FloodFillX = (int)X;
		int FloodFillY = (int)Y;
		
		// The seed pixel's colour becomes the target that the fill spreads across.
		Color SourceColour = m_FillScreenshotTex.GetPixel(FloodFillX,FloodFillY);
		
		//There seems to be some inconsistency as to which order they appear, but this does seem to work with <= Tolerance..
		Color EdgeColour;
		
		EdgeColour = new Color();
		EdgeColour.r = FillColour.r + 0.5f;
		EdgeColour.g = FillColour.g + 0.5f;
		EdgeColour.b = FillColour.b + 0.5f;
		
		if ( EdgeColour.r > 1.0f )
			EdgeColour.r -= 1.0f;

		if ( EdgeColour.g > 1.0f )
			EdgeColour.g -= 1.0f;
		
		if ( EdgeColour.b > 1.0f )
			EdgeColour.b -= 1.0f;
		
		Color32 DstC32 = FillColour;

		DstC32.a = 255;
		
		int RGBAColA = (DstC32.a << 24) | (DstC32.b << 16) | (DstC32.g << 8) | DstC32.r;
		
		if ( Application.isEditor ||
		     Application.platform == RuntimePlatform.WindowsPlayer ||
		     Application.platform == RuntimePlatform.Android ||
		     Application.platform == RuntimePlatform.OSXPlayer ||
		     Application.platform == RuntimePlatform.OSXEditor )
		{
			Color32[] PixelBuffer = m_FillScreenshotTex.GetPixels32(0);
			
			if ( DoColoursMatch(SourceColour,FillColour) == true )
			{
				FloodFill(PixelBuffer,FloodFillX,FloodFillY,SourceColour,EdgeColour);
				SourceColour = EdgeColour;
			}
			
			FloodFill(PixelBuffer,FloodFillX,FloodFillY,SourceColour,FillColour);
			
			m_FillScreenshotTex.SetPixels32(PixelBuffer,0);
			m_FillScreenshotTex.Apply();
		}
		else
		{
			// Native platforms use one call that fills the texture in place.
			_CPPFloodFill( m_FillScreenshotTex.GetNativeTextureID(), FloodFillX, FloodFillY, (uint)RGBAColA );
		}
		
		
		//Now write the answer back to the render texture.
		m_FillMat.mainTexture = m_FillScreenshotTex;
		m_FillMat.SetPass(0);
		
		GL.Begin(GL.QUADS);
		GL.Color(m_PaintBackgroundColour);
		
		//Bottom left
		GL.TexCoord2(0,0);
		GL.Vertex3(0,0,0);
		
		//Top left
		GL.TexCoord2(0,1);
		GL.Vertex3(0,1024,0);
		
		//Top right
		GL.TexCoord2(1,1);
		GL.Vertex3(1024,1024,0);
		
		//Bottom right
		GL.TexCoord2(1,0);
		GL.Vertex3(1024,0,0);
		
		GL.End();
		
		
		GL.PopMatrix();
	}

	public void UpdateInputDelegate(POINTER_INFO ptr)
	{
	}

	/// <summary>
	/// Runs the state handler for the current state only while input is enabled. A redraw in
	/// progress keeps advancing even while input is off.
	/// </summary>
	void Update()
	{
		if ( m_bInputEnabled )
		{
		    float deltaTime = Time.deltaTime;
		
		    switch (m_CurState)
		    {
		    		case SCState.Idle :
		    		{
		        			UpdateState_Idle(deltaTime);
		    		}
		    		break;

		    		case SCState.TrackingFinger :
		    		{
		        			UpdateState_TrackingFinger(deltaTime);
		    		}
		    		break;
		    
		    		case SCState.Redrawing:
		    		{
						UpdateState_Redrawing(deltaTime);
		    		}
		    		break;
		    }
		}
		else if (m_CurState == SCState.Redrawing)
		{
			UpdateState_Redrawing(Time.deltaTime);
		}
	}

	/// <summary>
	/// Adds deltatime/5 each frame, so a replay from 0 takes about five seconds; at 60 fps each
	/// frame draws roughly a further 1/300 of the log. The last call runs at exactly 1.0, so the
	/// whole log gets drawn before the state returns to Idle.
	/// </summary>
	private void UpdateState_Redrawing(float deltatime)
	{
		m_RedrawPercentage += deltatime / 5.0f;

		if ( m_RedrawPercentage > 1.0f )
		{
			m_RedrawPercentage = 1.0f;
			m_CurState = SCState.Idle;
		}

		m_LastRedrawIndex = RedrawPicture( m_RedrawPercentage, m_LastRedrawIndex );
	}
	
	/// <summary>
	/// On the first frame with a touch or the left mouse button down, records the start point and a
	/// FingerDown marker and switches to tracking.
	/// </summary>
	private void UpdateState_Idle(float deltatime)
	{
		if ( Input.touchCount > 0 || Input.GetMouseButton( 0 ) )
		{
			Vector3 vCamPos = m_PaintBrushCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));
			
			//First set up the surface so that 0,0 is the left top, and 1024 x 1024 is the right bottom.

			vCamPos.x += 10.0f * m_WidthRatio;
			vCamPos.y *= -1;
			vCamPos.y += 10.0f;
			
			// Worked mapping with a 4/3 ratio: world x from -13.33 to 13.33 becomes 0 to 26.67 and
			// then 0 to 1024, while world y from 10 to -10 becomes 0 to 20 and then 0 to 768.
			vCamPos.x *= 51.2f / m_WidthRatio;
			vCamPos.y *= 38.4f;
			
			m_LastFingerPos = new Vector2(vCamPos.x, vCamPos.y);

			m_CurState = SCState.TrackingFinger;
			
			//Clear the redo remains
			m_RedoPaintActions.Clear();
			
			//Render first point
			PaintAction action = new PaintAction();
			action.Type = PaintActionType.FingerDown;
			// Added directly rather than through AddPaintAction; PaintAppManager is notified only
			// at FingerUp.
			m_PaintActions.Add(action);
		}
	}

	/// <summary>
	/// Each frame maps the pointer onto the surface and draws from the last finger position to it,
	/// then ends the stroke when the button or touch is released.
	/// </summary>
	private void UpdateState_TrackingFinger(float deltatime)
	{
		//Make sure you set these in the correct order otherwise you'll end up multiplying by ratio twice!
		
		//Render to RT
		RenderToRTStart();
		
		Vector3 vCamPos = m_PaintBrushCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));
		
		//First set up the surface so that 0,0 is the left top, and 1024 x 1024 is the right bottom.

		vCamPos.x += 10.0f * m_WidthRatio;
		vCamPos.y *= -1;
		vCamPos.y += 10.0f;
		
		// Adding 10×ratio before the multiply keeps the two factors from compounding: world x of 0
		// gives 13.33 × 38.4 = 512, the centre.
		vCamPos.x *= 51.2f / m_WidthRatio;
		vCamPos.y *= 38.4f;
		Vector2 vCamPosVec = new Vector2(vCamPos.x, vCamPos.y);

		// The current log length is passed in the same argument position where RedrawPicture
		// passes the action index i.
		RenderBrush( ref m_LastFingerPos,  vCamPosVec ,true,true,m_PaintActions.Count);

		//Force the screenshot to be regrabbed for fill
		m_bGrabFillScreenshot = true;

		RenderToRTEnd();
		
		// Then finally set new state
		if ( Application.isEditor ||
		     Application.platform == RuntimePlatform.WindowsPlayer ||
		     Application.platform == RuntimePlatform.Android ||
		     Application.platform == RuntimePlatform.OSXPlayer ||
		     Application.platform == RuntimePlatform.OSXEditor )
		{
			// The editor, Windows, Android and macOS builds end the stroke on mouse release; other
			// platforms end it when the first touch reaches Ended.
			if (Input.GetMouseButtonUp(0))
			{
	            m_CurState = SCState.Idle;

				//Render last point
				PaintAction action = new PaintAction();
				action.Type = PaintActionType.FingerUp;
				AddPaintAction(action);
				
				// Input stays off after each stroke until EnableInput(true) is called again.
				m_bInputEnabled = false;
			}
		}
		else if (Input.touchCount > 0)
		{
            TouchPhase tPhase = Input.GetTouch(0).phase;
            if (tPhase == TouchPhase.Ended)
            {
	            m_CurState = SCState.Idle;

				//Render last point
				PaintAction action = new PaintAction();
				action.Type = PaintActionType.FingerUp;
				AddPaintAction(action);
				
				m_bInputEnabled = false;
			}
		}
	}

	/// <summary>
	/// Saves the current target and makes the surface active; every call must be followed by
	/// RenderToRTEnd. The calls must not nest, since a second start would save the surface itself
	/// as the target to restore.
	/// </summary>
	private void RenderToRTStart()
	{
		m_OldRenderTex = RenderTexture.active;
		RenderTexture.active = m_PaintSurfaceTex;
	}
			
	private void RenderToRTEnd()
	{
		RenderTexture.active = m_OldRenderTex;
	}
	
	/// <summary>
	/// Moves the newest undone entry, or a whole stroke if the top is a FingerDown, back into the
	/// log, then redraws the whole picture.
	/// </summary>
	public void RedoAction()
	{
		//This just incase we missed a brush change undo somewhere else
		if (   m_RedoPaintActions.Count > 0 &&
			m_RedoPaintActions[m_RedoPaintActions.Count-1].Type == PaintActionType.BrushChange )
		{
			// A BrushChange on top is restored first, along with the entry below it in the same
			// call.
			m_PaintActions.Add(m_RedoPaintActions[m_RedoPaintActions.Count-1]);
			m_RedoPaintActions.RemoveAt( m_RedoPaintActions.Count - 1 );
		}

		if ( m_RedoPaintActions.Count > 0 )
		{
			int idx = m_RedoPaintActions.Count - 1;
			
			if ( m_RedoPaintActions[idx].Type == PaintActionType.FloodFill )
			{
				m_CurFloodFillColour = m_RedoPaintActions[idx].FillColour;
			}
			
			if ( m_RedoPaintActions[idx].Type == PaintActionType.FingerDown )
			{
				// Walks from FingerDown down to FingerUp; because undo pushed the stroke in
				// reverse, this puts it back in its original order.
				bool bStop = false;
				for ( ; idx >= 0 && !bStop; --idx )
				{
					if ( m_RedoPaintActions[idx].Type != PaintActionType.FingerUp )
					{
						m_PaintActions.Add(m_RedoPaintActions[idx]);
						m_RedoPaintActions.RemoveAt(idx);
					}
					else
					{
						m_PaintActions.Add(m_RedoPaintActions[idx]);
						m_RedoPaintActions.RemoveAt(idx);
						bStop = true;
					}
				}
			}
			else
			{
				m_PaintActions.Add(m_RedoPaintActions[idx]);
				m_RedoPaintActions.RemoveAt(idx);
			}
		}
		// With the flag set, the full redraw is delayed by 0.1 s through Invoke; otherwise it runs
		// at once.
		if( isFloodFillRedoOn) 
			Invoke ("DelayedRedrawPicture", 0.1f);
		else
			RedrawPicture(1.0f, 0);
	}
	
	/// <summary>
	/// Moves the last log entry, or the whole stroke ending at it, onto the redo stack and redraws.
	/// For [BrushChange, FingerDown, P, P, FingerUp], one undo moves FingerUp, P, P and FingerDown
	/// and leaves the BrushChange in place.
	/// </summary>
	public void UndoAction()
	{
		//Added this to double-check in case of a missed undo in the brush change section of painting
		if( m_PaintActions.Count > 0 &&
			m_PaintActions[m_PaintActions.Count-1].Type == PaintActionType.BrushChange )
		{
			m_RedoPaintActions.Add(m_PaintActions[m_PaintActions.Count-1]);
			m_PaintActions.RemoveAt( m_PaintActions.Count - 1);
		}

		if ( m_PaintActions.Count > 0 )
		{
			bool bCompleteUndoEntry = false;
			int idx = (m_PaintActions.Count - 1);
			
			if ( m_PaintActions[idx].Type == PaintActionType.FloodFill )
			{
				m_CurFloodFillColour = m_PaintActions[idx].FillColour;
			}
			// A FingerUp on top means a finished stroke, so entries are moved until its FingerDown
			// has gone as well.
			if ( m_PaintActions[idx].Type == PaintActionType.FingerUp)
			{
				for ( ; idx >= 0 && !bCompleteUndoEntry; --idx )
				{
					if ( m_PaintActions[idx].Type != PaintActionType.FingerDown )
					{
						m_RedoPaintActions.Add(m_PaintActions[idx]);
						m_PaintActions.RemoveAt(idx);
					}
					else
					{
						m_RedoPaintActions.Add(m_PaintActions[idx]);
						m_PaintActions.RemoveAt(idx);
						bCompleteUndoEntry = true;
					}
					
				}
			} 
			else
			{
				m_RedoPaintActions.Add(m_PaintActions[idx]);
				m_PaintActions.RemoveAt(idx);
				bCompleteUndoEntry = true;
			}
		}
		if( isFloodFillUndoOn)
			Invoke ("DelayedRedrawPicture", 0.1f);
		else
			RedrawPicture(1.0f, 0);
	}
	/// <summary>
	/// Invoke finds this method by its name string, so renaming it silently stops delayed redraws.
	/// </summary>
	private void DelayedRedrawPicture()
	{
		RedrawPicture(1.0f, 0);
	}
	
	/// <summary>
	/// After the camera renders, draws the surface, then the foreground if it has a texture, as
	/// quads in the camera's own world space at m_RenderZValue.
	/// </summary>
	void OnPostRender()
	{
		if( m_bDisableRender )
			return;

		float fYPos = 10;
		// The quad spans ±10 world units vertically and ±10×ratio horizontally, the same range the
		// input mapping treats as pixels 0..1024 by 0..768.
		float fXPos = fYPos * m_WidthRatio;

		GL.PushMatrix();
		
		m_PaintSurfaceMat.SetPass(0);

		GL.Begin(GL.QUADS);
		
		//Top left
		GL.TexCoord2(0,0);
		GL.Vertex3(-fXPos,fYPos,m_RenderZValue);
		
		//Top right
		GL.TexCoord2(1,0);
		GL.Vertex3(fXPos,fYPos,m_RenderZValue);
		
		//Bottom right
		GL.TexCoord2(1,0.75f);
		// V runs only from 0 to 0.75, so only the 768 rows the painting uses are shown; V 0 at the
		// top edge puts surface row 0 at the top of the screen.
		GL.Vertex3(fXPos,-fYPos,m_RenderZValue);
		
		//Bottom left
		GL.TexCoord2(0,0.75f);
		GL.Vertex3(-fXPos,-fYPos,m_RenderZValue);
		
		GL.End();

		// The foreground is an overlay that is drawn only when a texture has been set.
		if ( m_PaintForegroundMat != null && m_PaintForegroundMat.mainTexture != null )
		{
			//Render foreground
			m_PaintForegroundMat.color = m_PaintForegroundColour;
			m_PaintForegroundMat.SetPass(0);
			
			GL.Begin(GL.QUADS);
			
			GL.Color(m_PaintForegroundColour);
			
			//Top left
			GL.TexCoord2(0,0);
			GL.Vertex3(-fXPos,fYPos,m_RenderZValue);
			
			//Top right
			GL.TexCoord2(1,0);
			GL.Vertex3(fXPos,fYPos,m_RenderZValue);
			
			//Bottom right
			GL.TexCoord2(1,0.75f);
			GL.Vertex3(fXPos,-fYPos,m_RenderZValue);
			
			//Bottom left
			GL.TexCoord2(0,0.75f);
			GL.Vertex3(-fXPos,-fYPos,m_RenderZValue);
			
			GL.End();
		}

		GL.PopMatrix();
	}
	
	/// <summary>
	/// This setter and the three after it each change one brush setting and call SetupBrush with
	/// the rest unchanged and bSaveToUndo true, so every change is logged.
	/// </summary>
	public void SetupBrushColor(Color colour)
	{
		SetupBrush(m_CurBrushType, m_CurBrushPattern, colour, m_CurBrushRadius, m_CurBrushHardness, true);
	}
	
	public void SetupBrushPattern(Texture2D patternBrush)
	{
		SetupBrush(m_CurBrushType, patternBrush, m_CurBrushColour, m_CurBrushRadius, m_CurBrushHardness, true);
	}
	
	public void SetupBrushRadius(float radius)
	{		
		SetupBrush(m_CurBrushType, m_CurBrushPattern, m_CurBrushColour, radius, m_CurBrushHardness, true);
	}
	
	public void SetupBrushHardness(float hardness)
	{		
		SetupBrush(m_CurBrushType, m_CurBrushPattern, m_CurBrushColour, m_CurBrushRadius, hardness, true);
	}
	
	/// <summary>
	/// Stores the settings, rebuilds m_BrushTex from the brush's source texture or procedurally as
	/// a soft disc, and, when bSaveToUndo is true, logs the change. The log entry is merged into a
	/// BrushChange already at the end of the log.
	/// </summary>
	public void SetupBrush(BrushType Type, Texture2D BrushPatternTexture, Color BrushColour, float Radius, float Hardness, bool bSaveToUndo)
	{
		m_CurBrushType = Type;
		m_CurBrushPattern = BrushPatternTexture;
		m_CurBrushColour = BrushColour;
		m_CurBrushRadius = Radius;
		m_CurBrushHardness = Hardness;

		// Stored even when null, so a Pattern brush with no pattern falls through to the
		// procedural disc.
		m_BrushTex_Pattern = BrushPatternTexture;

		if (BrushPatternTexture != null)
		{
			m_CurBrushPatternRotationMin = 0.0f;
			m_CurBrushPatternRotationMax = (float)Math.PI * 2.0f;
			m_CurBrushPatternScatterSize = 28.0f;
			
			string brushName = BrushPatternTexture.name;
			// The pattern name encodes "ROT", three digits of minimum degrees, one separator
			// character, and three digits of maximum degrees. For example "ROT030_090" gives
			// 30/57.296 ≈ 0.524 rad and 90/57.296 ≈ 1.571 rad. Names too short after the marker
			// throw ArgumentOutOfRangeException, and non-digits throw FormatException.
			int bIdx = brushName.IndexOf("ROT");
			if (bIdx != -1)
			{
				string minRot = brushName.Substring(bIdx + 3, 3);
				string maxRot = brushName.Substring(bIdx + 3 + 4, 3);
				
				m_CurBrushPatternRotationMin = float.Parse(minRot) / 57.29577f;
				m_CurBrushPatternRotationMax = float.Parse(maxRot) / 57.29577f;
			}

			// "SCA" followed by three digits sets the scatter size, so "SCA040" gives 40.
			int sIdx = brushName.IndexOf("SCA");
			if (sIdx != -1)
			{
				string scatterSize = brushName.Substring(sIdx + 3, 3);
				m_CurBrushPatternScatterSize = float.Parse(scatterSize);
			}
		}
		
		// Channels are truncated to bytes just as SavePicture truncates them.
		byte R = (byte)((BrushColour.r * 255.0f));
		byte G = (byte)((BrushColour.g * 255.0f));
		byte B = (byte)((BrushColour.b * 255.0f));
		
		Texture2D BrushTex = null;
		
		//The bigger these values, the thicker the nib
		//They range from 0.0f (thin) to 1.0f (thick)
		float BrushThickness = 1.0f;
		
		//Also reduce the movement step between each render with this, the higher, the more it's rendered
		m_CurMovementTriggerDivider = 6.0f;
		
		// Any type whose source texture is null, including Eraser, gets the procedural disc below
		// instead of a copied texture.
		switch ( Type )
		{
			case BrushType.Pen:
				BrushTex = m_BrushTex_Pen;
				BrushThickness = 0.45f;
				break;
			case BrushType.Pencil:
				BrushTex = m_BrushTex_Pencil;
				BrushThickness = 0.2f;
				break;
			case BrushType.Crayon:
				BrushTex = m_BrushTex_Crayon;
				BrushThickness = 0.2f;
				break;
			case BrushType.FeltTip:
				BrushTex = m_BrushTex_FeltTip;
				BrushThickness = 0.3f;
				break;
			case BrushType.Brush:
				BrushTex = m_BrushTex_PaintBrush;
				BrushThickness = 0.3f;
				break;
			case BrushType.Pattern:
				BrushTex = m_BrushTex_Pattern;
				BrushThickness = 1.0f;
				
				//Make the game trigger more often to fill up pattern brush
				m_CurMovementTriggerDivider = 2.0f;
				
				break;
			case BrushType.Eraser:
				BrushTex = null;
				break;
		}
		
		if ( BrushTex != null )
		{
			Color RTexCol = new Color(R / 255.0f, G / 255.0f, B / 255.0f, 1.0f);
			
			for ( int YIdx=0; YIdx<128; ++YIdx )
			{
				// Reads one 128-pixel row at a time from the source, rewrites it, and stores it
				// into the same row of m_BrushTex.
				Color[] colours = BrushTex.GetPixels(0,YIdx,128,1,0);
				for ( int XIdx=0; XIdx<128; ++XIdx )
				{
					Color Col = colours[XIdx];
					
					if ( m_bUseAlphaBrushes )
					{
						// Alpha mode paints in the flat brush colour and takes coverage from the
						// source's red channel: a red of 0.8 with the Pen thickness of 0.45 gives
						// alpha 0.36.
						float Samp = Col.r;
						
						RTexCol.a = Samp * BrushThickness;
						
						colours[XIdx] = RTexCol;
					}
					else
					{
						// Otherwise the source colour is tinted by the brush colour, and alpha is
						// the source alpha times the thickness; the ×255 and /255 cancel out.
						float Samp = Col.a;
						Samp *= BrushThickness * 255.0f;
						
						colours[XIdx] = new Color(Col.r * BrushColour.r, Col.g * BrushColour.g, Col.b * BrushColour.b, Samp / 255.0f);
					}
				}

				m_BrushTex.SetPixels(0, YIdx, 128, 1, colours, 0);
			}
			m_BrushTex.Apply();
		}
		else
		{
			// Only one 64×64 quadrant is computed, with the distance measured from (64,64); the
			// mirroring writer fills the other three quadrants.
			for ( int YIdx=0; YIdx<64; ++YIdx )
			{
				for ( int XIdx=0; XIdx<64; ++XIdx )
				{
					Vector2 Distc = new Vector2( 64 - XIdx,
												 64 - YIdx);
					
					//Fall off calcs
					if ( Distc.magnitude > Radius )
					{
						SetBrushTexturePixMirror(XIdx,YIdx,0,0,0,0);
					}
					else if ( Distc.magnitude < ( Hardness * Radius ) ) 
					{
						SetBrushTexturePixMirror(XIdx,YIdx,255,R,G,B);
					}
					else  
					{
						//Linear falloff
						float Col = ( ( Distc.magnitude - ( Hardness * Radius ) ) / ( ( 1.0f - Hardness ) * Radius ) );
						
						// Linear falloff between Hardness×Radius and Radius: with radius 24 and
						// hardness 0.5, distance 18 gives (18−12)/12 = 0.5, then 1−0.5 = 0.5, and
						// alpha 127.
						Col = (1.0f - Col);
						
						Col *= 255.0f;
						
						SetBrushTexturePixMirror(XIdx,YIdx,(byte)Col,R,G,B);
					}
				}
			}
			
			m_BrushTex.Apply();
		}
		
		// Consecutive brush tweaks overwrite one trailing BrushChange instead of piling up, so a
		// single undo reverts them all together.
		if ( bSaveToUndo )
		{
			//Save Undo state
			//Pretty weak now we have multi textures but for now we'll just take the base name..
			if ( m_PaintActions.Count > 0 &&
		     m_PaintActions[m_PaintActions.Count-1].Type == PaintActionType.BrushChange )
			{
				m_PaintActions[m_PaintActions.Count-1].BrushType = Type;

				//The pattern texture could be null
				if ( null != BrushPatternTexture)
				{
					m_PaintActions[m_PaintActions.Count-1].BrushPattern = BrushPatternTexture.name;
				}
				else
				{
					m_PaintActions[m_PaintActions.Count-1].BrushPattern = string.Empty;
				}

				m_PaintActions[m_PaintActions.Count-1].BrushColour = BrushColour;
				m_PaintActions[m_PaintActions.Count-1].BrushRadius = Radius;
				m_PaintActions[m_PaintActions.Count-1].BrushHardness = Hardness;
			}
			else
			{
				PaintAction action = new PaintAction();
				action.Type = PaintActionType.BrushChange;
				action.BrushType = Type;

				if ( null != BrushPatternTexture)
				{
					action.BrushPattern = BrushPatternTexture.name;
				}
				else
				{
					action.BrushPattern = string.Empty;
				}

				action.BrushColour = BrushColour;
				action.BrushRadius = Radius;
				action.BrushHardness = Hardness;
				
				m_PaintActions.Add(action);
	  		}
		}
	}

	private void SetBrushTexturePix(int XIdx, int YIdx, byte A, byte R, byte G, byte B)
	{
        Color _c = new Color(R/255.0f, G/255.0f, B/255.0f, A/255.0f);
		m_BrushTex.SetPixel(XIdx,YIdx,_c);
	}

	/// <summary>
	/// Writes the same colour to four pixels mirrored across both centre lines of the 128×128
	/// texture.
	/// </summary>
	private void SetBrushTexturePixMirror(int XIdx, int YIdx, byte A, byte R, byte G, byte B)
	{
        Color _c = new Color(R/255.0f, G/255.0f, B/255.0f, A/255.0f);
		m_BrushTex.SetPixel(XIdx,YIdx,_c);
		m_BrushTex.SetPixel(127-XIdx,YIdx,_c);
		m_BrushTex.SetPixel(XIdx,127-YIdx,_c);
		m_BrushTex.SetPixel(127-XIdx,127-YIdx,_c);
	}

	/// <summary>
	/// Sets the pixel matrix and material and opens a quad batch; the RenderBrushPoint calls must
	/// fall between this and RenderBrushPointEnd, which closes the batch.
	/// </summary>
	private void RenderBrushPointStart()
	{
		GL.PushMatrix();
		GL.LoadPixelMatrix(0,m_PaintSurfaceWidth, 0,m_PaintSurfaceHeight);
		
		//Only eraser uses the background material for render
		if ( m_CurBrushType == BrushType.Eraser )
		{
			m_PaintBackgroundMat.SetPass(0);
		}
		else
		{
			m_BrushMat.SetPass(0);
		}
		
		GL.Begin(GL.QUADS);
	}

	private void RenderBrushPointEnd()
	{
		GL.End();
		GL.PopMatrix();
	}

	/// <summary>
	/// Emits the vertices for one brush dab at a surface point into the batch already open. The
	/// eraser emits horizontal strips, an ordinary brush emits one axis-aligned square, and a
	/// pattern emits a scattered and rotated square.
	/// </summary>
	private void RenderBrushPoint(float StartX, float StartY, int RandomSeedOffset)
	{
		if ( m_CurBrushType == BrushType.Eraser )
		{
			//Do weird eraser half rendering
			int EraserSize = (int)(m_CurBrushRadius * 2.0f);
			int EraserRenderWidth = EraserSize;
			int EraserRenderHeight = EraserSize;
			
			int EraserStartX = (int)StartX - EraserRenderWidth/2;
			int EraserStartY = (int)StartY - EraserRenderHeight/2;

			for ( int i=0; i<EraserSize; ++i )
			{
				// Each row's width follows a circle: with EraserSize 48, row 0 gives acos(1) = 0
				// and width 0, row 12 gives sin(acos(0.5)) × 48 ≈ 41, and row 24 gives the full
				// 48. Past the middle the input folds back down.
				float SinIn = (float)i / (float)(EraserSize/2);

				if ( SinIn > 1.0f )
				{
					SinIn = 1.0f - (SinIn - 1.0f);
				}

				float Angle = Mathf.Acos(1.0f - SinIn);
				float JumpUp = Mathf.Sin(Angle) * EraserSize;

				int JumpUpIdxl = (int)JumpUp;
				
				// Subtracting half the strip width centres each strip on the eraser's middle
				// column.
				RenderEraserQuad(EraserStartX + EraserSize/2- JumpUpIdxl/2,
								 EraserStartY + i,
				                 JumpUpIdxl,1,
				                 1.0f,1.0f,
								 1.0f,1.0f);
			}
		}
		else
		{
			if ( m_CurBrushType != BrushType.Pattern )
			{
				// A rotation of 0 and scale of 1 make RotatePoint a plain translation, giving a
				// square 2×radius wide centred on the point.
				Vector2 Pos = new Vector2(StartX, StartY);
				
				Vector2 BottomLeft = new Vector2(-m_CurBrushRadius,-m_CurBrushRadius);
				Vector2 TopLeft = new Vector2(-m_CurBrushRadius,m_CurBrushRadius);
				Vector2 TopRight = new Vector2(m_CurBrushRadius,m_CurBrushRadius);
				Vector2 BottomRight = new Vector2(m_CurBrushRadius,-m_CurBrushRadius);
				
				RotatePoint(ref BottomLeft, Pos, 0.0f, 1.0f);
				RotatePoint(ref TopLeft, Pos, 0.0f, 1.0f);
				RotatePoint(ref TopRight, Pos, 0.0f, 1.0f);
				RotatePoint(ref BottomRight, Pos, 0.0f, 1.0f);
				
				GL.TexCoord2(0,1);
				GL.Vertex3((int)BottomLeft.x,(int)BottomLeft.y,-100);
				
				GL.TexCoord2(0,0);
				GL.Vertex3((int)TopLeft.x,(int)TopLeft.y,-100);
				
				GL.TexCoord2(1,0);
				GL.Vertex3((int)TopRight.x,(int)TopRight.y,-100);
				
				GL.TexCoord2(1,1);
				GL.Vertex3((int)BottomRight.x,(int)BottomRight.y,-100);
			}
			else
			{
				//Pattern
				RandomSeedOffset *= 362;
				// The multiplied index seeds a fixed random sequence, so the same action index
				// always yields the same scatter and rotation, live or on replay.
				int RandomHolder = RandomSeedOffset;

				float RandomAngle = GetFixedRandom(0.0f, (float)Math.PI * 2.0f, ref RandomHolder);
				// The largest scatter distance grows with radius: radius 24 with scatter 28 allows
				// up to 24/64 × 28 = 10.5 pixels.
				float RandomScatterSize2 = ((m_CurBrushRadius / 64.0f) * m_CurBrushPatternScatterSize);
				RandomScatterSize2 *= GetFixedRandom(0.0f, 1.0f, ref RandomHolder);

				StartX += Mathf.Sin(RandomAngle) * RandomScatterSize2;
				StartY += Mathf.Cos(RandomAngle) * RandomScatterSize2;

				//Use ROT variance to fix stretching
				float RandomRotation = GetFixedRandom(m_CurBrushPatternRotationMin, m_CurBrushPatternRotationMax, ref RandomHolder);
				
				// Rotating inside the range parsed from the pattern name varies each dab.
				Vector2 Pos = new Vector2(StartX, StartY);
				
				Vector2 BottomLeft = new Vector2(-m_CurBrushRadius,-m_CurBrushRadius);
				Vector2 TopLeft = new Vector2(-m_CurBrushRadius,m_CurBrushRadius);
				Vector2 TopRight = new Vector2(m_CurBrushRadius,m_CurBrushRadius);
				Vector2 BottomRight = new Vector2(m_CurBrushRadius,-m_CurBrushRadius);
				
				RotatePoint(ref BottomLeft, Pos, RandomRotation, 1.0f);
				RotatePoint(ref TopLeft, Pos, RandomRotation, 1.0f);
				RotatePoint(ref TopRight, Pos, RandomRotation, 1.0f);
				RotatePoint(ref BottomRight, Pos, RandomRotation, 1.0f);
				
				GL.TexCoord2(0,1);
				GL.Vertex3((int)BottomLeft.x,(int)BottomLeft.y,-100);
				
				GL.TexCoord2(0,0);
				GL.Vertex3((int)TopLeft.x,(int)TopLeft.y,-100);
				
				GL.TexCoord2(1,0);
				GL.Vertex3((int)TopRight.x,(int)TopRight.y,-100);
				
				GL.TexCoord2(1,1);
				GL.Vertex3((int)BottomRight.x,(int)BottomRight.y,-100);
			}
		}
	}
	
	/// <summary>
	/// Clears the surface to the background and optionally logs it. The snapshot is marked stale
	/// because the surface has changed.
	/// </summary>
	public void AddEraseScreen(bool bSaveToUndo)
	{
		RenderToRTStart();
		RenderEraseScreen(bSaveToUndo);
		RenderToRTEnd();
		
		m_bGrabFillScreenshot = true;
	}

	/// <summary>
	/// Draws a stamp at a world point and optionally logs it; the flip flags are folded into the
	/// rotation before drawing and logging.
	/// </summary>
	public void AddStamp(float X, float Y, float Scale, float Rotation, string PrefabName, Color StampColour, bool bXFlip, bool bYFlip, bool bSaveToUndo)
	{
		// Mirroring reverses the rotation direction: with an X flip a rotation of 0.5 becomes 2π −
		// 0.5 ≈ 5.783. A Y flip also adds a half turn.
		if ( bXFlip )
			Rotation = ((Mathf.PI*2.0f)) - Rotation;//invert rotation so mirror works properly
		
		if ( bYFlip )
			Rotation = ((Mathf.PI*2.0f)) - (Rotation - Mathf.PI);		//invert rotation so mirror works properly

		RenderToRTStart();
		RenderStampMain(X,Y,Scale,Rotation,PrefabName,StampColour,bXFlip,bYFlip,bSaveToUndo);
		RenderToRTEnd();
		
		m_bGrabFillScreenshot = true;
	}
	
	/// <summary>
	/// Draws one quad over the whole surface with background texture coordinates, which resets
	/// every pixel to the background.
	/// </summary>
	private void RenderEraseScreen(bool bSaveToUndo)
	{
		//Save undo
		if ( bSaveToUndo )
		{
			PaintAction action = new PaintAction();
			action.Type = PaintActionType.EraseScreen;
			m_PaintActions.Add(action);
		}
		
		GL.PushMatrix();
		GL.LoadPixelMatrix(0,m_PaintSurfaceWidth, 0,m_PaintSurfaceHeight);
		
		m_PaintBackgroundMat.SetPass(0);
		
		GL.Begin(GL.QUADS);
		
		RenderEraserQuad(0,0,(int)m_PaintSurfaceWidth,(int)m_PaintSurfaceHeight,
						 1.0f,1.0f,
						 1.0f,1.0f);
		
		GL.End();
		GL.PopMatrix();
	}
	
	/// <summary>
	/// Draws the stamp's atlas region, taken from the named prefab's material, as a rotated and
	/// scaled quad. The position is given in world coordinates and is mapped onto the surface like
	/// pen input.
	/// </summary>
	private void RenderStampMain(float X, float Y, float Scale, float Rotation, string PrefabName, Color StampColour, bool bXFlip, bool bYFlip, bool bSaveToUndo)
	{
		//Redo or not
		if ( bSaveToUndo )
		{
			PaintAction action = new PaintAction();
			action.Type = PaintActionType.StampRenderV2;
			action.StampPosX = X;
			action.StampPosY = Y;
			action.StampScale = Scale;
			action.StampRotation = Rotation;
			action.StampPrefab = PrefabName;
			action.StampColour = StampColour;
			action.StampXFlip = bXFlip;
			action.StampYFlip = bYFlip;
			
			m_PaintActions.Add(action);
		}
		
		//Get shader tex from name
		Material mat = ResourcesPaintApp.instance.GetPrefabMat(PrefabName);
		// With no material found, nothing is drawn, but the action has already been logged.
		if ( mat == null )
			return;

		Texture2D GetTex = mat.mainTexture as Texture2D;
		
		// Offset and scale pick the stamp's sub-rectangle of the atlas; swapping the bounds below
		// mirrors the image.
		Vector2 Offset = mat.GetTextureOffset("_MainTex");
		Vector2 Scale2 = mat.GetTextureScale("_MainTex");
		
		float U0 = Offset.x;
		float V0 = Offset.y;
		
		float U1 = Offset.x + Scale2.x;
		float V1 = Offset.y + Scale2.y;
		
		if ( bXFlip )
		{
			float TempHolder = U0;
			U0 = U1;
			U1 = TempHolder;
		}
		
		if ( bYFlip )
		{
			float TempHolder = V0;
			V0 = V1;
			V1 = TempHolder;
		}
		
		// One world unit in each direction: with a 4/3 ratio both sides are 38.4 pixels, a square
		// before Scale is applied.
		float ScaleW = 51.2f / m_WidthRatio;
		float ScaleH = 38.4f;
		
		GL.PushMatrix();
		GL.LoadPixelMatrix(0,m_PaintSurfaceWidth, 0,m_PaintSurfaceHeight);
		
		m_StampMat.mainTexture = GetTex;
		m_StampMat.SetPass(0);
		
		GL.Begin(GL.QUADS);
		
		Vector3 vCamPos = new Vector3(X,Y,0.0f);
		
		vCamPos.x += 10.0f * m_WidthRatio;
		vCamPos.y *= -1;
		vCamPos.y += 10.0f;
		
		vCamPos.x *= 51.2f / m_WidthRatio;
		vCamPos.y *= 38.4f;
		
		Vector2 Pos = new Vector2((int)vCamPos.x, (int)vCamPos.y);
		
		Vector2 BottomLeft = new Vector2(-ScaleW/2,-ScaleH/2);
		Vector2 TopLeft = new Vector2(-ScaleW/2,ScaleH/2);
		Vector2 TopRight = new Vector2(ScaleW/2,ScaleH/2);
		Vector2 BottomRight = new Vector2(ScaleW/2,-ScaleH/2);
		
		RotatePoint(ref BottomLeft, Pos, Rotation, Scale);
		RotatePoint(ref TopLeft, Pos, Rotation, Scale);
		RotatePoint(ref TopRight, Pos, Rotation, Scale);
		RotatePoint(ref BottomRight, Pos, Rotation, Scale);
		
		// The bottom vertices take V1 and the top vertices V0.
		GL.TexCoord2(U0,V1);
		GL.Color(StampColour);
		GL.Vertex3((int)BottomLeft.x,(int)BottomLeft.y,-100);
		
		GL.TexCoord2(U0,V0);
		GL.Color(StampColour);
		GL.Vertex3((int)TopLeft.x,(int)TopLeft.y,-100);
		
		GL.TexCoord2(U1,V0);
		GL.Color(StampColour);
		GL.Vertex3((int)TopRight.x,(int)TopRight.y,-100);
		
		GL.TexCoord2(U1,V1);
		GL.Color(StampColour);
		GL.Vertex3((int)BottomRight.x,(int)BottomRight.y,-100);
		
		GL.End();
		GL.PopMatrix();
	}

	/// <summary>
	/// Emits a quad whose texture coordinates equal its own surface position, with V flipped, so
	/// the background texture lines up with the surface. On a 1024 surface a quad from y 100 to 148
	/// samples V from about 0.902 down to 0.855.
	/// </summary>
	private void RenderEraserQuad(int BrushStartX, int BrushStartY,
	                              int BrushRenderWidth, int BrushRenderHeight, 
	                              float fA0, float fA1,
	                              float fA2, float fA3)
	{
		int BrushEndX = BrushStartX + BrushRenderWidth;
		int BrushEndY = BrushStartY + BrushRenderHeight;
		
		float TexStartY = (float)BrushStartY / m_PaintSurfaceHeight;
		float TexEndY = (float)BrushEndY / m_PaintSurfaceHeight;
		
		TexStartY = 1.0f - TexStartY;
		TexEndY = 1.0f - TexEndY;
		
		float TexStartX = (float)BrushStartX / m_PaintSurfaceWidth;
		float TexEndX = (float)BrushEndX / m_PaintSurfaceWidth;
		
		//Bottom left
		GL.TexCoord2(TexStartX,TexStartY);
		GL.Color(new Color(0.5f,0.5f,0.5f,fA0));
		GL.Vertex3(BrushStartX,BrushStartY,-100);
		
		//Top left
		GL.TexCoord2(TexStartX,TexEndY);
		GL.Color(new Color(0.5f,0.5f,0.5f,fA1));
		GL.Vertex3(BrushStartX,BrushEndY,-100);
		
		//Top right
		GL.TexCoord2(TexEndX,TexEndY);
		GL.Color(new Color(0.5f,0.5f,0.5f,fA2));
		GL.Vertex3(BrushEndX,BrushEndY,-100);
		
		//Bottom right
		GL.TexCoord2(TexEndX,TexStartY);
		GL.Color(new Color(0.5f,0.5f,0.5f,fA3));
		GL.Vertex3(BrushEndX,BrushStartY,-100);
	}
	
  	/// <summary>
  	/// Rotates the point about the origin by Angle in radians, scales it, then moves it by Offset,
  	/// in that order.
  	/// </summary>
  	private void RotatePoint( ref Vector2 InVec, Vector2 Offset, float Angle, float Scale )
	{
		//FinalX = value1 * cos(angle) - value2 * sin(angle);
		//FinalY = value1 * sin(angle) + value2 * cos(angle);
		
		float TempX = ( Mathf.Cos(Angle) * InVec.x ) - (Mathf.Sin(Angle) * InVec.y);
		float TempY = ( Mathf.Sin(Angle) * InVec.x ) + ( Mathf.Cos(Angle) * InVec.y );
		
		InVec.x = TempX * Scale;
		InVec.y = TempY * Scale;
		
		InVec.x += Offset.x;
		InVec.y += Offset.y;
		
	}
	
	/// <summary>
	/// Park–Miller generator with multiplier 48271, using Schrage's split (44488 × 48271 + 3399 =
	/// 2³¹−1) to avoid overflow. It advances Seed and maps 16 of its bits onto [Min, Max].
	/// </summary>
	private float GetFixedRandom(float Min, float Max, ref int Seed)
	{
		int Result = (48271 * (Seed % 44488)) - (3399 * (Seed / 44488));
		// A negative intermediate result is brought back into range by adding the modulus, which
		// keeps the stored seed positive.
		if ( Result >= 0 )
		{
			Seed = Result;
		}
		else 
		{
			Seed = Result + 2147483647;
		}
		
		if ( Result < 0 )
			Result = -Result;
		
		// Keeps bits 4 to 19: a seed of 362 gives 17,474,102, shifted to 1,092,131, masked to
		// 43,555, which is about 0.665 of the range.
		Result = ((Result >> 4) & 0xffff);
		
		float ResultFloat = Result;
		ResultFloat /= 65535.0f;
		
		ResultFloat *= (Max - Min);
		ResultFloat += Min;
		
		return ResultFloat;
	}

}
