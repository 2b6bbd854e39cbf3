/*
 * Holds the errors, warnings and camera parameters from a camera solve, as plain get/set
 * properties over private fields.
 */
using UnityEngine;

public class ITC_Result
{
    public string[] Errors
    {
        get { return _errors; }
        set { _errors = value; }
    }

    public string[] Warnings
    {
        get { return _warnings; }
        set { _warnings = value; }
    }

    public ITC_CameraParameter CameraParameters
    {
        get { return _cameraParameters; }
        set { _cameraParameters = value; }
    }

    private string[] _errors;
    private string[] _warnings;
    private ITC_CameraParameter _cameraParameters;

    /// <summary>
    /// Both arrays start null, not empty, so callers must check for null before reading them.
    /// </summary>
    public ITC_Result()
    {
        Errors = null;
        Warnings = null;
    }

}
