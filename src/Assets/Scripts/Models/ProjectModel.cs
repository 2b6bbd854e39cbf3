// Project class missing from the sources: the model that View.createController("Project") creates by name; ProjectController reads nothing from it.
public class ProjectModel : Model
{
}
