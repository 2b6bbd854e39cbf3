/*
 * Holds the base state for a paintable surface: which renderer and material slot it owns, the
 * originals to restore, what is applied now, and an outline used to highlight it.
 */
using UnityEngine;

public class FlatStructure
{
    public string Type = "floordata";

    public GameObject ByObject;
    public string StructureName;
    public int MaterialIndex;
    public int PlugOneIndex;
    public Material[] OriginMaterials;
    public Material OriginMaterial;
    public MaterialData MaterialUsing;
    public Color SubColorUsing;
    public FloorData FloorDataUsing;
    public GameObject MaterialObject;
    public GameObject HightlightObject;
    public PlaceMethod FloorPattern;
    public Bounds MyBounds;
    public EPOOutline.Outlinable Outlineable;


    /// <summary>
    /// Puts only OriginMaterial into the owned slot and clears the applied material, floor data and
    /// pattern, unlike ApplyOriginMaterial, which restores the whole saved array.
    /// </summary>
    public virtual void SetDefault()
    {
        Material[] materials = ByObject.GetComponent<MeshRenderer>().materials;
        materials[MaterialIndex] = OriginMaterial;
        ByObject.GetComponent<MeshRenderer>().materials = materials;
        MaterialUsing = null;
        FloorDataUsing = null;
        FloorPattern = PlaceMethod.Null;
        if (MaterialObject)
        {
            GameObject.Destroy(MaterialObject);
        }
    }

    /// <summary>
    /// With no outline held yet, adds an Outlinable to ByObject and targets its MeshRenderer;
    /// otherwise re-reads the existing component.
    /// </summary>
    public void GenHighlight()
    {
        if (Outlineable != null)
            Outlineable = ByObject.GetComponent<EPOOutline.Outlinable>();
        else
        {
            Outlineable = ByObject.AddComponent<EPOOutline.Outlinable>();

            var target = new EPOOutline.OutlineTarget(ByObject.GetComponent<MeshRenderer>());
            Outlineable.TryAddTarget(target);

        }

        Outlineable.OutlineParameters.Color = new Color(0, 203, 255);
        Outlineable.enabled = true;
    }
    public void ShibarakuShowHightlight()
    {
        Outlineable.enabled = true;
    }
    public void ApplyOriginMaterial()
    {
        ByObject.GetComponent<MeshRenderer>().materials = OriginMaterials;
    }

    /// <summary>
    /// Turning on reuses the outline or builds one through GenHighlight, then picks yellow for a
    /// side highlight or the default outline colour; turning off only disables it.
    /// </summary>
    public void SetHightlight(bool state, bool sideHighlight = false)
    {
        if (state)
        {
            if (Outlineable != null)
            {
                Outlineable.enabled = true;
            }
            else
            {
                GenHighlight();
            }

            if (sideHighlight)
            {
                Outlineable.OutlineParameters.Color = Color.yellow;
            }
            else
            {
                Outlineable.OutlineParameters.Color = new Color(0, 203, 255);
            }
        }
        else
        {
            if (Outlineable != null)
            {
                Outlineable.enabled = false;
            }
        }

    }


}
