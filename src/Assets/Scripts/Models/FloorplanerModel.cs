// Project class missing from the sources: the model that View.createController("Floorplaner") creates by name; FloorplanerController reads nothing from it.
public class FloorplanerModel : Model
{
}
