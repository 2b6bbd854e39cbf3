/*
 * Links a floor button to its FloorData for the icon loader.
 */
using UnityEngine;

public class ITC_MaterialBtn : MonoBehaviour
{
    public FloorData BtnFloorData;
}
