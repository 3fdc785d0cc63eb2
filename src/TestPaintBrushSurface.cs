using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

/// Test paint brush surface.
/// Idea is to have a rendertarget, and into that rendertarget we render our paint strokes. This is used for the paint surface.
/// To draw a stroke, we store all of the drawing actions (colour, brush type and then a series of poly stamps from point a to point b)
/// so that we can undo at a granular level. We can also store the paint actions this way, and we can undo them. Or we can save to a picture file.
/// When saving plays back an animation of the drawing. This can also be used as a proper 'recording' to allow for adding audio feedback to sections of the drawing and then 'burning in' the picture
/// Options to ad stamps into an overlay.
/// 
/// The rendertarget method requires re-rendering the rendertarget during undo operations.
/// Although it may seem prudent to cache the last saved texture for undo, as we will undo way more than we save state, it makes sense to keep the saves and the undos consistent.

public partial class TestPaintBrushSurface : MonoBehaviour {

    public Camera       pageObjectCamera;

    //The brush texture and types
    public Texture2D    m_BrushTex_Pen;
    public Texture2D    m_BrushTex_Pencil;
    public Texture2D    m_BrushTex_Crayon;
    public Texture2D    m_BrushTex_FeltTip;
    public Texture2D    m_BrushTex_PaintBrush;
    public Texture2D	m_BrushTex_Pattern;
    public bool			m_bUseAlphaBrushes = true;

    //Materials
    public Material     m_BrushMat;
    public Material     m_PaintBackgroundMat;
    public Material     m_PaintForegroundMat;
    public Material     m_PaintSurfaceMat;
    public Material     m_StampMat;
    public Material		m_FillMat;

    //The render-z value for blitting, just ever so slightly larger than -100, which seems to be the default for the main cam.
    public float        m_RenderZValue = -100.0f;

    //The state for the state machine
    enum                SCState
                        {
                            Idle,
                            TrackingFinger,
                            Redrawing
                        };
    private SCState     m_CurState;

    //Redraw progress
    private int         m_LastRedrawIndex;
    private float       m_RedrawPercentage;

    //The generated brush texture
    private Texture2D   m_BrushTex;


    //The paint surface background colour (so backgrounds can be switched on-the-fly)
    private Color       m_PaintBackgroundColour;
    private Color       m_PaintForegroundColour;


    public bool 		m_bDisableRender;

    private float 		m_CurMovementTriggerDivider = 6.0f;

    private bool		m_bInputEnabled = true;


    //Storage for screen reads during flood fill, to prevent else endless ReadPixels has a massive performance impact.
    private Texture2D	m_FillScreenshotTex = null;
    private bool		m_bGrabFillScreenshot = true;

    //This isn't a graceful progression, but it does the trick. change to a separate scene if things need to be cleaned up/added
    public int cind;
    /// Start this instance.

    private void Start () {


		m_CurState = SCState.Idle;

		m_PaintSurfaceTex = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);
		m_PaintSurfaceMat.mainTexture = m_PaintSurfaceTex;

		m_PaintSurfaceMat.color = Color.white;

	   //Paint background and foreground are used to choose the overlay colour. Packing extra pos numbers into the alpha of the render texture was very tricky, so this approach is simpler.
		m_PaintBackgroundColour = Color.white;
		m_PaintForegroundColour = Color.white;


		//Set up our render metrics, this model was inherited with only the game screen #s in mind, so for the portrait device it
		//uses a sub-unity texture, but we don't need that for our shim. Also, there's a horrid bodge where the rendertex was a power of two, but also a square.
		m_bInputEnabled = false;

		m_bGrabFillScreenshot = true;
		m_PaintSurfaceWidth = 512;
		m_PaintSurfaceHeight = 512;
		m_PaintSurfaceDisplayWidth = 480;
		m_PaintSurfaceDisplayHeight = 320;

		// These values replace the ones just above them. The surface is treated as 1024 by 1024
		// and shown in full.
		m_PaintSurfaceWidth = 1024;
		m_PaintSurfaceHeight = 1024;
		m_PaintSurfaceDisplayWidth = 1024.0f;
		m_PaintSurfaceDisplayHeight = 1024.0f;

		m_BrushTex = new Texture2D(128, 128, TextureFormat.ARGB32, false);
		m_BrushMat.mainTexture = m_BrushTex;
		m_BrushMat.color = Color.white;

		//The paint actions are what are stored for undomre. they store everything needed to replay the drawing process, making it easy to save and re-replay drawing sessions.
		m_PaintActions = new List<PaintAction>();
		m_RedoPaintActions = new List<PaintAction>();

		m_LastBrushType = BrushType.Invalid;
		m_LastBrushIndex = -1;

		m_CurBrushType = BrushType.Pattern;
		m_CurBrushPattern = null;
		m_CurBrushRadius = 24;
		m_CurBrushHardness = 1;
		m_CurBrushColour = Color.red;

		SetupBrush(m_CurBrushType, m_CurBrushPattern, m_CurBrushColour, m_CurBrushRadius, m_CurBrushHardness, true);

		//Clear out the picture once before we go to redraw mode, because the current RT may well have junk in it.
		RedrawPicture(1.0f, 0);

