/*
 * Holds the furniture and decor objects chosen for a living room, from sofa and TV to dining
 * table, chairs, bed, painting and ceiling light, in plain fields behind read/write properties.
 */
using UnityEngine;
using System.Collections.Generic;

public class LivingRoomDesignedSet
{
    GameObject sofa;
    GameObject teaTable;
    GameObject tVStand;
    GameObject tV;
    GameObject diningTable;
    /// <summary>
    /// This is the only collection, and it starts as an empty list so chairs can be added at once.
    /// The setter replaces it with whatever list is given.
    /// </summary>
    List<GameObject> diningChair = new List<GameObject>();
    GameObject plant;
    GameObject bed;
    GameObject table;
    GameObject sit;
    GameObject cCabinet;
    GameObject painting;
    GameObject dinningCeilingLight;

    public GameObject Sofa { get => sofa; set => sofa = value;}
    public GameObject TeaTable { get => teaTable; set => teaTable = value;}
    public GameObject TVStand { get => tVStand; set => tVStand = value;}
    public GameObject TV { get => tV; set=> tV = value; }
    public GameObject DiningTable { get => diningTable; set => diningTable = value;}
    public List<GameObject> DiningChair { get => diningChair; set => diningChair = value; }
    public GameObject Plant { get => plant; set => plant = value; }
    public GameObject Bed { get => bed; set => bed = value;}
    public GameObject Table { get => table; set => table = value;}
    public GameObject Sit { get => sit; set => sit = value;}
    public GameObject CCabinet {set => cCabinet = value; get => cCabinet;}
    public GameObject Painting {set => painting = value; get => painting;}
    public GameObject DinningCeilingLight {set => dinningCeilingLight = value; get => dinningCeilingLight;}
}
