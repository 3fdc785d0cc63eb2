// Stand-in for the JPEG encoder plug-in's JPGEncoder (plain, members src calls only; JPEG coding by StbImageWriteSharp).
using System;
using System.IO;

using StbImageWriteSharp;

using UnityEngine;

/// <summary>
/// Encodes a screen grab as a JPEG of writeWidth x writeHeight. The source region
/// (srcWidth x srcHeight from the bottom-left of the texture) is scaled to destWidth x destHeight
/// through BitmapData and lands in the top-left corner; the rest of the image is black.
/// </summary>
public class JPGEncoder
{
	#region Fields
	private BitmapData image;
	private float quality;
	private int writeWidth;
	private int writeHeight;
	private byte[] bytes;

	private bool done = false;
	#endregion

	#region Construction
	public JPGEncoder(Texture2D texture, int texPageSize, int srcWidth, int srcHeight, int destWidth, int destHeight, float quality, int writeWidth, int writeHeight)
	{
		image = new BitmapData(texture, texPageSize, srcWidth, srcHeight, destWidth, destHeight);
		this.quality = quality;
		this.writeWidth = writeWidth;
		this.writeHeight = writeHeight;
	}
	#endregion

	#region Encoding
	public void doEncoding()
	{
		done = false;

		// JPEG rows run top-down while BitmapData's y runs up from the bottom of the texture.
		byte[] rgba = new byte[writeWidth * writeHeight * 4];
		for (int row = 0; row < writeHeight; row++)
		{
			int y = image.dstheight - 1 - row;
			for (int x = 0; x < writeWidth; x++)
			{
				Color c = image.getPixelColor(x, y);
				int i = (row * writeWidth + x) * 4;
				rgba[i] = ToByte(c.r);
				rgba[i + 1] = ToByte(c.g);
				rgba[i + 2] = ToByte(c.b);
				rgba[i + 3] = 255;
			}
		}

		int q = Math.Max(1, Math.Min(100, (int)Math.Round(quality)));
		using (MemoryStream stream = new MemoryStream())
		{
			new ImageWriter().WriteJpg(rgba, writeWidth, writeHeight, ColorComponents.RedGreenBlueAlpha, stream, q);
			bytes = stream.ToArray();
		}

		done = true;
	}

	public byte[] GetBytes()
	{
		if (!done)
		{
			doEncoding();
		}
		return bytes;
	}

	private static byte ToByte(float value)
	{
		return (byte)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f);
	}
	#endregion
}
