/*
 * A page object typed FOREGROUND at depth 1 that renames an object still called GameObject to
 * foreground and holds a texture name.
 */
using UnityEngine;

public class PageForeground : PageObject
{

    // Public
    public string texture
    {
        get;
        set;
    }

    // Methods
    public override void Awake()
    {
        base.Awake();

        if (thisTransform.name == "GameObject")
        {
            thisTransform.name = ("foreground");
        }

        type = ePageObjectToolType.FOREGROUND;
        layerScreenDepth = 1.0f;
    }
}
