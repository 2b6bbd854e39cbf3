// Project code missing from the sources (LoginView is partial; its register handler was in this piece), written from its
// caller RegisterConfirmBtn and the sibling confirm handlers: it checks the register panel's fields and calls Register.
public partial class LoginView
{
    void RegisterConfirm()
    {
        if (string.IsNullOrEmpty(RegUserID_land.text) || string.IsNullOrEmpty(RegUserPW_land.text) ||
            string.IsNullOrEmpty(RegConfirmUserPW_land.text) || string.IsNullOrEmpty(RegUserName_land.text))
            return;

        string email = RegUserID_land.text;
        string pw = RegUserPW_land.text;
        if (!email.Contains("@"))
        {
            RegisterMsg.text = VersionSelect.Instance.GetLocalizedString("EmailNotCorrect", "Login");
            return;
        }
        if (pw != RegConfirmUserPW_land.text)
        {
            RegisterMsg.text = VersionSelect.Instance.GetLocalizedString("PasswordNotMatch", "Login");
            return;
        }
        int phone;
        int.TryParse(RegPhone_land.text, out phone);
        RegisterConfirmBtn.interactable = false;
        RegisterMsg.text = "";
        ((LoginController)_myController).Register(email, pw, RegUserName_land.text, phone, RegCompanyName_land.text);
    }
}
