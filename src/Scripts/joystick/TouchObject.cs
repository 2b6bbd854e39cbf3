/*
 * Pairs a Touch with what it hit: a UI raycast result (Is2D), a physics hit, or nothing (IsHit
 * false). The constructor chosen sets these flags.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
 
public class TouchObject
{
    public Touch Touch { get; private set; }
    
    private RaycastResult _raycastResult;

    public RaycastHit _raycastHit;
    public bool          IsHit { get; private set; }
    public bool          Is2D  { get; private set; }
    public RaycastResult RaycastResult
    {
        get
        {
            // Throws unless the object was built from a RaycastResult.
            if (!Is2D) throw new InvalidOperationException("The raycast hit a 2D object!");
 
            return _raycastResult;
        }
        private set {_raycastResult = value;}
    }
    public RaycastHit    RaycastHit
    {
        get
        {
            // Returns an empty default hit for 2D touches; the public _raycastHit field can still
            // be read directly.
            return Is2D? default(RaycastHit) : _raycastHit;
        }
        private set {_raycastHit = value;}
    }
 
    /// <summary>
    /// Leaves Touch at its default value.
    /// </summary>
    public TouchObject()
    {
        IsHit = false;
    }
    public TouchObject(Touch touch, RaycastResult raycastResult)
    {
        IsHit         = true;
        Is2D          = true;
        Touch         = touch;
        RaycastResult = raycastResult;
    }   
    public TouchObject(Touch touch, RaycastHit raycastHit)
    {
        IsHit        = true;
        Is2D         = false;
        Touch        = touch;
        RaycastHit = raycastHit;
    }
 
    public TouchObject(Touch _touch)
    {
        IsHit = false;
        Touch = _touch;
    }
}
