// Project class missing from the sources, rewritten from its caller (HomeController: estate, saved design and flat buttons, region list).
using System.Collections.Generic;
using UnityEngine;

public class HomeModel : Model
{
    public GameObject EstateCard{
        get{ return Resources.Load<GameObject>("UIPrefabs/Home/EstateCard"); }
    }
    public GameObject SavedDesignCard{
        get{ return Resources.Load<GameObject>("UIPrefabs/Home/SavedDesignCard"); }
    }
    public GameObject FlatBtn{
        get{ return Resources.Load<GameObject>("UIPrefabs/Home/FlatBtn"); }
    }
    public GameObject EstateHintButton{
        get{ return Resources.Load<GameObject>("UIPrefabs/Home/EstateHintButton"); }
    }

    //the district list when no area is chosen: only the "district" title
    public List<string> EmptyRegion_chi{
        get{ return new List<string>(){ "地區" }; }
    }
}
