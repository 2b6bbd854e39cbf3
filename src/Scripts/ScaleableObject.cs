/*
 * Base component for an object sized by pairs of ObjectNode handles: AdjacentNodes span one
 * direction and WidthAdjacentNodes the other. MoveNode, MoveNodeVertical and DragEnd do nothing
 * here and can be overridden to respond to touch drags. The distance and midpoint helpers read the
 * node positions for sizing and placement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScaleableObject : MonoBehaviour
{
    public Transform Root;
    public List<ObjectNode> AdjacentNodes = new List<ObjectNode>();
    public List<ObjectNode> WidthAdjacentNodes = new List<ObjectNode>();


    public List<Transform> AdjacentNodesPosition = new List<Transform>();
    public List<Transform> WidthAdjacentNodesPosition = new List<Transform>();
    private void Start()
    {
        
    }
    // Update is called once per frame
    private void Update()
    {
        
        
    }

    public virtual void MoveNode(ObjectNode node,TouchObject touchObject)
    {

    }

    public virtual void MoveNodeVertical(ObjectNode node, TouchObject touchObject)
    {
     

    }
    public virtual void DragEnd(TouchObject touchObject)
    {

    }
    /// <summary>
    /// Uses only the first two entries of AdjacentNodes and fails if there are fewer. Since it
    /// compares localPosition values, the result is meaningful only when both nodes share a parent.
    /// </summary>
    public float CalNodeDistance()
    {
        Vector3 start_pos = AdjacentNodes[0].transform.localPosition;
        Vector3 end_pos = AdjacentNodes[1].transform.localPosition;
      
         return Vector3.Distance(start_pos, end_pos);
  

    
    }

    /// <summary>
    /// Lerp at 0.5 gives the midpoint; for example, nodes at (0,0,0) and (4,2,0) give (2,1,0).
    /// </summary>
    public Vector3 GetCenterPosition()
    {

        Vector3 start_pos = AdjacentNodes[0].transform.localPosition;
        Vector3 end_pos = AdjacentNodes[1].transform.localPosition;

     

          return Vector3.Lerp(start_pos, end_pos, 0.5f);
   
    }

    /// <summary>
    /// Works like CalNodeDistance but on WidthAdjacentNodes, with the same need for at least two
    /// entries.
    /// </summary>
    public float CalVerticalNodeDistance()
    {

        Vector3 start_pos = WidthAdjacentNodes[0].transform.localPosition;
        Vector3 end_pos = WidthAdjacentNodes[1].transform.localPosition;
     

        
        return Vector3.Distance(start_pos, end_pos);
    }

    public Vector3 GetVerticalCenterPosition()
    {

        Vector3 start_pos = WidthAdjacentNodes[0].transform.localPosition;
        Vector3 end_pos = WidthAdjacentNodes[1].transform.localPosition;

   


        return Vector3.Lerp(start_pos, end_pos, 0.5f);

    }




    


}
