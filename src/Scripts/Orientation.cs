/*
 * Holds a Text reference; its Start, Update and resize callbacks have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;


public class Orientation : MonoBehaviour
{
    public Text TypeText;
    
    void Start()
    {
        
    }

    
    void Update()
    {
        
    }

    void OnRectTransformDimensionsChange()
    {
    }
}
