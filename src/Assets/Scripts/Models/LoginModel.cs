// Project class missing from the sources: the model that View.createController("Login") creates by name; LoginController reads nothing from it.
public class LoginModel : Model
{
}
