/*
 * Looks up layer indices by name each time a property is read, so callers get the index of a layer
 * defined in the project's Tags and Layers settings. Nothing is cached: every getter calls
 * LayerMask.NameToLayer again, which returns -1 when no layer has that name. The result is a layer
 * index, not a mask, so a physics query that takes a layer mask needs 1 << index.
 */
using UnityEngine;

public static class Layers
{
    public static int Default
    {
        get { return LayerMask.NameToLayer("Default"); }
    }
    
    /// <summary>
    /// The built-in name contains a space, unlike every custom name below, and must be spelled
    /// exactly as written.
    /// </summary>
    public static int IgnoreRaycast
    {
        get { return LayerMask.NameToLayer("Ignore Raycast"); }
    }

    public static int UI
    {
        get { return LayerMask.NameToLayer("UI"); }
    }

    /// <summary>
    /// From here on the layers are project-defined; a renamed or missing layer makes its getter
    /// return -1 instead of failing.
    /// </summary>
    public static int PageOverlay
    {
        get { return LayerMask.NameToLayer("PageOverlay"); }
    }

    public static int Page2D
    {
        get { return LayerMask.NameToLayer("Page2D"); }
    }

    public static int SceneOverlay
    {
        get { return LayerMask.NameToLayer("SceneOverlay"); }
    }
    
    public static int Scene2D
    {
        get { return LayerMask.NameToLayer("Scene2D"); }
    }

    /// <summary>
    /// Collision checks in the joystick code compare hit layer names against the literal "Wall", so
    /// this name and that string must stay identical.
    /// </summary>
    public static int Wall
    {
        get { return LayerMask.NameToLayer("Wall"); }
    }
    
    public static int Node
    {
        get { return LayerMask.NameToLayer("Node"); }
    }
    
    public static int WallOpening
    {
        get { return LayerMask.NameToLayer("WallOpening"); }
    }
    
    public static int Window
    {
        get { return LayerMask.NameToLayer("Window"); }
    }
    
    public static int FlatBase
    {
        get { return LayerMask.NameToLayer("FlatBase"); }
    }
    
    public static int Ground
    {
        get { return LayerMask.NameToLayer("Ground"); }
    }
    
    public static int Door
    {
        get { return LayerMask.NameToLayer("Door"); }
    }
    
    public static int Floor
    {
        get { return LayerMask.NameToLayer("Floor"); }
    }
    
    public static int Furniture
    {
        get { return LayerMask.NameToLayer("Furniture"); }
    }
    
    public static int Ceiling
    {
        get { return LayerMask.NameToLayer("Ceiling"); }
    }
    
    public static int TempPlane
    {
        get { return LayerMask.NameToLayer("TempPlane"); }
    }

}
