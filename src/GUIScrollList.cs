/*
 * Fills two scroll lists at startup and turns a tap on either list into a page object: each item's
 * Data holds an ID string, and CreateShape or CreateStamp, the editor callbacks, read the selected
 * item's Data and pass it to PaintAppManager.CreatePageObject.
 */
using UnityEngine;
 
public class GUIScrollList : MonoBehaviour
{
	 
	public UIScrollList listShapes;
	
	public GameObject pfbListItemShapes;
	
	public UIScrollList listStamps;
	
	public GameObject pfbListItemStamps;
	
	
	private void Start ()
	{
		
		UIListItem temp = null;
		
		// Each item's Data is read back later by a cast to string, so it has to stay a string.
		temp = (UIListItem)listShapes.CreateItem(pfbListItemShapes);
		temp.Data = "pfbShapeCircle";
		
		temp = (UIListItem)listShapes.CreateItem(pfbListItemShapes);
		temp.Data = "pfbShapeSquare";
		
		temp = (UIListItem)listShapes.CreateItem(pfbListItemShapes);
		temp.Data = "pfbShapeStar";
		
		temp = (UIListItem)listShapes.CreateItem(pfbListItemShapes);
		temp.Data = "pfbShapeTriangle";
		
		temp = (UIListItem)listStamps.CreateItem(pfbListItemShapes);
		temp.Data = "pfbStampLightning"; 
		
		temp = (UIListItem)listStamps.CreateItem(pfbListItemShapes);
		temp.Data = "pfbStampTree"; 
		
	}
	
	
	// this is referenced in the editor
	private void CreateShape ()
	{
		string shapeID = (string) listShapes.SelectedItem.Data;
		
		PaintAppManager.instance.CreatePageObject(shapeID);
	}
		
	
	// this is referenced in the editor
	private void CreateStamp ()
	{
		string stampID = (string) listStamps.SelectedItem.Data;
		
		PaintAppManager.instance.CreatePageObject(stampID);
	}
	
	
}
