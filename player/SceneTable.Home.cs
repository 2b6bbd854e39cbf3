// Scene 0's home page: its view, and the parts of the page and its prefabs that the code counts, indexes or reads the state of.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void BuildHomePage(GameObject page)
        {
            Add<HomeView>(page);
            // the area filter: one toggle per area, named as the flats' regions, in the order of the area dropdowns' options
            // (HomeController finds an area's toggle by the dropdown's value)
            string[] areas = { "地區", "港島", "九龍", "新界" };
            var filter = page.transform.Find("Landscape/SearchDBPage/AreaDD/AreaRegionFilter");
            foreach (var area in areas)
                Add<Toggle>(Placeholders.Create(area, filter.Find("AreaDD")));
            foreach (var dropdown in new[] { "Landscape/SearchDBPage/AreaDD/AreaDD", "Portrait/SearchDBPage/LayoutContainer/Viewport/Content/AreaDD/AreaDD" })
                Add<Dropdown>(page.transform.Find(dropdown).gameObject).AddOptions(new System.Collections.Generic.List<string>(areas));
            // hidden until opened: the panel that asks before a saved plan is deleted, and the account page (the user's button toggles it)
            page.transform.Find("Landscape/SearchDBPage/DeletePanel").gameObject.SetActive(false);
            page.transform.Find("Landscape/AccountPage").gameObject.SetActive(false);
            // the district list's hidden first row, which UpdateAreaDD copies for each district
            var row = Placeholders.Create("Region", filter.Find("RegionDD/Viewport/Content"));
            Add<Toggle>(row);
            row.SetActive(false);
            // a flat button is highlighted once picked (a second click opens the flat)
            Resources.Load<GameObject>("UIPrefabs/Home/FlatBtn").transform.Find("highlight").gameObject.SetActive(false);
        }
    }
}
