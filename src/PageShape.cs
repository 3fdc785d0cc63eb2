using UnityEngine;

/// <summary>
/// Placed shape that handles gestures while selected and pulses in size while help is on.
/// </summary>
public class PageShape : PageObject
{
    string prefabName = string.Empty;
    MeshRenderer mesh;
    Gestures gesture;
    Vector3 preITweenLocalScale = Vector3.zero;
    bool isFlippedHorizontally = false;
    bool isFlippedVertically = false;

    // Accessors
    public string PrefabName { get { return prefabName; } set { prefabName = value; } }
    public Color Colour { get { return mesh.material.color; } set { mesh.material.color = value; } }
    public bool IsFlippedHorizontally { get { return isFlippedHorizontally; } set { isFlippedHorizontally = value; } }
    public bool IsFlippedVertically { get { return isFlippedVertically; } set { isFlippedVertically = value; } }

    // Methods
    // - monobehaviour
    void OnDisable()
    {
        // Only for check for non-gui shape objects
        if (thisTransform.name != "guiIcon")
        {
            // Mirrors the name check in Start so unsubscribing matches subscribing.
            PaintAppManager.PageObjectHelpOnEvent -= OnHelpOnEvent;
            PaintAppManager.PageObjectHelpOffEvent -= OnHelpOffEvent;
        }
    }

    public override void Awake()
    {
        base.Awake();

        // Time.time adds a spawn-time suffix, e.g. "shape12.5"; the name also keys the tween that
        // OnHelpOffEvent stops.
        thisTransform.name = ("shape") + Time.time;
        // Colour reads and writes this child renderer's material.
        mesh = gameObject.GetComponentInChildren<MeshRenderer>();
        type = ePageObjectToolType.SHAPE;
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
            // Added when missing, so Update can call ManageInput without a null check.
            gesture = gameObject.AddComponent<Gestures>();
        }
    }

    public override void Update()
    {
        base.Update();

        if (IsSelected)
        {
            // Input is handled only while the shape is selected.
            gesture.ManageInput();
        }
    }

    // available stamp interface (2D everything)
    public void FlipHorizontally()
    {
        // flip horiz (y-axis)
        thisTransform.RotateAround(thisTransform.position, Vector3.up, 180.0f);
        // The flag toggles, so two flips on one axis bring it back to false.
        isFlippedHorizontally = !isFlippedHorizontally;
        GUICameraIcons.instance.UpdateRotation(thisTransform.localRotation);
    }

    public void FlipVertically()
    {
        // flip vert (x-axis)
        thisTransform.RotateAround(thisTransform.position, Vector3.right, 180.0f);
        isFlippedVertically = !isFlippedVertically;
        GUICameraIcons.instance.UpdateRotation(thisTransform.localRotation);
    }

    /// <summary>
    /// True only when exactly one axis is flipped; flipping 180 degrees about both y and x equals a
    /// 180 degree turn about z, so nothing looks mirrored.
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
        // Scale at help-on is kept for help-off to restore; e.g. scale 1 pulses between 1 and 1.2.
        preITweenLocalScale = thisTransform.localScale;
        Vector3 newScale = new Vector3(preITweenLocalScale.x + 0.2f, preITweenLocalScale.y + 0.2f, preITweenLocalScale.z + 0.2f);
        iTween.ScaleTo(gameObject, iTween.Hash("name", thisTransform.name, "scale", newScale, "time", 0.25f, "easetype", "easeOutSine", "looptype", "pingpong"));
    }

    // How to respond when the help events are off
    private void OnHelpOffEvent()
    {
        iTween.StopByName(thisTransform.name);
        // Setting lastScale too stops the restore from counting as a change on the next deselect.
        thisTransform.localScale = lastScale = preITweenLocalScale;
    }
}
