// Project class missing from the sources: the model that View.createController("Initialization") creates by name; InitializationController reads nothing from it.
public class InitializationModel : Model
{
}
