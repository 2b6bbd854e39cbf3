/*
 * Holds a kitchen's single cabinet object behind a plain property.
 */
using UnityEngine;

public class KitchenDesignedSet
{
    GameObject cabinet;

    public GameObject Cabinet { get => cabinet; set => cabinet = value; }
}
