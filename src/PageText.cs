using UnityEngine;

/// <summary>
/// Placed text item drawn by a SpriteText on the same object.
/// </summary>
public class PageText : PageObject
{
    string text = string.Empty;
    int fontIndex = 0;
    bool bEnteringState = false;
    bool bExitingState = false;
    SpriteText scriptSpriteText;

    public Gestures gesture;
    Vector3 preITweenLocalScale = Vector3.zero;
    // Accessors
    public string Text { get { return scriptSpriteText.Text; } set { text = value; scriptSpriteText.Text = text; } }
    public int FontIndex { get { return fontIndex; } set { fontIndex = value; } }
    public Color Colour { 
        get { return scriptSpriteText.color; } 
        // Also tints the MeshRenderer material when this object has one.
        set { 
            scriptSpriteText.SetColor(value);
            MeshRenderer meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
            if (null != meshRenderer)
            {
                meshRenderer.material.color = value;
            }
        } 
    }

    // Methods
    // - monobehaviour
    void OnDisable()
    {
        // Only for check for non-gui shape objects
        if (thisTransform.name != "guiIcon")
        {
            PaintAppManager.PageObjectHelpOnEvent -= OnHelpOnEvent;
            PaintAppManager.PageObjectHelpOffEvent -= OnHelpOffEvent;
        }
    }

    public override void Awake()
    {
        base.Awake();

        thisTransform.name = ("text") + Time.time;
        type = ePageObjectToolType.TEXT;

        // cache the text component
        scriptSpriteText = gameObject.GetComponent<SpriteText>();
        text = scriptSpriteText.Text;
        // Set through Colour so both the SpriteText and any mesh start black.
        Colour = Color.black;
        // Depth 0, the lowest of the page types, against 1 for foregrounds and 100 for
        // backgrounds.
        layerScreenDepth = 0.0f;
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
            gesture = gameObject.AddComponent<Gestures>();
        }
    }

    public override void Update()
    {
        base.Update();

        if (IsSelected)
        {
            gesture.ManageInput();
        }
    }

    // How to respond when the help events are on
    private void OnHelpOnEvent()
    {
        preITweenLocalScale = thisTransform.localScale;
        // Smaller pulse than shapes and stamps: +0.07 per axis, e.g. 1 to 1.07.
        Vector3 newScale = new Vector3(preITweenLocalScale.x + 0.07f, preITweenLocalScale.y + 0.07f, preITweenLocalScale.z + 0.07f);
        iTween.ScaleTo(gameObject, iTween.Hash("name", thisTransform.name, "scale", newScale, "time", 0.25f, "easetype", "easeOutSine", "looptype", "pingpong"));
    }

    // How to respond when the help events are off
    private void OnHelpOffEvent()
    {
        iTween.StopByName(thisTransform.name);
        // lastScale is updated too, so the restore is not seen as a change on deselect.
        thisTransform.localScale = lastScale = preITweenLocalScale;
    }
}
