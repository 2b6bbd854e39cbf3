// Project class missing from the sources, rewritten from its caller (MainController: catalogue, flat and project lists).
using System.Collections.Generic;

public class MainModel : Model
{
    //tiles
    public List<FloorData> Tilings = new List<FloorData>();
    public List<FurnitureCategory> FurnitureCategorys = new List<FurnitureCategory>();
    public List<FurnitureData> FurnitureList = new List<FurnitureData>();
    //flats of the layout service, and the template flats
    public List<FlatData> FlatList = new List<FlatData>();
    public List<FlatData> TemplateFlatList = new List<FlatData>();
    //paints and wallpapers
    public List<MaterialData> Materials = new List<MaterialData>();
    //saved designs
    public List<DesignProject> MyProject = new List<DesignProject>();
}
