/*
 * Groups walls that lie along one line, together with a direction, door, window and split flags
 * and a cached width. It derives the group's center from the walls' renderer bounds, and its total
 * width from the walls' widths.
 */
using System.Collections.Generic;
using UnityEngine;

public class LinedWalls
{   
    List<Wall> _walllist = new List<Wall>();
    Vector3 _direction = new Vector3();
    float _width;
    bool haveDoor;
    bool haveWindow;
    bool isSplitedWall;
    bool isOutSideWall;
    public List<Wall> Walllist {set{_walllist = value;} get{return _walllist;}}
    public Vector3 Direction {set{_direction = value;} get{return _direction;}}
    public bool HaveDoor {set{haveDoor = value;} get{return haveDoor;}}
    public bool HaveWindow {set{haveWindow = value;} get{return haveWindow;}}
    public float Width {set{_width = value;} get{return _width;}}
    public bool IsSplitedWall {set{isSplitedWall = value;} get{return isSplitedWall;}}
    public bool IsOutSideWall {set{isOutSideWall = value;} get{return isOutSideWall;}}

    public Vector3 GetCenterPoint()
    {
        // The bounds start from the first wall's renderer so that the origin is not pulled into
        // them. With no walls, the center is the zero vector.
        Bounds combinedBounds = new Bounds();
        if (Walllist.Count > 0) combinedBounds = Walllist[0].ByObject.GetComponent<Renderer>().bounds;
        foreach(var wall in Walllist)
        {
            combinedBounds.Encapsulate(wall.ByObject.GetComponent<Renderer>().bounds);
        }
        return combinedBounds.center;
    }

    public float GetTotalWidth(){
        // A nonzero Width acts as a cached result. A total of zero is stored too, so it is summed
        // again on the next call.
        if (Width != 0) return Width;
        
        float totalWidth = 0;
        List<Wall> usedWalls = new List<Wall>();
        foreach (Wall w in Walllist)
        {
            // Walls whose object name splits into fewer than three underscore parts always add
            // their width.
            if (w.ByObject.name.Split('_').Length < 3)
            {
                totalWidth += w.Width;
                continue;
            }

            // Other walls count once per x/z position: the first one seen adds its width and marks
            // every other wall at the same exact x and z as used, so pieces stacked there are not
            // summed twice.
            if (!usedWalls.Contains(w))
            {
                totalWidth += w.Width;
                usedWalls.Add(w);
                foreach(Wall ww in Walllist){
                    if(ww!=w&&ww.ByObject.transform.position.x==w.ByObject.transform.position.x&&ww.ByObject.transform.position.z==w.ByObject.transform.position.z){
                        usedWalls.Add(ww);
                    }
                }
            }
        }

        Width = totalWidth;
        return Width;
    }
}
