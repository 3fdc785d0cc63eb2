/*
 * A page object that shows a background texture through its renderer's material and takes depth
 * 100 once awake.
 */
using UnityEngine;

public class PageBackground : PageObject
{
    // Public
    public string texture
    {
        get;
        set;
    }
    public Color color
    {
        get;
        set;
    }

    // Methods
    public string GetTouchBgTexture()
    {
        return renderer.material.mainTexture.name;
    }

    public void SetTouchBgTexture(Texture2D tex)
    {
        if (null == tex)
        {
            Debug.Log("Texture2D parameter is NULL!");
            return;
        }

        renderer.material.mainTexture = tex;
    }

    public override void Awake()
    {
        base.Awake();

        if (thisTransform.name == "GameObject")
        {
            thisTransform.name = ("background");
        }

        // Sets only the depth field; the position itself moves to this depth only when the Layer
        // setter or another caller applies it.
        type = ePageObjectToolType.BACKGROUND;
        layerScreenDepth = 100.0f;
    }
}
