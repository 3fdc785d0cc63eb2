using System.IO;

using UnityEngine;

/// <summary>
/// Collects bytes in memory through a BinaryWriter.
/// </summary>
public class ByteArray
{
    MemoryStream stream;
    BinaryWriter writer;

    public ByteArray()
    {
        stream = new MemoryStream();
        writer = new BinaryWriter(stream);
    }

	public void writeByte(byte value)
	{
		writer.Write(value);
	}
	
	public byte[] GetAllBytes()
	{
		byte[] blAllBytes = new byte[stream.Length];
		
		// Copies the whole stream regardless of where writing stopped. Read leaves the position at
		// the end, so later writes still append.
		stream.Position = 0;             // set the current position at the start of the stream
		stream.Read(blAllBytes, 0, blAllBytes.Length);  
		
		
		return blAllBytes;
	}
}


class BitString 
	{	
		public int len;
		public int val;
	}
	
	
public class BitmapData
{
	public Texture2D tex;
	public int srcheight;
	public int srcwidth;
	public int dstwidth;
	public int dstheight;
	public int texpagesize;
	public float XRatio, YRatio;

    public BitmapData( Texture2D texture, int a_TexPageSize, int a_SrcWidth, int a_SrcHeight, int a_DestWidth, int a_DestHeight )
    {
			tex = texture;
			texpagesize = a_TexPageSize;
			srcwidth = a_SrcWidth;
			dstwidth = a_DestWidth;
			srcheight = a_SrcHeight;
			dstheight = a_DestHeight;
	
			// Source pixels per destination pixel. For example, a 512-wide source drawn at 256
			// gives XRatio 2.
			XRatio = (float)srcwidth /(float) dstwidth;
			YRatio = (float)srcheight /(float) dstheight;
			
			// Converts to the 0..1 texture coordinates that GetPixelBilinear expects, measured on
			// a texture page of texpagesize pixels. On a 1024-pixel page, XRatio 2 becomes 0.001953,
			// so x=100 samples at 0.195, which is pixel 200 of 1024.
			XRatio = XRatio / (float)texpagesize;
			YRatio = YRatio / (float)texpagesize;
    }
	
	public Color getPixelColor( int x, int y)
	{
		// Out-of-range coordinates return black instead of sampling the texture.
		if (x >= dstwidth)
		{
			return Color.black;
		}
			
		if (y > dstheight)
		{
			return Color.black;
		}

		if (x < 0)
		{
			return Color.black;
		}
			
		if (y < 0)
		{
			return Color.black;
		}
	     
		float distx = x * XRatio;
		// Vertical coordinates are scaled slightly inward by the 0.995 factor.
		float disty = y * 0.995f * YRatio;
				
				
		return tex.GetPixelBilinear( distx, disty);
	}
}