		m_LastRedrawIndex = 0;
    }

    /// Enables the input.

    public void EnableInput (bool bEnable) {
		m_bInputEnabled = bEnable;
    }

    /// Sets the background image.

    public void SetBackground (Texture2D bgTexture){
		m_PaintBackgroundMat.mainTexture = bgTexture;
		m_bGrabFillScreenshot = true;
    }

    /// Sets the background image.

    public void SetBackgroundColour (Color BackColour) {
		m_PaintBackgroundColour = BackColour;
		m_bGrabFillScreenshot = true;
    }

    //Set the foreground texture. Not currently used, but very much available with no extra work.
    public void SetForeground(Texture2D fgTexture) {
		m_PaintForegroundMat.mainTexture = fgTexture;
    }

    //Set the foreground texture
    public void SetForegroundColour(Color ForeColour) {
		m_PaintForegroundColour = ForeColour;
    }

    //Clear all previous filling on a restart. This is designed to be used when clearing all prior content to prevent huge amounts of old state data building up and causing issues 
    public void ClearFillActions() {
		// Stepping the index back after RemoveAt keeps the element that moved into slot i from
		// being skipped.
		for ( int i = 0; i < m_PaintActions.Count; i++ ) {
	    	if ( m_PaintActions[i].Type == PaintActionType.FloodFill ) {
	    		m_PaintActions.RemoveAt(i);
	    		i--;
	    	}
		}

		for ( int i = 0; i < m_RedoPaintActions.Count; i++ ) {
	    	if ( m_RedoPaintActions[i].Type == PaintActionType.FloodFill ) {
	    		m_RedoPaintActions.RemoveAt(i);
	    		i--;
	    	}
		}
    }

    //Gets the documents path for fie writes
    public string GetDocPath() {
		string pathResult = string.Empty;
		// The editor writes to the persistent data path. Builds use the documents path from
		// SharedScripts.
		if ( Application.isEditor )
		{
	    	pathResult = Application.persistentDataPath;
		}
		else
		{
	    	pathResult = SharedScripts.instance.GetiPhoneDocumentsPath();
		}

		return pathResult;
    }

    //Save a little thumbnail for the picture. This is used in the preview for double tap-ability
    public void SaveThumbnail(string guid) {
		string docspath = GetDocPath();

		string FullPath = docspath;
		FullPath += "/";
		FullPath += guid;
		FullPath += ".jpg";

		int srcw = Screen.width;
		int srch = Screen.height;

		//We need to invert y, so make the texture the wrong way round, and the invert the value in the sampling phase below
		Texture2D img = new Texture2D(srcw, srch, TextureFormat.RGB24, false);
		img.ReadPixels(new Rect(0, 0, srcw, srch), 0, 0);
		img.Apply();

		//Now resample to a smaller size. We'll just clip everything off
		Texture2D outimg = new Texture2D(256, 256, TextureFormat.RGB24, false);

		//cleart to black first, because a big portion by design isn't used atm.
		for ( int yy = 0; yy < 256 * 256; yy++ ) {
	    	// For y in 0 to 65535, the low byte is the column and y / 256 is the row, covering all
	    	// 256 by 256 pixels.
	    	outimg.SetPixel(yy & 0xFF, yy / 256, Color.black);
		}



		const int dstw = 256;

		const int dsth = 192;
		
		const int cropadj = 0;

		//Do the resample
		for ( int yy = 0; yy < dsth; yy++ ) {
	    	float yr = (float)yy / (float)(dsth);
	    	for ( int xx = 0; xx < dstw; xx++ ) {
				float xr = (float)xx / (float)(dstw);
				Color col = img.GetPixelBilinear(xr, yr);
				// With 192 rows this simplifies to row 64 + yy, so the picture fills rows 64 to
				// 255 and the rows below stay black.
				outimg.SetPixel(xx, 255 - (((dsth - 1) - yy)) - cropadj, col);
	    	}
		}

		outimg.Apply(); // recalc mip-maps
	   
		//Clean up
		Destroy(img);
		Destroy(outimg);
    }

    //Save a picture - the current picture is saved, plus the last set of movements that led to it being currently drawn.
    //This is so that we can build all of the actions up to the current one if we want to with a maximum saved time of 3-4 seconds.

    //File I/O: Streamlined to write and read all data as efficiently as possible
    public void SavePicture(string guid) {
		string docspath = GetDocPath();

		string FullPath = docspath;
		FullPath += "/";
		FullPath += guid;
		FullPath += ".bin";

	   //Write the buffer
		FileStream fs = new FileStream(FullPath, FileMode.Create);
		BinaryWriter w = new BinaryWriter(fs);


		//Save the paint actions

		//How many paint actions
		w.Write(m_PaintActions.Count);


		for ( int i = 0; i < m_PaintActions.Count; i++ )
		{
			//If we have a stamp, we should write StampRenderV2 to prevent issues later
			if ( m_PaintActions[i].Type == PaintActionType.StampRender )
			{
				m_PaintActions[i].Type = PaintActionType.StampRenderV2;
			}

			//Type, and then type-associated data. We can use the ID for most compatibility ( we just need to check the previous entries for valid use)
			w.Write((System.Int16)m_PaintActions[i].Type);
			switch (m_PaintActions[i].Type)
			{
			case PaintActionType.BrushChange:
				//Index, Colour, Radius, Hardness
				w.Write((System.Int32)m_PaintActions[i].BrushType);

				//Var length string
				w.Write(m_PaintActions[i].BrushPattern);

				// Channels are truncated, not rounded. For example, 0.5 is stored as 127 and loads
				// back as about 0.498.
				w.Write((byte)(m_PaintActions[i].BrushColour.r * 255));
				w.Write((byte)(m_PaintActions[i].BrushColour.g * 255));
				w.Write((byte)(m_PaintActions[i].BrushColour.b * 255));
				w.Write((byte)(m_PaintActions[i].BrushColour.a * 255));

				w.Write(m_PaintActions[i].BrushRadius);
				w.Write(m_PaintActions[i].BrushHardness);
				break;
			case PaintActionType.StampRenderV2:
				//Must be before BrushPaint, because of the 9999 value that terminates a brushpaint block of actions
				w.Write(m_PaintActions[i].StampPosX);
				w.Write(m_PaintActions[i].StampPosY);
				w.Write(m_PaintActions[i].StampScale);
				w.Write(m_PaintActions[i].StampRotation);
				//Var length string
				w.Write(m_PaintActions[i].StampPrefab);
				w.Write(m_PaintActions[i].StampXFlip);
				w.Write(m_PaintActions[i].StampYFlip);
				w.Write((byte)(m_PaintActions[i].StampColour.r * 255));
				w.Write((byte)(m_PaintActions[i].StampColour.g * 255));
				w.Write((byte)(m_PaintActions[i].StampColour.b * 255));
				w.Write((byte)(m_PaintActions[i].StampColour.a * 255));
				break;
			case PaintActionType.FloodFill:
				short sendx = (short)m_PaintActions[i].PaintLastPos.x;
				short sendy = (short)m_PaintActions[i].PaintLastPos.y;
				w.Write(sendx);
				w.Write(sendy);
				w.Write((byte)(m_PaintActions[i].FillColour.r * 255));
				w.Write((byte)(m_PaintActions[i].FillColour.g * 255));
				w.Write((byte)(m_PaintActions[i].FillColour.b * 255));
				w.Write((byte)(m_PaintActions[i].FillColour.a * 255));
					// Tolerance is stored in 16 bits, so values outside the short range do not
					// survive a save.
					w.Write((short)m_PaintActions[i].FillTolerance);
				break;
			case PaintActionType.BrushPaint:
			{
				//We'll try out diffs for this. we'll be zero-d, and can record loads of small movements at maybe 1 byte a step, maybe alternate the direction sent as appropriate
				//to avoid excessively negative diff, so maybe like a sequence of small bounces.
				short PrevLastPosX = (short)m_PaintActions[i].PaintLastPos.x;
				short PrevLastPosY = (short)m_PaintActions[i].PaintLastPos.y;



				//Always write the start position, as understanding the start is important
				w.Write(PrevLastPosX);
				w.Write(PrevLastPosY);


				//We need to send all diffs, until we get a 9999 code, at which point we should stop
				while ( true )
				{
					short diffx = (short)m_PaintActions[i].PaintCurPos.x;
					diffx -= PrevLastPosX;

					short diffy = (short)m_PaintActions[i].PaintCurPos.y;
					diffy -= PrevLastPosY;

					w.Write(diffx);
					w.Write(diffy);

					PrevLastPosX = (short)m_PaintActions[i].PaintCurPos.x;
					PrevLastPosY = (short)m_PaintActions[i].PaintCurPos.y;

					//Exit condition, have to save this so we can test for it if we have no more paint actions
					i++;
					if ( ( i >= m_PaintActions.Count ) || ( m_PaintActions[i].Type != PaintActionType.BrushPaint ) )
					{
						i--; //Got to step back down now
						break;
					}
				}

				//Write 9999 to terminate the brushpaint block
				w.Write((System.Int16)(9999));
			}
			break;
			case PaintActionType.FingerDown:
				break;
			case PaintActionType.FingerUp:
				break;
			case PaintActionType.EraseScreen:
				break;
			}
		}




		w.Close();
		fs.Close();
    }

    void AddPaintAction(PaintAction item)
    {
		m_PaintActions.Add(item);
		PaintAppManager.instance.SaveToUndoStack(eUndoRedoOrigin.PAINTSURFACE);
    }


    //Load a picture
    public void LoadPicture(string guid) {
		string docspath = GetDocPath();

		string FullPath = docspath;
		FullPath += "/";
		FullPath += guid;
		FullPath += ".bin";


		FileStream fs = new FileStream(FullPath, FileMode.Open);
		BinaryReader reader = new BinaryReader(fs);

		m_PaintActions.Clear();
		m_RedoPaintActions.Clear();


		// An empty file leaves both action lists cleared, because they were emptied above once
		// the file was opened.
		if (fs.Length == 0)
		{
			Debug.Log("LoadPicture failed because file was 0 bytes - guid " + guid);

			reader.Close();
			fs.Close();
	    	return;
		}

		//How many paint actions.
		int NumPaintActions = reader.ReadInt32();

		for ( int i = 0; i < NumPaintActions; i++ )
		{
			int readType = reader.ReadInt16();

			switch((PaintActionType)readType)
			{
			case PaintActionType.BrushChange:
			{
				PaintAction item = new PaintAction();
				item.Type = PaintActionType.BrushChange;

				item.BrushType = (BrushType)reader.ReadInt32();
				item.BrushPattern = reader.ReadString();

				Color col;
				col = new Color();
				col.r = (float)reader.ReadByte() / 255.0f;
				col.g = (float)reader.ReadByte() / 255.0f;
				col.b = (float)reader.ReadByte() / 255.0f;
				col.a = (float)reader.ReadByte() / 255.0f;

				item.BrushColour = col;

				item.BrushRadius = reader.ReadSingle();
				item.BrushHardness = reader.ReadSingle();

				m_PaintActions.Add(item);
			}
			break;
			// This entry layout has no flip bytes, so both flips default to false.
			case PaintActionType.StampRender:
			{
				PaintAction item;
				item = new PaintAction();
				item.Type = PaintActionType.StampRenderV2;

				item.StampPosX = reader.ReadSingle();
				item.StampPosY = reader.ReadSingle();
				item.StampScale = reader.ReadSingle();
				item.StampRotation = reader.ReadSingle();
				item.StampPrefab = reader.ReadString();
				item.StampXFlip = false;
				item.StampYFlip = false;

				Color col;
				col = new Color();
				col.r = (float)reader.ReadByte() / 255.0f;
				col.g = (float)reader.ReadByte() / 255.0f;
				col.b = (float)reader.ReadByte() / 255.0f;
				col.a = (float)reader.ReadByte() / 255.0f;

				item.StampColour = col;

				m_PaintActions.Add(item);
			}
			break;
			case PaintActionType.StampRenderV2:
			{
				PaintAction item;
				item = new PaintAction();
				item.Type = PaintActionType.StampRender;

				item.StampPosX = reader.ReadSingle();
				item.StampPosY = reader.ReadSingle();
				item.StampScale = reader.ReadSingle();
				item.StampRotation = reader.ReadSingle();
				item.StampPrefab = reader.ReadString();

				item.StampXFlip = reader.ReadBoolean();
				item.StampYFlip = reader.ReadBoolean();

				Color col;
				col = new Color();
				col.r = (float)reader.ReadByte() / 255.0f;
				col.g = (float)reader.ReadByte() / 255.0f;
				col.b = (float)reader.ReadByte() / 255.0f;
				col.a = (float)reader.ReadByte() / 255.0f;

				item.StampColour = col;

				m_PaintActions.Add(item);
			}
			break;
			case PaintActionType.FloodFill:
			{
				short readx = reader.ReadInt16();
				short ready = reader.ReadInt16();

				Color fillcol;
				fillcol = new Color();
				fillcol.r = (float)reader.ReadByte() / 255.0f;
				fillcol.g = (float)reader.ReadByte() / 255.0f;
				fillcol.b = (float)reader.ReadByte() / 255.0f;
				fillcol.a = (float)reader.ReadByte() / 255.0f;

				int readtol = reader.ReadInt16();
				

				PaintAction item = new PaintAction();
				item.Type = PaintActionType.FloodFill;
				item.PaintLastPos = new Vector2((float)readx, (float)ready);
				item.FillColour = fillcol;
				item.FillTolerance = readtol;

				m_PaintActions.Add(item);
			}
			break;
			case PaintActionType.BrushPaint:
			{


				short PrevLastPosX = reader.ReadInt16();
				short PrevLastPosY = reader.ReadInt16();

				// The first diff is read before the loop, so a block always yields at least one
				// BrushPaint action.
				short nextDiffX = reader.ReadInt16();
				short nextDiffY = reader.ReadInt16();

				bool bTerminating = false;
				while (bTerminating == false)
				{
					//Add the new action
					PaintAction item = new PaintAction();
					item.Type = PaintActionType.BrushPaint;
					item.PaintLastPos = new Vector2(PrevLastPosX, PrevLastPosY);
					item.PaintCurPos = new Vector2(PrevLastPosX + nextDiffX, PrevLastPosY + nextDiffY);
					m_PaintActions.Add(item);

					PrevLastPosX += nextDiffX;
					PrevLastPosY += nextDiffY;

					// Only x is read first, because the terminator is a single short. y is read
					// only once x is known to be a real diff.
					nextDiffX = reader.ReadInt16();

					if ( nextDiffX == 9999 )
					{
						//Found a terminator value, break
						bTerminating = true;
					}
					else
					{
						nextDiffY = reader.ReadInt16();
						//Count real paintactions
						i++;
					}

				}
			}
			break;
			case PaintActionType.FingerDown:
			{
				PaintAction item = new PaintAction();
				item.Type = PaintActionType.FingerDown;
				m_PaintActions.Add(item);
			}
			break;
			case PaintActionType.FingerUp:
			{
				PaintAction item = new PaintAction();
				item.Type = PaintActionType.FingerUp;
				m_PaintActions.Add(item);
			}
			break;
			case PaintActionType.EraseScreen:
			{
				PaintAction item = new PaintAction();
				item.Type = PaintActionType.EraseScreen;
				m_PaintActions.Add(item);
			}
			break;
			}
		}


		reader.Close();
		fs.Close();
    }


    //Redraw all of the 
    public int RedrawPicture(float Percentage, int StartIndex) {

		// Any redraw changes the render target, so the cached fill screenshot must be read again
		// before the next fill.
		m_bGrabFillScreenshot = true;


		RenderToRTStart();

		// Only a redraw from the start clears the target and repaints the background. A resumed
		// redraw draws on top of what earlier calls already rendered.
		if ( StartIndex == 0 )
		{
	    	GL.Clear(false, true, new Color(0,0,0,1));

			//Set the bg texture
	    	m_PaintBackgroundMat.color = m_PaintBackgroundColour;
	    	m_PaintBackgroundMat.SetPass(0);

	    	GL.LoadPixelMatrix(0,m_PaintSurfaceWidth,0,m_PaintSurfaceHeight);
	    	GL.Begin (GL.QUADS);

	    	GL.Color(m_PaintBackgroundColour);
	    	GL.TexCoord2(0.0f, 1.0f);
	    	GL.Vertex3(0, 0, -100);
	    	GL.TexCoord2(0.0f, 1.0f - (m_PaintSurfaceDisplayHeight / m_PaintSurfaceHeight) );
	    	GL.Vertex3(0, m_PaintSurfaceDisplayHeight, -100);
	    	GL.TexCoord2(m_PaintSurfaceDisplayWidth / m_PaintSurfaceWidth, 1.0f - (m_PaintSurfaceDisplayHeight / m_PaintSurfaceHeight) );
	    	GL.Vertex3(m_PaintSurfaceDisplayWidth, m_PaintSurfaceDisplayHeight, -100);
	    	GL.TexCoord2(m_PaintSurfaceDisplayWidth / m_PaintSurfaceWidth, 1.0f);
	    	GL.Vertex3(m_PaintSurfaceDisplayWidth, 0, -100);
	    	GL.End();
		}

		//Redraw the actions at a percentage rate.
		//Counter
		
		int PrevPaintActionCount = m_PaintActions.Count;
		// Percentage picks a prefix of the action list. For example, 0.5 of 40 actions replays up
		// to index 20. The result is clamped to the list length.
		PrevPaintActionCount = (int)(PrevPaintActionCount * Percentage);
		
		if ( PrevPaintActionCount >= m_PaintActions.Count )
		{
	    	PrevPaintActionCount = m_PaintActions.Count;
		}

		//Find the last brush seq of actions. This isn't a save-file playdown, as the 'segments' of actions can be interleaved with stamp placements, so it's a little complex during redraw.
		bool bFirstBrushsequence = true;
		BrushType bs = BrushType.Pencil;
		Texture2D ps = null;
		Color cs = Color.white;
		float rs = 0.0f;
		float hs = 0.0f;

		//Setup the state all over again
		bFirstBrushsequence = true;

		for ( int i = StartIndex; i < PrevPaintActionCount; i++ )
		{
			switch (m_PaintActions[i].Type)
			{
			case PaintActionType.BrushChange:
			{
				m_CurBrushType = m_PaintActions[i].BrushType;
				m_CurBrushPattern = null;
				m_CurBrushColour = m_PaintActions[i].BrushColour;
				m_CurBrushRadius = m_PaintActions[i].BrushRadius;
				m_CurBrushHardness = m_PaintActions[i].BrushHardness;

				bool newbrush = false;
				if ( bFirstBrushsequence )
				{
					newbrush = true;
				}
				else
				{
					// A brush texture is rebuilt only when type, pattern, colour, radius or
					// hardness changes.
					if (( m_CurBrushType != bs ) ||
					( m_CurBrushPattern != ps ) ||
					( m_CurBrushColour != cs ) ||
					( m_CurBrushRadius != rs ) ||
					( m_CurBrushHardness != hs ))
					{
						newbrush = true;
					}
				}

				//Fix the previous state
				bs = m_CurBrushType;
				ps = m_CurBrushPattern;
				cs = m_CurBrushColour;
				rs = m_CurBrushRadius;
				hs = m_CurBrushHardness;
				bFirstBrushsequence = false;

				//Calling redraw rebuilds the brush as soon as it sees a brushchange, but we can optimise by checking for match
				if ( newbrush )
				{
					// bSaveToUndo is false here so that replaying a brush change does not append
					// another BrushChange to the list being replayed.
					SetupBrush(m_CurBrushType, m_CurBrushPattern, m_CurBrushColour, m_CurBrushRadius, m_CurBrushHardness, false);
				}

			}
			break;
			case PaintActionType.StampRender:
				RenderStampMain(m_PaintActions[i].StampPosX, m_PaintActions[i].StampPosY, m_PaintActions[i].StampScale, m_PaintActions[i].StampRotation, m_PaintActions[i].StampPrefab, m_PaintActions[i].StampColour, m_PaintActions[i].StampXFlip, m_PaintActions[i].StampYFlip, false);
					m_bGrabFillScreenshot = true;
				break;
			case PaintActionType.StampRenderV2:
				RenderStampMain(m_PaintActions[i].StampPosX, m_PaintActions[i].StampPosY, m_PaintActions[i].StampScale, m_PaintActions[i].StampRotation, m_PaintActions[i].StampPrefab, m_PaintActions[i].StampColour, m_PaintActions[i].StampXFlip, m_PaintActions[i].StampYFlip, false);
					m_bGrabFillScreenshot = true;
				break;
			case PaintActionType.FloodFill:
				RenderFloodFillMain(m_PaintActions[i].PaintLastPos.x, m_PaintActions[i].PaintLastPos.y, m_PaintActions[i].FillColour, m_PaintActions[i].FillTolerance, false);
				break;
			case PaintActionType.EraseScreen:
					RenderEraseScreen(false);
					m_bGrabFillScreenshot = true;
				break;
			case PaintActionType.BrushPaint:
				RenderBrush(ref m_PaintActions[i].PaintLastPos, m_PaintActions[i].PaintCurPos, false, false, i);
					m_bGrabFillScreenshot = true;
				break;


			}
		}

		RenderToRTEnd();

		//Return the actual value
		return PrevPaintActionCount;
    }




    //How closely does the target colour match the current screen pixel data?
    public bool DoColoursMatch(Color Src, Color Dst)
    {
		// Each of r, g and b must be within 0.089, about 23 of 255, of the target. Alpha is not
		// compared.
		float diff = Src.r - Dst.r;
		if ( ( diff < -0.089f ) || ( diff > 0.089f) )
		{
	    return false;
		}

		diff = Src.g - Dst.g;
		if ( ( diff < -0.089f ) || ( diff > 0.089f) )
		{
	    return false;
		}

		diff = Src.b - Dst.b;
		if ( ( diff < -0.089f ) || ( diff > 0.089f) )
		{
	    return false;
		}

		return true;
    }


    //Work out the fill extents in a scan line fashion
    public void GetExtents(Color32[] PixelBuffer, int StartX, int StartY, ref int MinX, ref int MaxX, Color TargetColour, Color FillColour)
    {
		MinX = StartX;
		MaxX = StartX;
		// The buffer is treated as rows of 1024 pixels, matching the 1024-wide fill screenshot.
		int pixoff = StartY *1024;



		while ( MinX >= 0 )
		{

			Color Cur = PixelBuffer[MinX + pixoff];
			if ( DoColoursMatch(Cur, TargetColour) == false )
			{
				break;
			}

			MinX--;
		}

		// The left walk stops one past the last match, or at -1, so stepping forward gives the
		// first matching pixel.
		MinX += 1;

		// The right walk never passes 1023, so the index cannot leave the row.
		while ( MaxX < 1023 )
		{
			Color Cur = PixelBuffer[MaxX + pixoff];
			if ( DoColoursMatch(Cur, TargetColour) == false )
			{
				break;
			}
	    	MaxX++;
		}

		if ( MaxX > 1023 )
		{
			MaxX = 1023;
		}

		//Render the current scanline
		for ( int xx = MinX; xx < MaxX; xx++ )
		{
			PixelBuffer[xx + pixoff] = FillColour;
		}
		//End scanline rendering
    }

    /// <summary>
    /// A horizontal run already filled on row Y. The two flags say whether the rows next to it
    /// still need scanning.
    /// </summary>
    public class FloodFillSegment
    {
		public int MinX;
		public int MaxX;
		public int Y;
		public bool bCheckAbove;
		public bool bCheckBelow;
    }


    //Do the flood in a quadtree with scanlines to find seg sizes in lines
    public void FloodFill(Color32[] PixelBuffer, int StartX, int StartY, Color TargetColour, Color FillColour) {



		int minx = 0;
		int maxx = 0;
		GetExtents(PixelBuffer, StartX, StartY, ref minx, ref maxx, TargetColour, FillColour);



		//Make segments
		List<FloodFillSegment> Segments = new List<FloodFillSegment>();

		FloodFillSegment seg = new FloodFillSegment();
		seg.MinX = minx;
		seg.MaxX = maxx;
		seg.Y = StartY;
		seg.bCheckAbove = true;
		seg.bCheckBelow = true;
		Segments.Add(seg);

		//This operates in a quadtree scan line method.
		//If the cached segment we are stepping through has unexamined segments above it, try to make segment above(step 1)
		//If the cached segment we are stepping through has unexamined segments beingalst it(step 2)



		for ( int i = 0; i < Segments.Count; i++ )
		{
			// Processing stops after 10000 segments, and the fill is left partial instead of
			// running on.
			if ( i > 10000 )
			{
	   	 		Debug.Log("Flood fill overflowed!");
	   	 		return;
			}

			seg = Segments[i];

			//Step 1: Check outside
			if ( (seg.Y > 0 )&&( seg.bCheckAbove ) )
			{
				int SegYOff = (seg.Y - 1)*1024;
				for ( int xx = seg.MinX; xx < seg.MaxX; xx++ )
				{
	
					//Get the pixel data (work out the end case - is it the prev only test? Likely)
					Color Cur = PixelBuffer[xx + SegYOff];

					int minextx = 0;
					int maxextx = 0;

					if ( DoColoursMatch(Cur, TargetColour) == true )
					{
	
						GetExtents(PixelBuffer, xx, seg.Y -1, ref minextx, ref maxextx, TargetColour, FillColour);

						//Make a segment
						FloodFillSegment NewSeg = new FloodFillSegment();

						NewSeg.MinX = minextx;
						NewSeg.MaxX = maxextx;
						NewSeg.Y = seg.Y - 1;
						NewSeg.bCheckAbove = true;
						NewSeg.bCheckBelow = true;

						//If this segment covers this segments range, no need to process the seg below
						if ( ( minextx >= seg.MinX )&&( maxextx <= seg.MaxX ) )
						{
	    					//kill the seg below
							NewSeg.bCheckBelow = false;
						}

						Segments.Add(NewSeg);
						// Scanning resumes past the run just filled, since every pixel in it now
						// holds the fill colour.
						xx = maxextx + 2;
					}
				}
			}

			//Step 2: Check below
			if ( ( seg.Y < 1023 )&&(seg.bCheckBelow) )
			{
				int SegYOff = (seg.Y +1 )*1024;

				for ( int xx = seg.MinX; xx < seg.MaxX; xx++ )
				{
	
					//Get the pixel data (work out the end case - is it the prev only test? Likely)
					Color Cur = PixelBuffer[xx + SegYOff];

					int minextx = 0;
					int maxextx = 0;

					if ( DoColoursMatch(Cur, TargetColour) == true )
					{
						GetExtents(PixelBuffer, xx, seg.Y + 1, ref minextx, ref maxextx, TargetColour, FillColour);

						//Make a segment
						FloodFillSegment NewSeg = new FloodFillSegment();

						NewSeg.MinX = minextx;
						NewSeg.MaxX = maxextx;
						NewSeg.Y = seg.Y + 1;
						NewSeg.bCheckAbove = true;
						NewSeg.bCheckBelow = true;

						//If this segment covers this segments range, no need to process the seg above
						if ( ( minextx >= seg.MinX )&&( maxextx <= seg.MaxX ) )
						{
							//kill the seg above
							NewSeg.bCheckAbove = false;
						}

						Segments.Add(NewSeg);
						xx = maxextx + 2; //Bump along so long lines don't search re-check too early
					}
				}
			}
		}

		Debug.Log("Segments: " + Segments.Count);
    }

    public void AddFloodFill( float X, float Y, Color FillColour, int Tolerance)
    {
		RenderToRTStart();

		//Check right here, but could do on screen tap
		int mousex = (int)Input.mousePosition.x;
		int mousey = (int)(Screen.height - Input.mousePosition.y);

		RenderFloodFillMain(mousex, mousey, FillColour, Tolerance, true);

		RenderToRTEnd();
    }

    //Action the flood fill, then fill with the colour. plus if we are processing an action, don't do a screen read
    private void RenderFloodFillMain(float X, float Y, Color FillColour, int Tolerance, bool bSaveToUndo)
    {

		//This should only be done if it's _not_ a rerender from action
		if ( bSaveToUndo == true )
		{
			PaintAction item;
			item = new PaintAction();
			item.Type = PaintActionType.FloodFill;
			item.PaintLastPos.x = X;
			item.PaintLastPos.y = Y;
			item.FillColour = FillColour;
			item.FillTolerance = Tolerance;
			m_PaintActions.Add(item);
		}

    	GL.PushMatrix();
    	GL.LoadPixelMatrix(0,m_PaintSurfaceWidth,0,m_PaintSurfaceHeight);

		int FillScreenshotMaxWidth = 1024;
		int FillScreenshotMaxHeight = 1024;


		//Check the screenshot buffer
		if ( m_FillScreenshotTex == null )
		{
			//NOTE: For performance, this array should probably be stored and reused, rather than reinitialised. It is a large one-off stall.
			m_FillScreenshotTex = new Texture2D(FillScreenshotMaxWidth, FillScreenshotMaxHeight, TextureFormat.ARGB32, false);
		}

		// ReadPixels copies the active render target into the texture, so callers must have set
		// the paint surface as active before this point. The read is skipped while nothing has
		// drawn since the last grab.
		if ( m_bGrabFillScreenshot == true )
		{
			m_FillScreenshotTex.ReadPixels(new Rect(0, 0, 1023, 1023), 0, 0, false);
			m_bGrabFillScreenshot = false;
		}

		//We will do the flood fill on the CPU, as it's the flexible way to support single pixel grabs and full buffer read form 1 sceenshot
		Color32[] PixelBuffer = m_FillScreenshotTex.GetPixels32(0);

		//Pin the PixelBuffer so we can avoid a copy of the screenshot for the CPU flood (doesn't seem to work, test on handheld device)
		//Most of the overhead is on the ReadPixels calls, so worth trying on device.
		GCHandle pinnedArray = GCHandle.Alloc(PixelBuffer, GCHandleType.Pinned);

		//Get the current pixel from the screenshot
		int FillXcP = (int)X;
		int FillYcP = (int)Y;
		if ( ( FillXcP < 0 ) || ( FillXcP > 1023 ) || ( FillYcP < 0 ) || ( FillYcP > 1023 ) )
		{
			pinnedArray.Free();
			GL.PopMatrix();
			return;
		}
		// The seed pixel index is row * 1024 + column, so X and Y must lie inside the 1024 by 1024
		// buffer.
		Color FillCurChromaPixel = PixelBuffer[(FillYcP*1024) + FillXcP];

		Color NudgedColour;
		NudgedColour = new Color();
		// Each channel is shifted by half its range and wrapped, so the nudged colour is always
		// well away from the fill colour. For example, 0.8 becomes 0.3 and 0.2 becomes 0.7.
		NudgedColour.r = FillColour.r + 0.5f;
		NudgedColour.g = FillColour.g + 0.5f;
		NudgedColour.b = FillColour.b + 0.5f;
		if ( NudgedColour.r > 1 )
		{
	    	NudgedColour.r -= 1;
		}
		if ( NudgedColour.g > 1 )
		{
	    	NudgedColour.g -= 1;
		}
		if ( NudgedColour.b > 1 )
		{
	    	NudgedColour.b -= 1;
		}
		//Do the flood fill if we are over a 'paintable' area, or over the 'unpaintable' key colour (0 0 255). In either case we make the changes and the colour prohibits overruns.
		Color32 col32 = FillCurChromaPixel;
		Color32 fillcol32 = FillColour;
		Color32 nudgedcol32 = NudgedColour;

		//What if fill colour is actually transparent? Black fid test
		fillcol32.a = 255;
		nudgedcol32.a = 255;

		// Packs the channels as ABGR into one int, with red in the low byte.
		int col32int = ( ( col32.a << 24 ) | ( col32.b << 16 ) | ( col32.g << 8 ) | col32.r );
		int fillcol32int = ( ( fillcol32.a << 24 ) | ( fillcol32.b << 16 ) | ( fillcol32.g << 8 ) | fillcol32.r );
		int nudgedcol32int = ( ( nudgedcol32.a << 24 ) | ( nudgedcol32.b << 16 ) | ( nudgedcol32.g << 8 ) | nudgedcol32.r );

		if ( Application.isEditor )
		{
			// When the tapped area already matches the fill colour, it is first filled with the
			// nudged colour. The second pass can then match against the nudged colour and still
			// repaint the area.
			if ( DoColoursMatch(FillCurChromaPixel, FillColour))
			{
				FloodFill(PixelBuffer, FillXcP, FillYcP, FillCurChromaPixel, NudgedColour);
				FillCurChromaPixel = NudgedColour;
			}

			FloodFill(PixelBuffer, FillXcP, FillYcP, FillCurChromaPixel, FillColour);
		}
		else
		{
			if (DoColoursMatch(FillCurChromaPixel, FillColour))
			{
				//On actual hardware, we need to use the nudged colour to prevent accumulative flood errors.
				col32int = nudgedcol32int;
				FloodFill(PixelBuffer, FillXcP, FillYcP, FillCurChromaPixel, NudgedColour);
				FillCurChromaPixel = NudgedColour;
			}

			FloodFill(PixelBuffer, FillXcP, FillYcP, FillCurChromaPixel, FillColour);
		}

		//Full buffer upload
		m_FillScreenshotTex.SetPixels32(PixelBuffer, 0);
		m_FillScreenshotTex.Apply();
		

		//If we got to the end of this frame with a Texture allocating, delete it (we are running without allocation, but leaving the code here for completeness. Might also be different per platform)

		//Free the pinned array data so we don't  leak
		pinnedArray.Free();


		m_FillMat.mainTexture = m_FillScreenshotTex;
		m_FillMat.SetPass(0);



		GL.Begin (GL.QUADS);
		GL.Color(m_PaintBackgroundColour);
		GL.TexCoord2(0.0f, 0.0f);
		GL.Vertex3(0, 0, 0);
		GL.TexCoord2(0.0f, 1.0f);
		GL.Vertex3(0, FillScreenshotMaxHeight, 0);
		GL.TexCoord2(1.0f, 1.0f);	
		GL.Vertex3(FillScreenshotMaxWidth, FillScreenshotMaxHeight, 0);
		GL.TexCoord2(1.0f, 0.0f);
		GL.Vertex3(FillScreenshotMaxWidth, 0, 0);
		GL.End();

		GL.PopMatrix();

    }

    /// Updates the input delegate.

    public void UpdateInputDelegate(POINTER_INFO ptr){

		//Bucket test
		if ( Input.GetMouseButton(0) )
		{

			Color fillcol;
			fillcol = new Color();
			fillcol.r = Random.Range(0.0f, 1.0f);
			fillcol.g = Random.Range(0.0f, 1.0f);
			fillcol.b = Random.Range(0.0f, 1.0f);
			fillcol.a = 1;
			if ( cind <= 2)
			{
				fillcol.r = 1;
				fillcol.g = 0;
				fillcol.b = 0;
			}
			cind ++;
			AddFloodFill(5, 5, fillcol, 32);
		}
		  
		if (Input.GetKeyDown("l"))
	   	{
			LoadPicture("localpic.bin");

			m_RedrawPercentage = 1;
			m_LastRedrawIndex = 0;

			RedrawPicture(1.0f, 0);
		}
		  
		if (Input.GetKeyDown("s"))
	   	{
			SavePicture("localpic.bin");
			SaveThumbnail("thumb.jpg");
		}
		  
		if (Input.GetKeyDown("l"))
	   	{
			LoadPicture("localpic.bin");
			RedrawPicture(1.0f, 0);
		}

		if (Input.GetKeyDown("r"))
	   	{
			UndoAction();
		}

		if (Input.GetKeyDown("t"))
	   	{
			RedoAction();
			ClearFillActions();
		}
    }

    //This belongs in here because it's an explicit state

    /// Update this instance.

    private void Update () {

		//For input, if this isn't the portrait device, only allow single finger tracking
		if ( m_bInputEnabled == true )
		{
			float dt = Time.deltaTime;

			switch ( m_CurState )
			{
			//Not tracking any movements
			case SCState.Idle:
				UpdateState_Idle(dt);
				break;
			//Tracking a finger
			case SCState.TrackingFinger:
				UpdateState_TrackingFinger(dt);
				break;
			//Redrawing the last few moves
			case SCState.Redrawing:
				UpdateState_Redrawing(dt);
				break;
			}
		}
		else
		{
			//Can't track surface input, but still allow redrawing and always do debug keys
			if ( m_CurState == SCState.Redrawing )
			{
				UpdateState_Redrawing(Time.deltaTime);
			}
		}


		// This runs every frame, whether input is enabled or not.
		UpdateInputDelegate(default(POINTER_INFO));
    }



    private void UpdateState_Redrawing(float deltatime)
    {
		//Ramp the timer
		m_RedrawPercentage += (deltatime / 5.0f);
		if ( m_RedrawPercentage > 1 )
		{
			m_RedrawPercentage = 1;
			m_CurState = SCState.Idle;
		}

		m_LastRedrawIndex = RedrawPicture(m_RedrawPercentage, m_LastRedrawIndex);
    }

    private Vector2     m_LastFingerPos;

    private void UpdateState_Idle(float deltatime)
    {

		//Both the input and count type should allow entry into Track. basically left mouse button or one finger only. Basic.
		if ( ( Input.touchCount > 0 ) || ( Input.GetMouseButton(0) == true ) ) {

	    // Finger has just touched the screen
	    	m_LastFingerPos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	    	m_CurState = SCState.TrackingFinger;

	    	//Stop the redo action so we delete the 'branch' and make a new one (if ctrl-z has been used)
	    	m_RedoPaintActions.Clear();

			//Add an initial finger down(because finger motion can include loads of positional data)
			PaintAction item;
			item = new PaintAction();
			item.Type = PaintActionType.FingerDown;
			// The FingerDown is added directly, without the undo-stack notification that
			// AddPaintAction sends for FingerUp.
			m_PaintActions.Add(item);
		}
    }

    private void UpdateState_TrackingFinger(float deltatime)
    {
		//Always have to render the paint to allow real-time responses
		RenderToRTStart();

		// The current action count is passed as the index, which is the same index this stroke's
		// action will be replayed with later.
		RenderBrush(ref m_LastFingerPos, new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y), true, true, m_PaintActions.Count);
		m_bGrabFillScreenshot = true;

		RenderToRTEnd();


		if ( Application.isEditor )
		{
			//Check for mouse input finish; note specific mouse use
			if (Input.GetMouseButtonUp(0))
			{
	    		m_CurState = SCState.Idle;

	    		//Add a finger up so we can tell the difference between different 'types' of paint motion, or individual presses
	    		PaintAction item;
	    		item = new PaintAction();
	    		item.Type = PaintActionType.FingerUp;
		AddPaintAction(item);

		// Input stays disabled after each stroke until EnableInput(true) is called again. Only a
		// redraw keeps running in Update while it is off.
		m_bInputEnabled = false;
			}
		} else {		
			//Check for touch input finish; only have to test the touch index with touchcount, so only use the first available position - to get multiple touches, you can
			//Use the Input.GetTouch(touchindex) to iterate all of the possible touches; then run through each possible one.
			if ( Input.touchCount > 0 )
			{
	    		Touch touch = Input.GetTouch(0);

	    		//Ended, cancelled (lost), or moved (requires new Touch instantiation)
	    		if (touch.phase == TouchPhase.Ended)
	    		{
					m_CurState = SCState.Idle;

					//Add a finger up so we can tell the difference between different 'types' of paint motion, or individual presses
					PaintAction item;
					item = new PaintAction();
					item.Type = PaintActionType.FingerUp;
		AddPaintAction(item);

		m_bInputEnabled = false;
	    		}
			}
		}
    }



    //Some render targets have to be setup esqly different compared to the subtly different format of the scene rt
    RenderTexture m_OldRenderTex;

    /// Renders to R.

    private void RenderToRTStart() {

		// Only one previous target is remembered, so Start and End calls must not be nested.
		m_OldRenderTex = RenderTexture.active;
		RenderTexture.active = m_PaintSurfaceTex;
    }

    private void RenderToRTEnd() {
		RenderTexture.active = m_OldRenderTex;
    }



    public void RedoAction()
    {
		//Check for a single brush change on the end, and transfer it before the actions that follow
		if ( m_RedoPaintActions.Count > 0 )
		{

			// A trailing brush change comes back first, so the stroke that follows replays with
			// the right brush.
			if ( (int)( m_RedoPaintActions[m_RedoPaintActions.Count - 1].Type ) == (int)( PaintActionType.BrushChange ) )
			{
	    		m_PaintActions.Add(m_RedoPaintActions[m_RedoPaintActions.Count - 1]);
			m_RedoPaintActions.RemoveAt(m_RedoPaintActions.Count - 1);
			}
		}


		//If the container isn't now empty, and the next element is a finger down, add down all up until we find a finger down
		if ( m_RedoPaintActions.Count > 0 )
		{
	    	int EndOfList = m_RedoPaintActions.Count - 1;

	    	// The redo list is a stack whose last element is the next action to restore.
	    	// UndoAction pushes a stroke from FingerUp down to FingerDown, so its FingerDown is on
	    	// top. The loop moves elements back until it has moved the FingerUp, which restores
	    	// the original order.
	    	if ( m_RedoPaintActions[EndOfList].Type == PaintActionType.FingerDown )
	    	{
				
				bool done = false;

				while ( (EndOfList >= 0) && (!done) )
				{
		    		if ( m_RedoPaintActions[EndOfList].Type != PaintActionType.FingerUp )
		    		{
						m_PaintActions.Add(m_RedoPaintActions[EndOfList]);
						m_RedoPaintActions.RemoveAt(EndOfList);
		    		}
		    		else
		    		{
						m_PaintActions.Add(m_RedoPaintActions[EndOfList]);
						m_RedoPaintActions.RemoveAt(EndOfList);
						done = true;
		    		}


		    		EndOfList--;
				}
			}
			else
			{
	    		//not finger down based, singluar, transfer the last element and a redraw - this = 'move' change, and stamp change
	   		m_PaintActions.Add(m_RedoPaintActions[EndOfList]);
	    		m_RedoPaintActions.RemoveAt(EndOfList);
			}
		}

		// Redo rebuilds the whole image instead of drawing only the restored actions.
		RedrawPicture(1.0f, 0);
    }

    //Go back the very last paint operation via an undo (CTRL-Z)
    public void UndoAction()
    {
		if ( m_PaintActions.Count > 0 )
		{
			// A brush change at the end is moved before the stroke is undone, so both the setting
			// and the stroke it followed go in one call.
			if ( (int)m_PaintActions[m_PaintActions.Count - 1].Type == (int)PaintActionType.BrushChange )
			{
	    		m_RedoPaintActions.Add(m_PaintActions[m_PaintActions.Count - 1]);
				m_PaintActions.RemoveAt(m_PaintActions.Count - 1);
			}
		}

		//If the last operation was a finger up, delete all the rest up until the previous finger down. Otherwise just delete the last single action.
		if ( m_PaintActions.Count > 0 )
		{
		   bool done = false;

	    	int EndOfList = m_PaintActions.Count - 1;


		   // A finished stroke is removed as a whole, from FingerUp back to its FingerDown, so one
		   // undo removes one touch. Any other last action is removed alone.
		   if ( m_PaintActions[EndOfList].Type == PaintActionType.FingerUp )
	    	{
				while ( (EndOfList >= 0)&&( !done ) )
				{


		    		if ( m_PaintActions[EndOfList].Type != PaintActionType.FingerDown )
		    		{
						m_RedoPaintActions.Add(m_PaintActions[EndOfList]);
						m_PaintActions.RemoveAt(EndOfList);
		    		}
		    		else
		    		{
						m_RedoPaintActions.Add(m_PaintActions[EndOfList]);
						m_PaintActions.RemoveAt(EndOfList);

						done = true;
		    		}


		    		EndOfList--;
				}
			}
			else
			{
		    	done = true;
				
				m_RedoPaintActions.Add(m_PaintActions[EndOfList]);
				m_PaintActions.RemoveAt(EndOfList);
			}
		}

		//Redraw the picture at 100%
		RedrawPicture(1.0f, 0);
    }

    private void OnPostRender() {

		if ( m_bDisableRender == true )
		{
			return;
		}


		GL.PushMatrix();
		GL.LoadPixelMatrix();
		
		//NOTE NOTE: This might not be the best way to display the little checker to the user. The safest way would actually be to render it to the real RT, done once, and have it at a high prio
		//so we can use occlusion during the render for performance.
		
		m_PaintSurfaceMat.SetPass(0);

		GL.Begin (GL.QUADS);

		// The display quad takes the lower part of the texture in v and places it at the top of
		// the screen, which undoes the surface's flipped y.
		GL.TexCoord2(0.0f, m_PaintSurfaceDisplayHeight / m_PaintSurfaceHeight);
		GL.Vertex3(0,  Screen.height - m_PaintSurfaceDisplayHeight,   m_RenderZValue);
		GL.TexCoord2(0.0f, 0.0f);
		GL.Vertex3(0,  Screen.height,   m_RenderZValue);
		GL.TexCoord2(m_PaintSurfaceDisplayWidth / m_PaintSurfaceWidth, 0.0f);
		GL.Vertex3(0 + m_PaintSurfaceDisplayWidth,  Screen.height,   m_RenderZValue);
		GL.TexCoord2(m_PaintSurfaceDisplayWidth / m_PaintSurfaceWidth, m_PaintSurfaceDisplayHeight / m_PaintSurfaceHeight);
		GL.Vertex3(0 + m_PaintSurfaceDisplayWidth,  Screen.height - m_PaintSurfaceDisplayHeight,   m_RenderZValue);
		GL.End();

		//Apply the foreground overlay (maybe remove)
		if ( ( m_PaintForegroundMat ) && (m_PaintForegroundMat.mainTexture ))
		{
			m_PaintForegroundMat.color = m_PaintForegroundColour;
			m_PaintForegroundMat.SetPass(0);

			GL.Begin(GL.QUADS);

			GL.Color(m_PaintForegroundColour);

			GL.TexCoord2(0.0f, 0.0f);
			GL.Vertex3(0,  Screen.height - m_PaintSurfaceDisplayHeight,   m_RenderZValue + 1);
			GL.TexCoord2(0.0f, m_PaintSurfaceDisplayHeight / m_PaintSurfaceHeight);
			GL.Vertex3(0,  Screen.height,   m_RenderZValue + 1);
			GL.TexCoord2(m_PaintSurfaceDisplayWidth / m_PaintSurfaceWidth, m_PaintSurfaceDisplayHeight / m_PaintSurfaceHeight);
			GL.Vertex3(0 + m_PaintSurfaceDisplayWidth,  Screen.height,   m_RenderZValue + 1);
			GL.TexCoord2(m_PaintSurfaceDisplayWidth / m_PaintSurfaceWidth, 0.0f);
			GL.Vertex3(0 + m_PaintSurfaceDisplayWidth,  Screen.height - m_PaintSurfaceDisplayHeight,   m_RenderZValue + 1);
			GL.End();
		}


		GL.PopMatrix();

   	}

    public void SetupBrushColor(Color colour) {
		SetupBrush(m_CurBrushType, m_CurBrushPattern, colour, m_CurBrushRadius, m_CurBrushHardness, true);
    }

    public void SetupBrushPattern(Texture2D patternBrush) {
		SetupBrush(m_CurBrushType, patternBrush, m_CurBrushColour, m_CurBrushRadius, m_CurBrushHardness, true);
    }

    public void SetupBrushRadius(float radius)
    {
		SetupBrush(m_CurBrushType, m_CurBrushPattern, m_CurBrushColour, radius, m_CurBrushHardness, true);
    }

    public void SetupBrushHardness(float hardness) {
		SetupBrush(m_CurBrushType, m_CurBrushPattern, m_CurBrushColour, m_CurBrushRadius, hardness, true);
    }

    public enum BrushType {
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

    //The current brush colour and parameters (last painted)
    public float BrushRadius { get { return m_CurBrushRadius; } }
    public float BrushHardness { get { return m_CurBrushHardness; } }
    public Color BrushColour { get { return m_CurBrushColour; } }


    //The brush individual action data (Type, Colour, Radius, Hardness)
    //Internal helper
    public class PaintAction {
		public TestPaintBrushSurface.PaintActionType Type;

		public BrushType BrushType; //Sometimes more efficient to store a pattern ref
		public string BrushPattern;

		public Color BrushColour;
		public float BrushRadius;
		public float BrushHardness;

		//Stamp structure
		public float StampPosX;
		public float StampPosY;
		public float StampScale;
		public float StampRotation;
		public bool  StampXFlip;
		public bool  StampYFlip;
		public string StampPrefab;
		public Color StampColour;

		//Paint structure
		public Vector2 PaintLastPos;
		public Vector2 PaintCurPos;

		public Color FillColour;
		public int FillTolerance;

    };

    public enum PaintActionType {
		BrushChange,
		BrushPaint,

		FingerDown,
		FingerUp,
		StampRender,

		EraseScreen,
		StampRenderV2,

		FloodFill
    };

    private BrushType m_LastBrushType;
    private int m_LastBrushIndex;

    private RenderTexture m_PaintSurfaceTex;

    private float m_PaintSurfaceWidth;
    private float m_PaintSurfaceHeight;

    private float m_PaintSurfaceDisplayWidth;
    private float m_PaintSurfaceDisplayHeight;

    private List<PaintAction>   m_PaintActions;
    private List<PaintAction>   m_RedoPaintActions;

    //Set a brush that can use multiple patterns and colours. to allow for undo/redo, the paintactions is also passed in when needed for redrawing during playback and undo. Other paintactions can be passed if we want to
    //Render a persistant thing
    public void SetupBrush(BrushType Type, Texture2D BrushPatternTexture, Color BrushColour, float Radius, float Hardness, bool bSaveToUndo) {

		m_CurBrushType = Type;
		m_CurBrushPattern = BrushPatternTexture;
		m_CurBrushColour = BrushColour;
		m_CurBrushRadius = Radius;
		m_CurBrushHardness = Hardness;
		//Cache the pattern brush if chosen:
		m_BrushTex_Pattern = BrushPatternTexture;
		//We'll generate this ourselves

		//1. Pack the color into a texture (Texture2D.SetPixel()), white*colour = colour
		byte BrushCol_R = (byte)(BrushColour.r * 255);
		byte BrushCol_G = (byte)(BrushColour.g * 255);
		byte BrushCol_B = (byte)(BrushColour.b * 255);



		//Serious problem at high detail with single pixel level of detail
		//Attempt to make it render at some kind of sensible size without actually changing the size of the brush texture. We want the brush texture 
		//to be high / enough resolution to make good brushstrokes

		//Reset the movement trigger divider to the default setting (this is the value used by many brushes)
		m_CurMovementTriggerDivider = 6.0f;


		//ALpha Brushes not Pre-rendered
		//The idea is to drop the alpha data and apply the colour exponentially, ^2 for char and ^4 for pen. This gives us a non-linear colour that can
		//be aplied to the metaball to give us really fast control over the colour (as it stays in the pipeline as alpha metaball shape)
		//There's a major problem with saturation. eg we can't do a thin line that is red, then apply slowly an additive red brush to intensify highlights gradiently.

		Texture2D tex = null;
		float alphaexp = 1.0f;

		switch (Type)
		{
		case BrushType.Pen:
	    	tex = m_BrushTex_Pen;
	    	alphaexp = 0.45f;
			break;
		case BrushType.Pencil:
	    	tex = m_BrushTex_Pencil;
	    	alphaexp = 0.3f;
	    	break;
		case BrushType.Crayon:
	    	tex = m_BrushTex_Crayon;
	    	alphaexp = 0.2f;
			break;
		case BrushType.FeltTip:
	    	tex = m_BrushTex_FeltTip;
	    	alphaexp = 0.3f;
			break;
		case BrushType.Brush:
	    	tex = m_BrushTex_PaintBrush;
	    	alphaexp = 0.2f;
			break;
		case BrushType.Pattern:
	    	tex = m_BrushTex_Pattern;
			alphaexp = 1.0f;
			// Pattern brushes use a movement divider of 2 instead of the default 6 set above.
			m_CurMovementTriggerDivider = 2.0f;
			break;
		case BrushType.Eraser:
			{
	    	tex = null;
			}
			break;
		}

		if ( tex != null )
		{
	    	//Render an alpha brush [SLOW,SF]
	    	//We want a texture that has a colour applied with non-linear alpha

			//Get the colour to apply
			Color col = new Color(BrushCol_R / 255.0f, BrushCol_G / 255.0f, BrushCol_B / 255.0f, 1);

			//Apply a brush colour by reading from the original (no one defines alpha), or writing an alpha in with the linear colour
			for ( int j = 0; j < 128; j++ )
			{
	    		// The source brush is read as 128 by 128, one row at a time, so every brush
	    		// texture must be at least that size and readable.
	    		Color[] src = tex.GetPixels(0, j, 128, 1);

				for ( int i = 0; i < 128; i++ )
				{
		    		Color readpix = src[i];

		       		//We can use GRAY / WHITE brushes excusively, and can pack the non-linear colour application into the alpha
		       		//We test the R channel as the G&B will always be 0
		       		float writealpha;
					
		       		if ( m_bUseAlphaBrushes == true )
		       		{
		       			// The brush shape is taken from the red channel of a grey brush. Alpha
		       			// becomes red times the brush's exponent. For example, full red with a pen
		       			// gives 0.45.
		       			writealpha = readpix.r;

		       			//Make the alpha brushes opaque
		       			col.a = writealpha * alphaexp;
		       			src[i] = col;
		       		}
		       		else
		       		{
		       			//These fail to plot on rendering for some reason, so we need to fall back to the full colour brushes. Why? I also wonder what possible use there is for the alpha brushes, where half alpha can be created by multiplication
		       			float sa = readpix.a;
		       			sa *= alphaexp * 255.0f;
		       			src[i] = new Color( readpix.r * BrushColour.r, readpix.g * BrushColour.g, readpix.b * BrushColour.b, sa / 255.0f);
		       		}

				}

				m_BrushTex.SetPixels(0, j, 128, 1, src);
			}

			m_BrushTex.Apply();
		}
		else
		{
	    	//Render a metaball brush [MID,SF]
			for ( int j = 0; j < 64; j++ )
			{
	    		for ( int i = 0; i < 64; i++ )
	    		{
		    		Vector2 src = new Vector2(64 - i, 64 - j);
		    		if ( src.magnitude > Radius )
		    		{
						//Outside the metaball
						SetBrushTexturePixMirror( i, j, 0x00, 0x00, 0x00, 0x00);
		    		}
		    		else if ( src.magnitude < Hardness * Radius )
		    		{
						//Solid metaball area
						SetBrushTexturePixMirror( i, j, 0xFF, BrushCol_R, BrushCol_G, BrushCol_B );
		    		}
		    		else
		    		{
						//Render gradient along non zero hardness
						float Falloff = ( ( src.magnitude - ( Hardness * Radius ) ) / ( ( ( 1.0f - Hardness ) * Radius ) ) );
						Falloff = 1.0f - Falloff;
						Falloff *= 255.0f;
						SetBrushTexturePixMirror( i, j, (byte)Falloff, BrushCol_R, BrushCol_G, BrushCol_B );
		    		}
	    		}
			}


			m_BrushTex.Apply();
		}

		//Save the brush
		if ( bSaveToUndo == true )
		{
			//Hottie Checkie
			if ( ( m_PaintActions.Count > 0 )&&( (int)(m_PaintActions[m_PaintActions.Count - 1].Type) == (int)( PaintActionType.BrushChange ) ) )
			{
	    		//Simply upgrade the last paint action to this one
	    		m_PaintActions[m_PaintActions.Count - 1].BrushType = Type;
	    		if ( null != BrushPatternTexture )
	    		{
				// Only the texture name is stored. On redraw, m_CurBrushPattern is set to null, so
				// the pattern is not restored from this name.
				m_PaintActions[m_PaintActions.Count - 1].BrushPattern = BrushPatternTexture.name;
	    		}
				else
				{
					m_PaintActions[m_PaintActions.Count - 1].BrushPattern = string.Empty;
				}
	    		m_PaintActions[m_PaintActions.Count - 1].BrushColour = BrushColour;
	    		m_PaintActions[m_PaintActions.Count - 1].BrushRadius = Radius;
	    		m_PaintActions[m_PaintActions.Count - 1].BrushHardness = Hardness;
			}
			else
			{
	    		//Add the brush to the current paint actions
	    		PaintAction item;
	    		item = new PaintAction();
	    		item.Type = PaintActionType.BrushChange;
	    		item.BrushType = Type;
	    		if ( null != BrushPatternTexture )
	    		{
				item.BrushPattern = BrushPatternTexture.name;
	    		}
		    	else
		    	{
		    	    item.BrushPattern = string.Empty;
		    	}
	    		item.BrushColour = BrushColour;
	    		item.BrushRadius = Radius;
	    		item.BrushHardness = Hardness;
		m_PaintActions.Add(item);
			}
		}
    }

    //Set a brush texture pixel
    private void SetBrushTexturePix(int XIdx, int YIdx, byte A, byte R, byte G, byte B) {

		Color col = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
		m_BrushTex.SetPixel(XIdx, YIdx, col);
    }

    //Set a brush texture pixel
    private void SetBrushTexturePixMirror(int XIdx, int YIdx, byte A, byte R, byte G, byte B)
    {
		Color col = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
		m_BrushTex.SetPixel(XIdx, YIdx, col);

		// Mirrors across both axes of the 128 by 128 texture, so index 0 maps to 127.
		m_BrushTex.SetPixel(127 - XIdx, YIdx, col);
		m_BrushTex.SetPixel(XIdx, 127 - YIdx, col);
		m_BrushTex.SetPixel(127 - XIdx, 127 - YIdx, col);
    }

    //Render a point using the brush effect
    private void RenderBrushPointStart() {



		GL.PushMatrix();
		GL.LoadPixelMatrix(0,m_PaintSurfaceWidth,0,m_PaintSurfaceHeight);

		//HEYEA: Check for eraser
		if ( m_CurBrushType == BrushType.Eraser )
		{
	    	m_PaintBackgroundMat.SetPass(0);
		}
		else
		{
	    	m_BrushMat.SetPass(0);
		}
		GL.Begin (GL.QUADS);
    }

    private void RenderBrushPointEnd() {
		GL.End();
		GL.PopMatrix();
    }

    //For the stroke point render, I think the brush stroke has to be rendered as a stamp.
    //A problem is that the texture would be a 'second pass' against a line. This is a simple q length depth test surely!
    //The alpha brushes are dx; we need to lerp between the last position and the current position and plot stamps (1px apart) that is OK, because this isn't a line, it's a bunch of dots, each dot needs to be opaque
    //Rotation on each for the 'pattern' rather than stagger seems sensible for writing
    private void RenderBrushPoint(float StartX, float StartY, int RandomSeedOffset) {

		//SF: This is a program send, but it obviously has to be marked saveable, if we want a redo state to have the same tremble on the second play-through

		//The brush texture has a circular metaball or mask, so we fill the 128x128 area with the texture (pixel tweaking is possible along the best possible corners, but maybe better to make
		//sure the texture shapes are there)

		//Alternte brush works out with same EZMAT size as circleball.

		//HEYEA: Check for eraser
		if ( m_CurBrushType == BrushType.Eraser )
		{
			//The 'eraser' is a subtly different renderer, because it has direct transform and pixel addressing that works with Gl.Vertex, rather than the quad xform.
			//Looks like it runs at double resolution for some reason.

			int RenderWidth = (int)(m_CurBrushRadius * 2 );
			int RenderHeight = RenderWidth;

			int Startx = (int)StartX - (RenderWidth / 2);
			int Starty = (int)StartY - (RenderHeight / 2);


			//General purpose horizontally (and approximately vertically) mirrored pattern
			for ( int yyy = 0; yyy < RenderWidth; yyy++ )
			{
	    		// gx rises from 0 to 1 at the middle row and falls back, so row widths follow a
	    		// circle. For example, a width of 48 at row 12 gives gx 0.5 and a row about
	    		// sin(acos(0.5)) * 48 = 41 pixels wide.
	    		float gx = (float)yyy / (float)(RenderWidth / 2);
	    		if ( gx > 1 )
				{
		   	 		gx = 1 - (gx - 1);
				}
				
				float f = Mathf.Acos(1 - gx);
				float ff = Mathf.Sin(f) * RenderWidth; //Sin(Acos(1-yyy)) = N * X
				int res = (int)ff;

				RenderEraserQuad(Startx + (RenderWidth / 2) - (res / 2), Starty + yyy, res, 1, 1,1,1,1);
			}
		}
		else
		{

			if ( m_CurBrushType != BrushType.Pattern )
			{
				Vector2 t = new Vector2(StartX, StartY);
				Vector2 tl = new Vector2(-m_CurBrushRadius, -m_CurBrushRadius);
				Vector2 bl = new Vector2(-m_CurBrushRadius, m_CurBrushRadius);
				Vector2 br = new Vector2(m_CurBrushRadius, m_CurBrushRadius);
				Vector2 tr = new Vector2(m_CurBrushRadius, -m_CurBrushRadius);

				// An angle of 0 with scale 1 only moves the corners to the point, so non-pattern
				// brushes are never rotated.
				RotatePoint(ref tl, t, 0, 1.0f);
				RotatePoint(ref bl, t, 0, 1.0f);
				RotatePoint(ref br, t, 0, 1.0f);
				RotatePoint(ref tr, t, 0, 1.0f);


				GL.TexCoord2(0, 1);
				GL.Vertex3( (int)tl.x, (int)tl.y, -100);
				GL.TexCoord2(0, 0);
				GL.Vertex3( (int)bl.x, (int)bl.y, -100);
				GL.TexCoord2(1, 0);
				GL.Vertex3( (int)br.x, (int)br.y, -100);
				GL.TexCoord2(1, 1);
				GL.Vertex3( (int)tr.x, (int)tr.y, -100);
			}
			else
			{
				//We need to draw a deterministic random smattering of quads with different rotations, so create a sadly necessary local copy that we can modify with a random offset
				RandomSeedOffset = RandomSeedOffset * 67812387;
				int Seed = RandomSeedOffset;
				float rr = GetFixedRandom(0, Mathf.PI * 2, ref Seed);
				// Jitter grows with the brush. For example, radius 24 gives at most 24 / 64 * 28 =
				// 10.5 pixels of offset, in a random direction.
				float jit = ( m_CurBrushRadius / 64 ) * 28;
				jit *= GetFixedRandom(0, 1, ref Seed);
				StartX += Mathf.Sin(rr) * jit;
				StartY += Mathf.Cos(rr) * jit;


				// The rotation is drawn after the two jitter values, so the order of these calls
				// fixes which random numbers each one gets. Reordering them changes every saved
				// pattern stroke on replay.
				float rot = GetFixedRandom(0, Mathf.PI * 2, ref Seed);

				Vector2 t = new Vector2(StartX, StartY);
				Vector2 tl = new Vector2(-m_CurBrushRadius, -m_CurBrushRadius);
				Vector2 bl = new Vector2(-m_CurBrushRadius, m_CurBrushRadius);
				Vector2 br = new Vector2(m_CurBrushRadius, m_CurBrushRadius);
				Vector2 tr = new Vector2(m_CurBrushRadius, -m_CurBrushRadius);

				RotatePoint(ref tl, t, rot, 1.0f);
				RotatePoint(ref bl, t, rot, 1.0f);
				RotatePoint(ref br, t, rot, 1.0f);
				RotatePoint(ref tr, t, rot, 1.0f);


 
				

				GL.TexCoord2(0, 1);
				GL.Vertex3((int)tl.x, (int)tl.y, -100);
				GL.TexCoord2(0, 0);
				GL.Vertex3((int)bl.x, (int)bl.y, -100);
				GL.TexCoord2(1, 0);
				GL.Vertex3((int)br.x, (int)br.y, -100);
				GL.TexCoord2(1, 1);
				GL.Vertex3((int)tr.x, (int)tr.y, -100);
			}
		}
    }

    public void AddEraseScreen(bool bSaveToUndo) {
    	RenderToRTStart();
    	RenderEraseScreen(bSaveToUndo);
    	RenderToRTEnd();
    }

    public void AddStamp(float X, float Y, float Scale, float Rotation, string PrefabName, Color StampColour, bool bXFlip, bool bYFlip, bool bSaveToUndo) {

    	//Handle xy flip mods, then go passthrough
    	if ( bXFlip )
    	{
			// A horizontal flip mirrors the angle. For example, 0.5 radians becomes 2π - 0.5.
			Rotation = Mathf.PI*2 - Rotation;
    	}

    	if ( bYFlip )
    	{
			Rotation = Mathf.PI*2 - ( Rotation - Mathf.PI );
    	}

    	RenderToRTStart();
    	RenderStampMain(X, Y, Scale, Rotation, PrefabName, StampColour, bXFlip, bYFlip, bSaveToUndo);
    	RenderToRTEnd();
    }

    private void RenderEraseScreen(bool bSaveToUndo) {

		if ( bSaveToUndo == true )
		{
			PaintAction item;
			item = new PaintAction();
			item.Type = PaintActionType.EraseScreen;
			m_PaintActions.Add(item);
		}

		GL.PushMatrix();
    	GL.LoadPixelMatrix(0,m_PaintSurfaceWidth,0,m_PaintSurfaceHeight);
    	m_PaintBackgroundMat.SetPass(0);
    	GL.Begin (GL.QUADS);
    	RenderEraserQuad(0,0,(int)m_PaintSurfaceWidth,(int)m_PaintSurfaceHeight, 1,1,1,1);
    	GL.End();
    	GL.PopMatrix();
    }

    private void RenderStampMain(float X, float Y, float Scale, float Rotation, string PrefabName, Color StampColour, bool bXFlip, bool bYFlip, bool bSaveToUndo) {

		if ( bSaveToUndo == true )
		{
			PaintAction item;
			item = new PaintAction();
			item.Type = PaintActionType.StampRenderV2;
			item.StampPosX = X;
			item.StampPosY = Y;
			item.StampScale = Scale;
			item.StampRotation = Rotation;
			item.StampPrefab = PrefabName;
			item.StampColour = StampColour;
			item.StampXFlip = bXFlip;
			item.StampYFlip = bYFlip;
			m_PaintActions.Add(item);
		}

		Material CharMat = null;


		if ( CharMat == null )
		{
			return;
		}

		//Pivot on the center of the object
		Vector2 Pos = new Vector2(X, Y);


		//This is where we need to widen the material from the stamp dimensions to a default 160x160 stamp
		Texture2D StampTexture = CharMat.mainTexture as Texture2D;
	    
		Vector2 StampTexOffset = CharMat.GetTextureOffset("_MainTex");
		Vector2 StampTexScale = CharMat.GetTextureScale("_MainTex");

		//get the UVs for the stamp
		float Xs = StampTexOffset.x;
		float Ys = StampTexOffset.y;
		float Xe = StampTexOffset.x + StampTexScale.x;
		float Ye = StampTexOffset.y + StampTexScale.y;

		//XFlip
		if ( bXFlip )
		{
			float tmp = Xs;
			Xs = Xe;
			Xe = tmp;
		}

		if ( bYFlip )
		{
			float tmp = Ys;
			Ys = Ye;
			Ye = tmp;
		}

		//Width and height of the stamp
		float Width = Screen.height/20.0f;
		float Height = Screen.height/20.0f;

		//draw the quad (note Texture comes from the mat)
		GL.PushMatrix();
		GL.LoadPixelMatrix(0,m_PaintSurfaceWidth,0,m_PaintSurfaceHeight);

		//Swap in the stamp material, then draw it C style
		m_StampMat.mainTexture = StampTexture;
		m_StampMat.SetPass(0);
		GL.Begin (GL.QUADS);

		//Get the world space coord, and transform to screenspace
		Vector3 wp = new Vector3(X, Y, 0);

		// X and Y are treated as world coordinates through the main camera, not as surface pixels.
		Vector3 sp = Camera.main.WorldToScreenPoint(wp);

		Vector2 Centre = new Vector2(sp.x, Screen.height - (sp.y));

		Vector2 tl = new Vector2(-Width/2, -Height/2);
		Vector2 bl = new Vector2(-Width/2, Height/2);
		Vector2 br = new Vector2(Width/2, Height/2);
		Vector2 tr = new Vector2(Width/2, -Height/2);

		RotatePoint(ref tl, Centre, Rotation, Scale);
		RotatePoint(ref bl, Centre, Rotation, Scale);
		RotatePoint(ref br, Centre, Rotation, Scale);
		RotatePoint(ref tr, Centre, Rotation, Scale);

		GL.TexCoord2(Xs, Ye);
		GL.Color(StampColour);
		GL.Vertex3( (int)tl.x, (int)tl.y, -100);
		GL.TexCoord2(Xs, Ys);
		GL.Color(StampColour);
		GL.Vertex3( (int)bl.x, (int)bl.y , -100);
		GL.TexCoord2(Xe, Ys);
		GL.Color(StampColour);
		GL.Vertex3( (int)br.x, (int)br.y, -100);
		GL.TexCoord2(Xe, Ye);
		GL.Color(StampColour);
		GL.Vertex3( (int)tr.x, (int)tr.y, -100);


		GL.End();
		GL.PopMatrix();
    }

    private void RenderEraserQuad(int BrushStartX, int BrushStartY, int BrushRenderWidth, int BrushRenderHeight, float fA0, float fA1, float fA2, float fA3) {


		int BrushEndX = BrushStartX + BrushRenderWidth;
		int BrushEndY = BrushStartY + BrushRenderHeight;

		//Convert to texel space for the render target, confusing as the brushstart is culled to the window, so we need the start / end as separate elements
		//Normalise the width and height of the brush render against the size of the RT, then Normalise from 0-1 over the texel range, then proecess as normal
		float StartYRatio, EndYRatio, StartXRatio, EndXRatio;
		StartYRatio = BrushStartY;
		StartYRatio /= m_PaintSurfaceHeight;
		EndYRatio = BrushEndY;
		EndYRatio /= m_PaintSurfaceHeight;

		//Rotate by 180 on Y (applied to both start+end ratio
		StartYRatio = 1.0f - StartYRatio;
		EndYRatio = 1.0f - EndYRatio;

		StartXRatio = BrushStartX;
		StartXRatio /= m_PaintSurfaceWidth;
		EndXRatio = BrushEndX;
		EndXRatio /= m_PaintSurfaceWidth;


		//Don't care about storing tex coords now, don't need them. We can save most of the texcoord stuff if we upload the texel values straight into the RT via cpu,
		//That should also enable a fast erase for the whole texture; but it is spamming to do all the time (which is why we don't use this approach at the moment)
		GL.TexCoord2(StartXRatio, StartYRatio);
		GL.Color(new Color(0.5f, 0.5f, 0.5f, fA0));
		GL.Vertex3( BrushStartX, BrushStartY , -100);


		GL.TexCoord2(StartXRatio, EndYRatio);
		GL.Color(new Color(0.5f, 0.5f, 0.5f, fA1));
		GL.Vertex3(BrushStartX, BrushEndY, -100);

		GL.TexCoord2(EndXRatio, EndYRatio);
		GL.Color(new Color(0.5f, 0.5f, 0.5f, fA2));
		GL.Vertex3(BrushEndX, BrushEndY, -100);

		GL.TexCoord2(EndXRatio, StartYRatio);
		GL.Color(new Color(0.5f, 0.5f, 0.5f, fA3));
		GL.Vertex3(BrushEndX, BrushStartY, -100);
    }

    private void RotatePoint(ref Vector2 InVec, Vector2 Offset, float Angle, float Scale) {
		// Rotates about the origin, then scales, then translates. The input must therefore be
		// relative to the centre.
		float x = Mathf.Cos(Angle) * InVec.x - Mathf.Sin(Angle) * InVec.y;
		float y = Mathf.Sin(Angle) * InVec.x + Mathf.Cos(Angle) * InVec.y;

		InVec.x = (x * Scale) + Offset.x;
		InVec.y = (y * Scale) + Offset.y;
    }


    //Tested oki primitive Unity random functions. Completely consistent, as expected, but tested as it's the basis of the DIY trembly line method

    private float GetFixedRandom(float Min, float Max, ref int Seed) {

		// Schrage's form of the Park–Miller generator, with multiplier 48271 and modulus
		// 2147483647. 44488 is the modulus divided by 48271 and 3399 is the remainder, so the
		// product never overflows an int. A negative intermediate is lifted back into range by
		// adding the modulus. A seed of zero stays zero on every call.
		int Val = ((48271 * (Seed % 44488)) - (3399 * (Seed/44488)));
		if ( Val >= 0 )
		{
			Seed = Val;
		}
		else
		{
			Seed = Val + 2147483647;
		}

		//Random routines seem to be fixed point, so reconvert back to float. I can see how 1 byte of randomness from 0-255 would yield a 1/255th of the total range, but Unity calls it from 0-1, so this must be futher
		//remapped from the range internally.


		//Sign it, bring it down a digit and mask 16 bit
		if ( Val < 0 )
		{
	    	Val = -Val;
		}
		// Only 16 bits of the new state are kept, then scaled into 0..1 inclusive. For example, a
		// state of 0x12345 becomes 0x1234 = 4660, and 4660 / 65535 is about 0.071 of the way from
		// Min to Max.
		Val >>= 4;
		Val &= 65535;
		//And we should be done!


		//Take the sign out to reduce the possible values to 0-255 range (turns out if you don't it's -255-255),
		float fval = Val;
		fval /= 65535.0f;

		fval *= (Max-Min);
		fval += Min;

		return fval;
    }
}
