using UnityEngine;

/// <summary>
/// Placed textured stamp; follows the same selection, flip and help-pulse rules as PageShape.
/// </summary>
public class PageStamp : PageObject
{
    string prefabName = string.Empty;
    bool isFlippedHorizontally = false;
    bool isFlippedVertically = false;

    public Gestures gesture;
    Vector3 preITweenLocalScale = Vector3.zero;

    // Accessors
    public string PrefabName { get { return prefabName; } set { prefabName = value; } }
    public bool IsFlippedHorizontally { get { return isFlippedHorizontally; } set { isFlippedHorizontally = value; } }
    public bool IsFlippedVertically { get { return isFlippedVertically; } set { isFlippedVertically = value; } }

    // Methods
    // - getters/setters
    public void SetTexture(Texture2D tex)
    {
        // A null texture is logged and the current texture is left as it is.
        if (null == tex)
        {
            Debug.Log("Texture2D parameter is NULL!");
            return;
        }

        renderer.material.mainTexture = tex;
    }

    // - monobehaviour
    public override void Awake()
    {
        base.Awake();

        // Time.time adds a spawn-time suffix, e.g. "stamp3.2"; this name is also the tween name
        // stopped on help-off.
        thisTransform.name = ("stamp") + Time.time;
        type = ePageObjectToolType.STAMP;
    }

    void OnDisable()
    {
        // Only for check for non-gui shape objects
        if (thisTransform.name != "guiIcon")
        {
            // Mirrors the name check in Start so every subscription is removed.
            PaintAppManager.PageObjectHelpOnEvent -= OnHelpOnEvent;
            PaintAppManager.PageObjectHelpOffEvent -= OnHelpOffEvent;
        }
    }

    void Start()
    {
        // Only for check for non-gui shape objects
        if (thisTransform.name != "guiIcon")
        {
            PaintAppManager.PageObjectHelpOnEvent += OnHelpOnEvent;
            PaintAppManager.PageObjectHelpOffEvent += OnHelpOffEvent;
        }

        // start size - attempt to fix the help/focus size animation (reverting to v.original size)
        preITweenLocalScale = thisTransform.localScale;

        // flatten in z
        thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y, layerScreenDepth);

        // get our custom gesture script
        gesture = gameObject.GetComponent<Gestures>();

        // if null then attach our custom gesture script
        if (null == gesture)
        {
            // Added when missing, so Update never calls ManageInput on null.
            gesture = gameObject.AddComponent<Gestures>();
        }
    }

    public override void Update()
    {
        base.Update();

        if (IsSelected)
        {
            // Gestures run only while the stamp is selected.
            gesture.ManageInput();
        }
    }

    // available stamp interface (2D everything)
    public void FlipHorizontally()
    {
        // flip horiz (y-axis)
        thisTransform.RotateAround(thisTransform.position, Vector3.up, 180.0f);
        // Toggled, so two horizontal flips bring the flag back to false.
        isFlippedHorizontally = !isFlippedHorizontally;
        GUICameraIcons.instance.UpdateRotation(thisTransform.localRotation);

        Debug.Log("HORIZ FLIPPED " + thisTransform.name);
    }

    public void FlipVertically()
    {
        // flip vert (x-axis)
        thisTransform.RotateAround(thisTransform.position, Vector3.right, 180.0f);
        isFlippedVertically = !isFlippedVertically;
        GUICameraIcons.instance.UpdateRotation(thisTransform.localRotation);

        Debug.Log("VERT FLIPPED " + thisTransform.name);
    }

    /// <summary>
    /// Both axes flipped counts as unflipped, since 180 degrees about y and then about x equals a
    /// 180 degree turn about z.
    /// </summary>
    public bool IsObjectFlipped()
    {
        if (isFlippedHorizontally && isFlippedVertically)
        {
            return false;
        }
        else if (isFlippedHorizontally || isFlippedVertically)
        {
            return true;
        }
        return false;
    }

    // How to respond when the help events are on
    private void OnHelpOnEvent()
    {
        // The scale taken here is the one help-off restores; e.g. scale 2 pulses between 2 and
        // 2.2.
        preITweenLocalScale = thisTransform.localScale;
        Vector3 newScale = new Vector3(preITweenLocalScale.x + 0.2f, preITweenLocalScale.y + 0.2f, preITweenLocalScale.z + 0.2f);
        iTween.ScaleTo(gameObject, iTween.Hash("name", thisTransform.name, "scale", newScale, "time", 0.25f, "easetype", "easeOutSine", "looptype", "pingpong"));
    }

    // How to respond when the help events are off
    private void OnHelpOffEvent()
    {
        iTween.StopByName(thisTransform.name);
        // lastScale is updated too, so the restore is not recorded as an undo change on deselect.
        thisTransform.localScale = lastScale = preITweenLocalScale;
    }
}
