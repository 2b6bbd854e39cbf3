/*
 * Holds camera-calibration values as plain mutable properties. Axis pairs two 2D points and works
 * out the direction between them. ITC_CameraParameter groups a principal point, two transforms,
 * the fields of view, a relative focal length, an image size, and three vanishing points with
 * their axes. Each property reads or writes its backing field directly, with no checks, so callers
 * may fill them in any order. Assigning either array property replaces the whole array, so its
 * length is not held at three.
 */
using UnityEngine;

public class Axis
{
    private Vector2 _a, _b;
    public Axis(Vector2 a, Vector2 b)
    {
        _a = a;
        _b = b;
    }
    public Vector2 A
    {
        get
        {
            return _a;
        }
        set
        {
            _a = value;
        }
    }
    public Vector2 B
    {
        get
        {
            return _b;
        }
        set
        {
            _b = value;
        }
    }
    /// <summary>
    /// Recomputed from the current A and B on every read, so it points from A toward B; e.g.
    /// A=(1,2), B=(4,6) gives (3,4).
    /// </summary>
    public Vector2 Direction
    {
        get
        {
            return B - A;
        }
    }
};

public class ITC_CameraParameter
{
    /// <summary>
    /// Starts at (0,0) until a caller assigns it.
    /// </summary>
    private Vector2 _principalPoint = new Vector2();
    private Transform _viewTransform;
    private Transform _cameraTransform;
    private float _horizontalFOV;
    private float _verticalFOV;
    private float _relativeFocalLength;
    private float _imageWidth;
    private float _imageHeight;
    /// <summary>
    /// Three zero vectors until set.
    /// </summary>
    private Vector2[] vanishingPoints = new Vector2[3];
    /// <summary>
    /// Three null entries until a caller stores Axis objects in them.
    /// </summary>
    private Axis[] vanishingPointAxes = new Axis[3];

    public Vector2 PrincipalPoint
    {
        get
        {
            return _principalPoint;
        }
        set
        {
            _principalPoint = value;
        }
    }
    public Transform ViewTransform
    {
        get
        {
            return _viewTransform;
        }
        set
        {
            _viewTransform = value;
        }
    }
    public Transform CameraTransform
    {
        get
        {
            return _cameraTransform;
        }
        set
        {
            _cameraTransform = value;
        }
    }
    public float HorizontalFOV
    {
        get
        {
            return _horizontalFOV;
        }
        set
        {
            _horizontalFOV = value;
        }
    }
    public float VerticalFOV
    {
        get
        {
            return _verticalFOV;
        }
        set
        {
            _verticalFOV = value;
        }
    }
    public float RelativeFocalLength
    {
        get
        {
            return _relativeFocalLength;
        }
        set
        {
            _relativeFocalLength = value;
        }
    }
    public float ImageWidth
    {
        get
        {
            return _imageWidth;
        }
        set
        {
            _imageWidth = value;
        }
    }
    public float ImageHeight
    {
        get
        {
            return _imageHeight;
        }
        set
        {
            _imageHeight = value;
        }
    }


    public Vector2[] VanishingPoints
    {
        get
        {
            return vanishingPoints;
        }
        set
        {
            vanishingPoints = value;
        }
    }

    /// <summary>
    /// The getter hands out the live array, so writing to its elements changes this object's state.
    /// </summary>
    public Axis[]  VanishingPointAxes
    {
        get
        {
            return vanishingPointAxes;
        }
        set
        {
            vanishingPointAxes = value;
        }
    }
}
