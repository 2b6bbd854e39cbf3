/*
 * Reads an fSpy JSON export and moves a Unity camera to match it. The four small classes mirror
 * the export's field names so that Newtonsoft can deserialize them. LoadfSpyFileByText builds a
 * position and rotation from the camera transform matrix. It then changes the axes either by the
 * static settings _toggleAxis and _rotateX or, when _toggleAxis is 0, by the export's first two
 * vanishing point axes. An unsupported pair stops before any camera is touched.
 */
using UnityEngine;
using Newtonsoft.Json;

public class fSpyPoint
{
    public float x;
    public float y;
}

public class fSpyMatrix
{
    /// <summary>
    /// A nested JSON array is read into a two-dimensional array; the loader needs at least 4x4.
    /// </summary>
    public float[,] rows;
}

public class fSpyCameraParameters
{
    public fSpyPoint principalPoint;
    public fSpyMatrix viewTransform;
    public fSpyMatrix cameraTransform;
    public float horizontalFieldOfView;
    public float verticalFieldOfView;
    public fSpyPoint[] vanishingPoints;
    public string[] vanishingPointAxes;
    public float relativeFocalLength;
    public int imageWidth;
    public int imageHeight;
}

public class fSpyData
{
    public string[] warnings;
    public fSpyCameraParameters cameraParameters;
}

public static class TC_FspyLoader
{
    /// <summary>
    /// 0 selects the automatic path; 1 swaps y and z, and 2 to 4 negate x, y or z.
    /// </summary>
    public static int _toggleAxis = 0;
    /// <summary>
    /// Only read when _toggleAxis is above 0; 1 adds 90 degrees about x and 2 adds 180.
    /// </summary>
    public static int _rotateX = 0;

    /// <summary>
    /// Throws if the text lacks cameraParameters or its cameraTransform.
    /// </summary>
    public static void LoadfSpyFileByText(string text, Camera camera = null)
    {
        Debug.Log(JsonConvert.DeserializeObject(text));

        fSpyData data = JsonConvert.DeserializeObject<fSpyData>(text);

        var rows = data.cameraParameters.cameraTransform.rows;

        var manMat = Matrix4x4.identity;
        
        // Each of the four rows is copied in turn, so row r of the matrix equals rows[r, *].
        for (int r = 0; r < 4; ++r)
            manMat.SetRow(r, new Vector4(rows[r, 0], rows[r, 1], rows[r, 2], rows[r, 3]));

        // The translation is read from the last column of the first three rows.
        var manPos = new Vector3(manMat[0, 3], manMat[1, 3], manMat[2, 3]);

        // The inverse of the matrix rotation is used as the camera rotation.
        var manRotation = Quaternion.Inverse(manMat.rotation);

        if (_toggleAxis > 0)
        {
            switch (_toggleAxis)
            {
                case 1:
                    {
                        // Swapping the y and z components of both the position and the quaternion
                        // moves between the two up-axis conventions; the 90 degree turn then tilts
                        // the result.
                        var temp = manPos.z;
                        manPos.z = manPos.y;
                        manPos.y = temp;

                        temp = manRotation.z;
                        manRotation.z = manRotation.y;
                        manRotation.y = temp;

                        manRotation *= Quaternion.AngleAxis(90f, Vector3.right);
                    }
                    break;
                case 2:
                    {
                        manPos.x *= -1f;
                        manRotation.x *= -1f;
                    }
                    break;
                case 3:
                    {
                        manPos.y *= -1f;
                        manRotation.y *= -1f;
                    }
                    break;
                case 4:
                    {
                        manPos.z *= -1f;
                        manRotation.z *= -1f;
                    }
                    break;


            }

            // This sits inside the manual branch, so _rotateX has no effect when _toggleAxis is 0.
            switch (_rotateX)
            {
                case 1:
                    {
                        manRotation *= Quaternion.AngleAxis(90f, Vector3.right);
                    }
                    break;


                case 2:
                    {
                        manRotation *= Quaternion.AngleAxis(180f, Vector3.right);
                    }
                    break;
            }

        }
        else
        {
            // Only the second axis decides the change: zPositive or yPositive negates y and adds
            // 180 degrees about x, while zNegative or yNegative negates z. The x sign never
            // changes the result. Needs at least two entries in vanishingPointAxes.
            if (data.cameraParameters.vanishingPointAxes[0] == "xNegative" && data.cameraParameters.vanishingPointAxes[1] == "zPositive")
            {
                manPos.y *= -1f;
                manRotation.y *= -1f;
                manRotation *= Quaternion.AngleAxis(180f, Vector3.right);
            }
            else if (data.cameraParameters.vanishingPointAxes[0] == "xNegative" && data.cameraParameters.vanishingPointAxes[1] == "zNegative")
            {
                manPos.z *= -1f;
                manRotation.z *= -1f;
            }
            else if (data.cameraParameters.vanishingPointAxes[0] == "xNegative" && data.cameraParameters.vanishingPointAxes[1] == "yPositive")
            {
                manPos.y *= -1f;
                manRotation.y *= -1f;
                manRotation *= Quaternion.AngleAxis(180f, Vector3.right);
            }
            else if (data.cameraParameters.vanishingPointAxes[0] == "xNegative" && data.cameraParameters.vanishingPointAxes[1] == "yNegative")
            {
                manPos.z *= -1f;
                manRotation.z *= -1f;
            }
            else if (data.cameraParameters.vanishingPointAxes[0] == "xPositive" && data.cameraParameters.vanishingPointAxes[1] == "zPositive")
            {
                manPos.y *= -1f;
                manRotation.y *= -1f;
                manRotation *= Quaternion.AngleAxis(180f, Vector3.right);
            }
            else if (data.cameraParameters.vanishingPointAxes[0] == "xPositive" && data.cameraParameters.vanishingPointAxes[1] == "zNegative")
            {
                manPos.z *= -1f;
                manRotation.z *= -1f;
            }
            else if (data.cameraParameters.vanishingPointAxes[0] == "xPositive" && data.cameraParameters.vanishingPointAxes[1] == "yPositive")
            {
                manPos.y *= -1f;
                manRotation.y *= -1f;
                manRotation *= Quaternion.AngleAxis(180f, Vector3.right);
            }
            else if (data.cameraParameters.vanishingPointAxes[0] == "xPositive" && data.cameraParameters.vanishingPointAxes[1] == "yNegative")
            {
                manPos.z *= -1f;
                manRotation.z *= -1f;
            }
            else
            {
                // For example, a first axis of "yPositive" lands here, and the camera is left
                // where it was.
                Debug.LogError("Unsupported Vanishing Point Axes.");
                return;
            }
        }

        //retrieve main camera once fspy file has been loaded
        var cam = Camera.main;

        //option to use the given camera instead of the main camera
        if (camera != null)
        {
            cam = camera;
        }

        // Only the pose is set; the field of view from the file is not applied to the camera.
        cam.transform.SetPositionAndRotation(manPos, manRotation);

        // Logs the unadjusted matrix rotation, not the rotation that was applied.
        Debug.Log($"fieldOfView:{cam.fieldOfView}\nQuaternion:{manMat.rotation.ToString("F3")}\nPosition:{manPos.ToString("F3")}\n");
    }
}
