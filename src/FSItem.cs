using UnityEngine;
using System.Collections.Generic;

//-------------------------------------------------------
/// <summary>
/// Comment
/// </summary>
public class FSComment
{
	/// <summary>
	/// One user comment on an item; date is kept as an int, not a string.
	/// </summary>
	public string	name;
	public int		date;
	public string	comment;
}

//-------------------------------------------------------
/// <summary>
/// Fractal Sprout Item: either a picture or a story
/// </summary>
public class FSItem
{
	//
	// Fields that are filled in reguardless from the server
	//
	public int					type;			// 0=?? 1=picture, 2=story
	/// <summary>
	/// Key used to identify the item; the display pages show it as-is.
	/// </summary>
	public string				guid;			// unique identifier for this item
	public string				orig_guid;		// ignore this for now
	public string				name;			// user-defined name of this item
	public string				author_email;	// user that uploaded this item
	public string				date_uploaded;	// date of upload
	public string				contentpack;	// ignore this for now
	/// <summary>
	/// Lets the owner see private items in their own lists.
	/// </summary>
	public bool					is_public;		// true=this item is public, false=this is a private item
	public bool					is_vetted;		// ignore this for now
	public int					num_downloads;	// number of times this item has been downloaded
	public bool					is_developer;	// true=this author is an official developer
	public int					author_platform;// ignore this for now
	public float				currating_quality;	// user quality rating
	public float				currating_difficulty;	// user difficulty rating
	public int					num_ratings;	// number of times this item was rated
	public bool					is_chainstory;	// ignore this for now

	/// <summary>
	/// Only meaningful for stories; index i matches picture_authorlist[i], so both lists must stay
	/// the same length.
	/// </summary>
	public List<string>			picture_guidlist;	// list of pictures in this story
	public List<string>			picture_authorlist;	// author's emails for each of the pictures in this story

	//
	// Fields not filled in from server but reconstructed from local filesystem
	//
	public bool					is_local;		// true=data is local.  false=this is a placeholder with limited info
	/// <summary>
	/// Set on the client from local data, never from the server response.
	/// </summary>
	public bool					is_app_resource;// true=this fractal is stored as an app resource within the chainbowl game
	public bool					selected_item;	// used on client side to indicate 'this item is selected'
	
	//
	// Fields that are filled in AFTER and ON-DEMAND to the FSItem 
	//
	public List<FSComment>		comments;		// a list of comments
	/// <summary>
	/// Not filled by the server; assigned on demand after the item is built.
	/// </summary>
	public float				render_zoffset;	// ignore this for now.  
	public float				render_angle;	
}
