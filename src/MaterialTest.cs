/*
 * Spawns a square shape prefab in Start and tints it blue. Update starts loading a background PNG
 * from the data folder on its first frame, then, once that load finishes, copies the image into a
 * texture exactly once.
 */
using UnityEngine;

public class MaterialTest : MonoBehaviour 
{
	WWW www;
	Texture2D txDynamic;
	Transform tinted;

	//---------------------------------
	private void Start ()
	//---------------------------------
	{
		tinted = (Transform)Instantiate(ResourcesPaintApp.instance.GetPrefab("pfbShapeSquare"));
		PageShape shape = tinted.GetComponent<PageShape>();

		shape.Colour = Color.blue;

	}//end Start

	//---------------------------------
	private void Update ()
	//---------------------------------
	{
		if(null== www)
		{
			string pathToResource = "file://" + Application.dataPath + "/_SceneContent/_StoryApp/_Textures/Background.png";
			www = new WWW(pathToResource);
		}
		else if(true == www.isDone)
		{
			if(null == txDynamic)
			{
				// The 4x4 size is only a starting size, because LoadImageIntoTexture resizes the
				// texture to the loaded image. The null check keeps later frames from reloading
				// it.
				txDynamic = new Texture2D(4, 4);
				www.LoadImageIntoTexture(txDynamic);
			}

		}//end if

	}//end Update
}//end MaterialTest
