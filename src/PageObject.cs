/*
 * Base component for each placeable page item: it counts live instances, records its type and
 * depth, and tracks selection. Subclasses must call base.Awake first, because it caches the
 * transform used by the comparers, the Layer setter and the selection events. OnSelectEvent
 * snapshots position, rotation and scale. The matching OnDeselectEvent compares against that
 * snapshot and asks the paint manager to save an undo step only when something changed. Each
 * select must be paired with one deselect, or the selected count drifts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PageObject : MonoBehaviour, System.IComparable
{
    /// <summary>
    /// Incremented in Awake and decremented in OnDestroy, so it counts awake page objects across
    /// all subclasses.
    /// </summary>
    public static int Count = 0;

    public eContentPack ContentPack = eContentPack.GENERIC;
    public eStampMaxScale MaxScaleSize = eStampMaxScale.A_TWO_BY_TWO_GRID_TEXTURE_15;
    public static int MAX_PAGEOBJECTS = 34;

    public static int CountSelectedObjects = 0;
    protected Transform thisTransform;
    protected ePageObjectToolType type;
    protected float layerScreenDepth;

    // used to track if object was dragged and moved
    protected Vector3 lastPosition = Vector3.zero;
    protected Quaternion lastRotation = Quaternion.identity;
    protected Vector3 lastScale = Vector3.zero;
    
    private bool isSelected = false;

    /// <summary>
    /// Orders by transform name using String.Compare. thisTransform is set only in Awake, so
    /// comparing an object that has not woken throws a null reference error.
    /// </summary>
    int System.IComparable.CompareTo(object obj)
    {
        if (obj is PageObject)
        {
            PageObject o = (PageObject)obj;
            return (String.Compare(thisTransform.name, o.transform.name));
        }
        else
        {
            throw new System.ArgumentException("Object is not a PageObject");
        }
    }

    // Used for delegate sorting list
    public static System.Collections.IComparer sortByDepthAscending()
    {
        return new sortByDepthAscendingHelper();
    }
    private class sortByDepthAscendingHelper : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object x, object y)
        {
            if ((x is PageObject) && (y is PageObject))
            {
                PageObject objX = (PageObject)x;
                PageObject objY = (PageObject)y; 

                // The is checks already exclude null references. This check catches Unity objects
                // that were destroyed, because Unity's == reports them as null, and treats them as
                // equal.
                if( (null == objX) ||
		            (null == objY) )
	            {
		            return 0;
	            }

	            // Ascending by world z, so an object at z 1 sorts before one at z 100.
	            if( (objX.transform.position.z) > (objY.transform.position.z) )
	            {
		            return 1;
	            }
	            else if( (objX.transform.position.z) < (objY.transform.position.z) )
	            {
		            return -1;
	            }
	            else
	            {
		            return 0;
	            }
            }
            else
            {
                throw new System.ArgumentException("Object param(s) is not a PageObject");
            }
        }
    }

    // Accessors
    public ePageObjectToolType Type { get { return type; } set { type = value; } }
    public bool IsSelected { get { return isSelected; } set { isSelected = value; } }
    public float Layer
    {
        get { return layerScreenDepth; }
        set
        {
            layerScreenDepth = value;
            // Keeps x and y and moves only z: setting Layer to 100 on an object at (2, 3, 0)
            // places it at (2, 3, 100).
            thisTransform.position =
                new Vector3(thisTransform.position.x, thisTransform.position.y, layerScreenDepth);
        }
    }

    // Methods
    // - object events
    public void OnSelectEvent()
    {
        isSelected = true;
        lastPosition = thisTransform.position;
        lastRotation = thisTransform.rotation;
        lastScale = thisTransform.localScale;
        ++CountSelectedObjects;
    }

    public void OnDeselectEvent()
    {
        isSelected = false;
        bool isChange = false;

        if(thisTransform.position != lastPosition)
        {
            isChange = true;
        }
        if (thisTransform.rotation != lastRotation)
        {
            isChange = true;
        }
        if (thisTransform.localScale != lastScale)
        {
            isChange = true;
        }

        if (isChange)
        {
            PaintAppManager.instance.SaveToUndoStack(eUndoRedoOrigin.PAGEOBJECT);
        }
        --CountSelectedObjects;
    }

    // - monobehaviour
    public virtual void Awake()
    {
        ++Count;
        thisTransform = transform;
        
        // WARNING: Seems to fix different rendering order in z issues.
        // Change the layer of the objects so that the ray-cast from the engine
        // does not hit it, or process it. Only works if it is a child object!
        // Alt method is to use static register & unregister from manager class
        this.gameObject.layer = 8;
    }

    public virtual void Update()
    {
    }

    private void OnDestroy()
    {
        --Count;
    }
}
