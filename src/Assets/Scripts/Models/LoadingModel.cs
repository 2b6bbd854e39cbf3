// Project class missing from the sources: the model that View.createController("Loading") creates by name; LoadingController reads nothing from it.
public class LoadingModel : Model
{
}
