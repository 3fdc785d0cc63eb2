using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Management class for story-book content-packs. Descriptions of what each
/// content-pack IS or what it does lives here.
/// 
/// Originally, this class was built to manage the content-packs in a degenerate 
/// fashions, so it is infact massively over-engineered (no actual blacklisting
/// is required as the enumarations could just be bumped up one when a new pack
/// is added). As we have decided to partially pivot to a more dynamic way of 
/// managing content-packs, this class does more than it should (in terms of the 
/// original feature-set /  requirements). Just bear this in mind if you're 
/// finding it a struggle to follow along.
/// </summary>

public class ContentPackManager : MonoBehaviour
{
    // references
    public static ContentPackManager instance;

    /// <summary>
    /// Packs that may still be activated. A pack missing from this list counts as disabled.
    /// </summary>
    ArrayList availablePacks;
    ArrayList activatedPacks;
    /// <summary>
    /// Maps each pack to the packs that cannot be active alongside it. Awake leaves every list
    /// empty, so activation removes nothing until entries are added.
    /// </summary>
    Dictionary<eContentPack, ArrayList> blackLists;
    /// <summary>
    /// Black list arrays
    /// </summary>
    ArrayList farmyardBlacklist;
    ArrayList genericBlacklist;
    ArrayList knightsCastlesBlacklist;
    ArrayList numberjacksBlacklist;
    ArrayList seascapeBlacklist;
    ArrayList spaceBlacklist;

    /// <summary>
    /// Exact, case-sensitive match. Unknown names, including "MR_MEN", fall back to GENERIC.
    /// </summary>
    public eContentPack GetContentPackEnumByName(string packName)
    {
        // return converted string
        switch (packName)
        {
            case "GENERIC":
                return eContentPack.GENERIC;
            case "FARMYARD":
                return eContentPack.FARMYARD;
            case "KNIGHTS_CASTLES":
                return eContentPack.KNIGHTS_CASTLES;
            case "SEASCAPE":
                return eContentPack.SEASCAPE;
            case "NUMBERJACKS":
                return eContentPack.NUMBERJACKS;
            case "SPACE":
                return eContentPack.SPACE;
        }

        // return a default
        return eContentPack.GENERIC;
    }

    public void ResetContentList()
    {
        availablePacks.Clear();
        activatedPacks.Clear();

        // Unlike Awake, this list also includes MR_MEN.
        availablePacks.Add(eContentPack.FARMYARD);
        availablePacks.Add(eContentPack.GENERIC);
        availablePacks.Add(eContentPack.KNIGHTS_CASTLES);
        availablePacks.Add(eContentPack.NUMBERJACKS);
        availablePacks.Add(eContentPack.SEASCAPE);
        availablePacks.Add(eContentPack.SPACE);
        availablePacks.Add(eContentPack.MR_MEN);
    }

    public void ActivateContentPack(eContentPack pack)
    {
        // Don't activate locked themes.
        if (IsPackDisabled(pack))
        {
            return;
        }
        
        // Activating twice does nothing, so each pack appears at most once in the active list.
        if (activatedPacks.Contains(pack))
        {
            return;
        }

        activatedPacks.Add(pack);

        // remove all blacklisted content-packs
        if (blackLists.ContainsKey(pack))
        {
            // Removes the packs this one excludes.
            foreach (eContentPack packName in blackLists[pack])
            {
                if (availablePacks.Contains(packName))
                {
                    availablePacks.Remove(packName);
                }
            }
        }

        // Works on a copy, because removing from an ArrayList while enumerating it throws. This
        // pass removes the packs that exclude the new one.
        eContentPack[] packs = (eContentPack[])availablePacks.ToArray(typeof(eContentPack));

        foreach (eContentPack packName in packs)
        {
            if (blackLists.ContainsKey(packName) &&
                blackLists[packName].Contains(pack))
            {
                availablePacks.Remove(packName);
            }
        }
    }
	
    /// <summary>
    /// Names joined by commas in activation order, e.g. "GENERIC,SPACE". An empty string means no
    /// pack is active.
    /// </summary>
    public string GetActiveContentPacks()
    {
        string activePacks = string.Empty;

        foreach (eContentPack pack in activatedPacks)
        {
            if (activePacks.Length == 0)
            {
                activePacks += pack.ToString();
            }
            else
            {
                activePacks += "," + pack.ToString();
            }
        }

        if (activePacks.Length != 0)
        {
            activePacks.Remove(activePacks.Length - 1, 1);
        }

        return activePacks;
    }

    public bool IsPackDisabled(eContentPack pack)
    {
        // if related content pack isn't in availablePacks, it must be disabled
        if (availablePacks.Contains(pack) == false)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts with six packs available and none active, each with an empty blacklist. MR_MEN is not
    /// available until ResetContentList runs.
    /// </summary>
    void Awake()
    {
        instance = this;
        activatedPacks = new ArrayList();
        blackLists = new Dictionary<eContentPack, ArrayList>();

        // enabled all content packs
        availablePacks = new ArrayList();
        availablePacks.Add(eContentPack.FARMYARD);
        availablePacks.Add(eContentPack.GENERIC);
        availablePacks.Add(eContentPack.KNIGHTS_CASTLES);
        availablePacks.Add(eContentPack.NUMBERJACKS);
        availablePacks.Add(eContentPack.SEASCAPE);
        availablePacks.Add(eContentPack.SPACE);

        // setup black lists for farmyard content-pack
        farmyardBlacklist = new ArrayList();
        blackLists.Add(eContentPack.FARMYARD, farmyardBlacklist);

        // setup black lists for generic content-pack
        genericBlacklist = new ArrayList();
        blackLists.Add(eContentPack.GENERIC, genericBlacklist);

        // setup black lists for knights and castles content-pack
        knightsCastlesBlacklist = new ArrayList();
        blackLists.Add(eContentPack.KNIGHTS_CASTLES, knightsCastlesBlacklist);

        // setup black lists for numberjacks content-pack
        numberjacksBlacklist = new ArrayList();
        blackLists.Add(eContentPack.NUMBERJACKS, numberjacksBlacklist);

        // setup black lists for seascape content-pack
        seascapeBlacklist = new ArrayList();
        blackLists.Add(eContentPack.SEASCAPE, seascapeBlacklist);

        // setup black lists for space content-pack
        spaceBlacklist = new ArrayList();
        blackLists.Add(eContentPack.SPACE, spaceBlacklist);
    }
}
