/*
 * Holds a static instance reference, three container transforms, a device category and screen
 * measurement fields, and exposes its private Camera through a read-only property.
 */
using UnityEngine;

public class GUICamera : MonoBehaviour {

	public static GUICamera instance;

    public Transform backPanelContainer;
    public Transform menuContainer;
    public Transform menuBGContainer;

    public enum eDevice { IPHONE, IPHONE4, IPAD };

	private Camera thisCamera;
    private eDevice deviceType;

    public Camera GuiCamera 
	{
		get { return thisCamera; } 
	}

    private float height;
    private float width;
    private float screenRight;
    private float screenLeft;
    private float standardRatio = 1.4090909f;

}
