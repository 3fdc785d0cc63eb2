/*
 * Holds the current tool settings: an object type, a fixed size choice, a free size and a colour.
 * Reset returns them to a NULL type, a NULL fixed size, size 1 and white.
 */
using UnityEngine;

public class PageTool
{
    public enum eFixedSize
    {
        /// <summary>
        /// Because NULL is 0, it is also the value of an unset eFixedSize.
        /// </summary>
        NULL = 0,
        SMALL,
        MEDIUM,
        LARGE
    }

    private ePageObjectToolType type;
    private eFixedSize fixedSize = PageTool.eFixedSize.NULL;
    private float size = 1.0f;
    private Color color = Color.white;

    // Accessors
    public ePageObjectToolType Type { get { return type; } set { type = value; } }
    public eFixedSize FixedSize { get { return fixedSize; } set { fixedSize = value; } }
    public float Size { get { return size; } set { size = value; } }
    public Color Colour { get { return color; } set { color = value; } }

    public void Reset()
    {
        type = ePageObjectToolType.NULL;
        fixedSize = PageTool.eFixedSize.NULL;
        size = 1.0f;
        color = Color.white;
    }
}
