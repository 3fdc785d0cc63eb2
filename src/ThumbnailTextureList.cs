/*
 * Holds sixteen 256×256 ARGB32 textures that ThumbnailRenderer decodes thumbnail images into by
 * slot index. They are allocated on the first GetThumbnailTexture2D call and destroyed with the
 * component, and the single instance is created on a new GameObject when first requested.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThumbnailTextureList : MonoBehaviour
{
	private static ThumbnailTextureList Instance
	{
		get
		{
			if( m_Instance == null )
			{
				GameObject go = new GameObject("Default ThumbnailTextureList");
				m_Instance = (ThumbnailTextureList)go.AddComponent( typeof(ThumbnailTextureList) );
			}
			return m_Instance;
		}
	}

	public static ThumbnailTextureList GetInstance()
	{
		return Instance;
	}

	void OnDestroy()
	{
		if( m_ThumbTexList != null )
		{
			for (int n=0; n<16; n++)
			{
				Destroy(m_ThumbTexList[n]);
			}
		}
		m_ThumbTexList = null;
	}

	private static ThumbnailTextureList m_Instance ;
	
	private List<Texture2D> m_ThumbTexList;
	
	void AllocateTextures()
	{
		Debug.Log("Allocating thumbnail textures");
		
		m_ThumbTexList = new List<Texture2D>();
		for( int n=0; n<16; n++)
		{
			Texture2D Tex = new Texture2D(256, 256, TextureFormat.ARGB32, false);
			m_ThumbTexList.Add( Tex );
		}
	}
	
	// Idx = 0 <-> 15
	public Texture2D GetThumbnailTexture2D( int Idx )
	{
		// Out-of-range indices are clamped, so -1 returns texture 0 and 20 returns texture 15.
		if( Idx < 0)
			Idx = 0;
		if( Idx > 15)
			Idx = 15;
		
		if( m_ThumbTexList == null)
			AllocateTextures();
		
		return m_ThumbTexList[Idx];
	}
}
