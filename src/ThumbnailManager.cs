/*
 * Keeps thumbnail image bytes, downloaded or read locally, in a fixed ring of 24 slots keyed by
 * guid. The ring is fed by a request list that holds at most 32 entries. Callers add requests with
 * AddToNetThumbQueue and call UpdateNetwork once per frame. On each call, each of 4 loader slots
 * either finishes its WWW request or takes the newest request: it reads that request at once from
 * Resources or the documents folder, or starts a download. StoreThumb copies the bytes into the
 * next ring slot, and DoesThumbExist and GetThumb look them up by guid, with one instance created
 * on a new GameObject on first access.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

public class ThumbnailManager : MonoBehaviour
{
	private static ThumbnailManager Instance
	{
		get
		{
			if( m_Instance == null )
			{
				GameObject go = new GameObject("Default ThumbnailManager");
				m_Instance = (ThumbnailManager)go.AddComponent( typeof(ThumbnailManager) );
			}
			return m_Instance;
		}
	}
 
	public static ThumbnailManager GetInstance()
	{
		return Instance;
	}
	

	private static ThumbnailManager m_Instance ;


	

	/// <summary>
	/// Builds the 4 loader slots, each idle with the sentinel guid and no request, and the 24 empty
	/// cache slots; UpdateNetwork and StoreThumb index these lists directly by those counts.
	/// </summary>
	public ThumbnailManager()
	{
		m_NetThumbList=new List<ItemThumb>();
		m_NetThumbQueue=new List<ItemThumb>();
		m_NetThumbNextFreeIdx=0;
		m_NetThumbCount=0;
		m_NetCurDLThumb=new List<ItemThumb>();
		m_hHTTPCurNetThumb=new List<WWW>();
		for( int n=0; n<m_MaxSyncDownloads; n++)
		{
			m_NetCurDLThumb.Add(new ItemThumb());
			m_NetCurDLThumb[n].guid = "FFFFFFFFFFFFFFFF";
			m_hHTTPCurNetThumb.Add(null);
		}
		
		for( int n=0; n<m_MaxNetThumbs; n++)
		{
			ItemThumb c = new ItemThumb();
			c.guid = "FFFFFFFFFFFFFFFF";
			c.length = 0;
			m_NetThumbList.Add(c);
		}
	}


	public string GetDocPath()
	{
		string cPath=string.Empty;
		
		// Editor, Windows, Android and macOS use persistentDataPath; any other platform asks
		// SharedScripts for its documents folder.
		if( UnityEngine.Application.isEditor  || UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == RuntimePlatform.Android || UnityEngine.Application.platform == RuntimePlatform.OSXPlayer || UnityEngine.Application.platform == RuntimePlatform.OSXEditor )
		{
			cPath = Application.persistentDataPath;
		}
		else
		{
			cPath = SharedScripts.instance.GetiPhoneDocumentsPath();
		}
		
		return cPath;
	}
	
	
	

	public void ResetThumbQueue()
	{
		m_NetThumbQueue.Clear();
	}
	
	/// <summary>
	/// A slot whose request finishes is only emptied in this call, so the next request starts there
	/// on a later call.
	/// </summary>
	public void UpdateNetwork()
	{
		for( int n=0; n<m_MaxSyncDownloads; n++)
		{
			if( m_hHTTPCurNetThumb[n] != null )
			{
				if( m_hHTTPCurNetThumb[n].isDone )
				{
					if( m_hHTTPCurNetThumb[n].error == null )
					{
						int DataSize=m_hHTTPCurNetThumb[n].bytes.Length;
						// Downloads of 512 bytes or less are not cached, and nothing is logged for
						// them.
						if( DataSize > 512 ) 
						{
							
							
							StoreThumb( DataSize, m_hHTTPCurNetThumb[n].bytes, m_NetCurDLThumb[n].guid );
						}
					}
					else
					{
						Debug.Log("Error downloading thumbnail");
					}
					
					m_hHTTPCurNetThumb[n] = null;
					m_NetCurDLThumb[n].guid = "FFFFFFFFFFFFFFFF";
				}
			}
			else
			{
				if( m_NetThumbQueue.Count > 0 )
				{
					
					// Takes the last entry, so the most recently added request is served first.
					m_NetCurDLThumb[n] = m_NetThumbQueue[m_NetThumbQueue.Count-1];
					m_NetThumbQueue.RemoveAt(m_NetThumbQueue.Count-1);
					
					// see if it's stored locally rather than needing downloading
					if( m_NetCurDLThumb[n].is_local )
					{
						// Local requests are read synchronously and the slot is freed in the same
						// call, so no WWW handle is kept for them.
						int DataSize = 0;
						if( m_NetCurDLThumb[n].is_app_resource )
						{
							string thisSaveFile = m_NetCurDLThumb[n].guid;
							
							// The guid is used as a Resources path to a TextAsset whose raw bytes
							// are the image; if the asset is absent nothing is cached.
							TextAsset bindata= Resources.Load(thisSaveFile, typeof(TextAsset)) as TextAsset;
							if( bindata != null)
							{
								System.IO.Stream sr = new MemoryStream(bindata.bytes);
								BinaryReader br = new BinaryReader( sr );
								DataSize = (int)sr.Length;
								byte[] _data = br.ReadBytes(DataSize);
								br.Close();
								sr.Close();
				
								StoreThumb( DataSize, _data, m_NetCurDLThumb[n].guid );
							}
						}
						else
						{
							string sPath = GetDocPath();
							// Files are read from the documents folder as guid.jpg; if the file is
							// absent nothing is cached and the request is not retried.
							string thisSaveFile = sPath + "/" + m_NetCurDLThumb[n].guid + ".jpg";
									if (System.IO.File.Exists(thisSaveFile) )
									{
										FileStream readerFileStream = new FileStream(thisSaveFile, FileMode.Open);
										BinaryReader br = new BinaryReader(readerFileStream);
										DataSize = (int)readerFileStream.Length;
										byte[] _data = br.ReadBytes(DataSize);
										br.Close();
										readerFileStream.Close();
					
										StoreThumb( DataSize, _data, m_NetCurDLThumb[n].guid );
									}
						}
						
						m_hHTTPCurNetThumb[n] = null;
						m_NetCurDLThumb[n].guid = "FFFFFFFFFFFFFFFF";
					}
					else
					{
						// start download
						string thumbnail_url = ServerInfo.instance.ServerURL + "userfiles/"+ m_NetCurDLThumb[n].guid + ".jpg";
						// The bytes are collected on a later call once isDone turns true.
						m_hHTTPCurNetThumb[n] = new WWW(thumbnail_url);
					}
				}
			}
		}
	}

	/// <summary>
	/// Blanks every slot holding GUID so lookups stop finding it; the slot stays in the counted
	/// range and is reused only when the ring index reaches it.
	/// </summary>
	public void RemoveThumb( string GUID )
	{
		for( int n=0; n<m_NetThumbList.Count; n++)
		{
			if( m_NetThumbList[n].guid == GUID )
			{
				m_NetThumbList[n].guid = "null";
				m_NetThumbList[n].length = 0;
				m_NetThumbList[n].dataptr = null;
			}
		}
	}

	
	/// <summary>
	/// Writes into the slot at m_NetThumbNextFreeIdx, replacing what it held, then advances the
	/// index and wraps it at 24, while the count stops at 24. For example, the 25th store goes back
	/// to slot 0 and overwrites the oldest thumbnail. SourceDataPtr must hold at least ThumbSize
	/// bytes.
	/// </summary>
	public void StoreThumb( int ThumbSize, byte[] SourceDataPtr, string SourceGUID )
	{
		if( m_NetThumbList[(int)m_NetThumbNextFreeIdx].dataptr != null )
		{
			m_NetThumbList[(int)m_NetThumbNextFreeIdx].dataptr = null;
		}
		
		m_NetThumbList[(int)m_NetThumbNextFreeIdx].dataptr = new byte[ThumbSize];
		Buffer.BlockCopy( SourceDataPtr, 0, m_NetThumbList[(int)m_NetThumbNextFreeIdx].dataptr, 0, ThumbSize );
		m_NetThumbList[(int)m_NetThumbNextFreeIdx].guid = SourceGUID;
		m_NetThumbList[(int)m_NetThumbNextFreeIdx].length = ThumbSize;
		m_NetThumbNextFreeIdx++;
		m_NetThumbCount++;
		if( m_NetThumbCount > m_MaxNetThumbs)
			m_NetThumbCount = m_MaxNetThumbs;
		if( m_NetThumbNextFreeIdx >= m_MaxNetThumbs)
			m_NetThumbNextFreeIdx = 0;
		
	}
	
	/// <summary>
	/// Returns a fresh copy of the cached bytes, so callers can't alter the cache, or null when the
	/// guid isn't cached.
	/// </summary>
	public byte[] GetThumb( string guid )
	{
		uint ResListIdx = 0;
		int rv = GetThumbIdx( guid, ref ResListIdx );
		byte[] retMem = null;
		
		if( rv != -1 && ResListIdx == 2 )
		{
			retMem = new byte[m_NetThumbList[rv].length];
			System.Buffer.BlockCopy(m_NetThumbList[rv].dataptr, 0, retMem, 0, m_NetThumbList[rv].length);
		}
		
		return retMem;
	}
	
	private int GetThumbIdx( string guid, ref uint ResListIdx )
	{
		// Slots fill from 0 upward before the index wraps, so the first m_NetThumbCount slots are
		// exactly the ones ever written.
		for( int i = 0; i < m_NetThumbCount; i++ )
		{
			if( m_NetThumbList[i].guid == guid )
			{
				ResListIdx = 2;
				return i;
			}
		}

	
		ResListIdx = 0;
		return -1;
	}
	
	public bool DoesThumbExist(string guid)
	{
		uint ResListIdx = 0;
		int rv = GetThumbIdx( guid, ref ResListIdx );
		if( rv !=-1)
			return true;
		
		return false;
	}
	
	public void ClearNetThumbQueue()
	{
		m_NetThumbQueue.Clear();
	}
	
	public int GetThumbQueueSize()
	{
		int cnt = m_NetThumbQueue.Count;
		
		if( m_hHTTPCurNetThumb!= null )
			cnt++;
		
		return cnt;
	}

	/// <summary>
	/// A request matches a waiting one only if guid and both flags agree; once 32 are waiting,
	/// further requests are dropped silently.
	/// </summary>
	public void AddToNetThumbQueue(string guid, bool is_local, bool is_app_resource)
	{
			//need to check for duplicate guids in the queue before adding them!
		for(int n=0; n<m_NetThumbQueue.Count; n++)
		{
			if( m_NetThumbQueue[n].guid == guid && m_NetThumbQueue[n].is_local == is_local && m_NetThumbQueue[n].is_app_resource == is_app_resource )
			{
				return;
			}
		}
		
		if( m_NetThumbQueue.Count < m_MaxNetThumbQueue)
		{
			ItemThumb ItT=new ItemThumb();
			ItT.guid = guid;
			ItT.is_local = is_local;
			ItT.is_app_resource = is_app_resource;
			m_NetThumbQueue.Add(ItT);
		}
	}
	
	private uint m_MaxNetThumbs=24;
	private uint m_MaxNetThumbQueue=32;
	
	
	private List<ItemThumb> m_NetThumbList;	// thumb image cache

	private List<ItemThumb> m_NetThumbQueue;	// downloads required queue
	private uint m_NetThumbNextFreeIdx;
	private uint m_NetThumbCount;

	//NET DOWNLOADS
	private uint m_MaxSyncDownloads=4;
	private List<ItemThumb> m_NetCurDLThumb;
	private List<WWW> m_hHTTPCurNetThumb;


}
