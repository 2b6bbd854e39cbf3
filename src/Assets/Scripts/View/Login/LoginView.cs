/*
 * Builds the login screen for a portrait and a landscape layout. Start first finds every widget by
 * a fixed child path under each root, then calls createController with "Login", then attaches
 * button and field listeners. Most listeners cast _myController to LoginController and pass the
 * typed values on to it. The landscape layout also holds register, verify-email, forgot-password
 * and phone-login panels, which are shown and hidden here with SetActive. The user ID, password
 * and keep-login toggle are mirrored between the two layouts, and light input checks run before
 * the controller is called, with failures shown as localized strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class LoginView : View
{
    //Portrait
    public Button BackBtn ,LoginBtn, ForgetPWBtn,RegBtn ,FBBtn, TwBtn, GoogleBtn, IGBtn;
    /// <summary>
    /// Portrait credential fields. Every change to their text is copied into UserID_land and
    /// UserPW_land, and changes to those are copied back.
    /// </summary>
    public InputField UserID, UserPW;
    public Text LoginMeg;
    public Toggle KeepLoginToggle;
    public Transform LoadingBlockPanel;

    //Landscape
    public Button BackBtn_land, LoginBtn_land, ForgetPWBtn_land, RegBtn_land , ToPhoneLoginBtn_land, ToUserIDLoginBtn_land, LoginSendOTPBtn_land;
    public Button FBBtn_land, TwBtn_land, GoogleBtn_land, IGBtn_land;
    public InputField UserID_land, UserPW_land;
    public Text LoginMeg_land;
    public Toggle KeepLoginToggle_land;
    /// <summary>
    /// Container for phone and one-time-code login. Whether it is active decides which path
    /// LoginBtn_land takes.
    /// </summary>
    public Transform PhoneLogin_land;
    public InputField PhoneLoginIF_land, OTPLoginIF_land;
    public Transform LoadingBlockPanel_land;

    /// <summary>
    /// Register panel in the landscape layout. RegBtn_land opens it, RegisterBackBtn closes it, and
    /// RegisterConfirmBtn calls RegisterConfirm.
    /// </summary>
    public Transform RegisterPanel_land;
    public InputField RegUserID_land, RegUserPW_land, RegConfirmUserPW_land,RegUserName_land,RegCompanyName_land, RegPhone_land;
    public Button RegisterConfirmBtn, RegisterBackBtn;
    public TMPro.TMP_Text RegisterMsg;

    /// <summary>
    /// Verify-email panel. Both its resend button and its confirm button read the address from
    /// VerifyEmailUserID_land.
    /// </summary>
    public Transform VerifyEmailPanel_land;
    public Text VerifyEmailTitle_land;
    public InputField VerifyEmailUserID_land, VerifyEmailCode_land;
    public Button VerifyEmailConfirmBtn, VerifyEmailBackBtn, VerifyEmailResetBtn;
    public TMPro.TMP_Text VerifyEmailMsg;


    public Transform ForgetPWPanel_land;
    /// <summary>
    /// Two pages of the forgot-password panel. Page1 takes only an email address; Page2 takes the
    /// email, the code, a new password and its confirmation.
    /// </summary>
    public Transform ForgetPWStep1,ForgetPWStep2;
    public InputField ForgetPWUserID_land, ResetPWUserID_land, ResetPWCode_land ,ResetPWUserPW_land, ResetPWConfirmUserPW_land;
    public Button ForgetPWConfirmBtn, ForgetPWBackBtn, ResetPWConfirmBtn;
    public TMPro.TMP_Text ForgetPWMsg, ResetPWMsg;

    //other
    public Text OtherMeg_land;
    /// <summary>
    /// The SSO and guest entry points exist only in the landscape layout.
    /// </summary>
    public Button SSOLoginBtn_land, GuestBtn_land;
    // Start is called before the first frame update
    void Start()
    {
        // Every later lookup goes through these two transforms. If the scene has no child named
        // Portrait or Landscape, the next Find runs on null and throws.
        Portrait = transform.Find("Portrait");
        Landscape = transform.Find("Landscape");

        UserID = Portrait.Find("UserIDIF").GetComponent<InputField>();
        UserPW = Portrait.Find("PasswordIF").GetComponent<InputField>();
        KeepLoginToggle = Portrait.Find("KeepLoginToggle").GetComponent<Toggle>();
        BackBtn = Portrait.Find("BackBtn").GetComponent<Button>();
        LoginBtn = Portrait.Find("LoginBtn").GetComponent<Button>();
        ForgetPWBtn = Portrait.Find("ForgetPWBtn").GetComponent<Button>();
        LoginMeg = Portrait.Find("LoginMeg").GetComponent<Text>();
        RegBtn = Portrait.Find("RegisterBtn").GetComponent<Button>();
        FBBtn = Portrait.Find("SocialMediaLogonList/FacebookBtn").GetComponent<Button>();
        TwBtn = Portrait.Find("SocialMediaLogonList/TwitterBtn").GetComponent<Button>();
        GoogleBtn = Portrait.Find("SocialMediaLogonList/GoogleBtn").GetComponent<Button>();
        IGBtn = Portrait.Find("SocialMediaLogonList/InstagramBtn").GetComponent<Button>();
        LoadingBlockPanel = Portrait.Find("LoadingBlockPanel");

        // Landscape copies of the same controls, found by the same relative paths as the portrait
        // ones.
        UserID_land = Landscape.Find("UserIDIF").GetComponent<InputField>();
        UserPW_land = Landscape.Find("PasswordIF").GetComponent<InputField>();
        KeepLoginToggle_land = Landscape.Find("KeepLoginToggle").GetComponent<Toggle>();
        BackBtn_land = Landscape.Find("BackBtn").GetComponent<Button>();
        LoginBtn_land = Landscape.Find("LoginBtn").GetComponent<Button>();
        ForgetPWBtn_land = Landscape.Find("ForgetPWBtn").GetComponent<Button>();
        LoginMeg_land = Landscape.Find("LoginMeg").GetComponent<Text>();
        RegBtn_land = Landscape.Find("RegisterBtn").GetComponent<Button>();
        FBBtn_land = Landscape.Find("SocialMediaLogonList/FacebookBtn").GetComponent<Button>();
        TwBtn_land = Landscape.Find("SocialMediaLogonList/TwitterBtn").GetComponent<Button>();
        GoogleBtn_land = Landscape.Find("SocialMediaLogonList/GoogleBtn").GetComponent<Button>();
        IGBtn_land = Landscape.Find("SocialMediaLogonList/InstagramBtn").GetComponent<Button>();
        LoadingBlockPanel_land = Landscape.Find("LoadingBlockPanel");

        OtherMeg_land = Landscape.Find("OtherMeg").GetComponent<Text>();

        ToPhoneLoginBtn_land = Landscape.Find("ToPhoneLoginBtn").GetComponent<Button>();
        PhoneLogin_land = Landscape.Find("PhoneLogin");
        PhoneLoginIF_land = PhoneLogin_land.Find("PhoneIF").GetComponent<InputField>();
        OTPLoginIF_land = PhoneLogin_land.Find("OTPIF").GetComponent<InputField>();
        // The send-code button is a child of the OTP field, so it is found through that field's
        // transform.
        LoginSendOTPBtn_land = OTPLoginIF_land.transform.Find("SendOTP").GetComponent<Button>();
        ToUserIDLoginBtn_land = PhoneLogin_land.Find("ToUserIDLoginBtn").GetComponent<Button>();

        //register panel
        RegisterPanel_land = Landscape.Find("Register");
        // The register fields sit inside a scroll view, which is why the paths run through Scroll
        // View/Viewport/Content. Renaming any node in that path makes GetComponent run on a null
        // Find result and throw here.
        RegUserID_land = RegisterPanel_land.Find("Scroll View/Viewport/Content/EmailIF").GetComponent<InputField>();
        RegUserPW_land = RegisterPanel_land.Find("Scroll View/Viewport/Content/PasswordIF").GetComponent<InputField>();
        RegConfirmUserPW_land = RegisterPanel_land.Find("Scroll View/Viewport/Content/ConfirmPasswordIF").GetComponent<InputField>();
        RegUserName_land = RegisterPanel_land.Find("Scroll View/Viewport/Content/NameIF").GetComponent<InputField>();
        RegCompanyName_land = RegisterPanel_land.Find("Scroll View/Viewport/Content/CompanyName").GetComponent<InputField>();
        RegPhone_land = RegisterPanel_land.Find("Scroll View/Viewport/Content/Phone").GetComponent<InputField>();
        RegisterConfirmBtn = RegisterPanel_land.Find("Scroll View/Viewport/Content/RegisterBtn").GetComponent<Button>();
        RegisterBackBtn = RegisterPanel_land.Find("BackBtn").GetComponent<Button>();
        RegisterMsg = RegisterPanel_land.Find("Scroll View/Viewport/Content/RegisterMsg").GetComponent<TMPro.TMP_Text>();

        //verify email panel
        VerifyEmailPanel_land = Landscape.Find("VerifyEmail");
        VerifyEmailTitle_land = VerifyEmailPanel_land.Find("Scroll View/Viewport/Content/Title").GetComponent<Text>();
        VerifyEmailUserID_land = VerifyEmailPanel_land.Find("Scroll View/Viewport/Content/EmailIF").GetComponent<InputField>();
        VerifyEmailCode_land = VerifyEmailPanel_land.Find("Scroll View/Viewport/Content/code").GetComponent<InputField>();
        VerifyEmailConfirmBtn = VerifyEmailPanel_land.Find("Scroll View/Viewport/Content/VerifyBtn").GetComponent<Button>();
        VerifyEmailBackBtn = VerifyEmailPanel_land.Find("BackBtn").GetComponent<Button>();
        VerifyEmailMsg = VerifyEmailPanel_land.Find("Scroll View/Viewport/Content/Msg").GetComponent<TMPro.TMP_Text>();
        VerifyEmailResetBtn = VerifyEmailPanel_land.Find("Scroll View/Viewport/Content/Resend").GetComponent<Button>();

        //forget password panel
        ForgetPWPanel_land = Landscape.Find("ForgetPassword");
        ForgetPWStep1 = ForgetPWPanel_land.Find("Page1");
        ForgetPWStep2 = ForgetPWPanel_land.Find("Page2");

        // The forgot-password pages use their own Viewport/Content root, with no Scroll View node
        // in the path.
        ForgetPWUserID_land = ForgetPWStep1.Find("Viewport/Content/EmailIF").GetComponent<InputField>();

        ResetPWUserID_land = ForgetPWStep2.Find("Viewport/Content/EmailIF").GetComponent<InputField>();
        ResetPWCode_land = ForgetPWStep2.Find("Viewport/Content/Code").GetComponent<InputField>();
        ResetPWUserPW_land = ForgetPWStep2.Find("Viewport/Content/PasswordIF").GetComponent<InputField>();
        ResetPWConfirmUserPW_land = ForgetPWStep2.Find("Viewport/Content/ConfirmPasswordIF").GetComponent<InputField>();
        ForgetPWConfirmBtn = ForgetPWStep1.Find("Viewport/Content/Submit").GetComponent<Button>();
        ResetPWConfirmBtn = ForgetPWStep2.Find("Viewport/Content/Submit").GetComponent<Button>();
        ForgetPWBackBtn = ForgetPWPanel_land.Find("BackBtn").GetComponent<Button>();
        ForgetPWMsg = ForgetPWStep1.Find("Viewport/Content/Msg").GetComponent<TMPro.TMP_Text>();
        ResetPWMsg = ForgetPWStep2.Find("Viewport/Content/Msg").GetComponent<TMPro.TMP_Text>();

        GuestBtn_land = Landscape.Find("GuestBtn").GetComponent<Button>();
        SSOLoginBtn_land = Landscape.Find("SSOLoginBtn").GetComponent<Button>();
        // Runs after every reference has been found and before any listener is added. All the
        // listeners below reach the controller through _myController.
        createController("Login");
        
        // Leaves the login screen. If the MainController on the controller's GameObject has
        // DesigningLogin set, it goes back to the design flow; otherwise it goes home.
        // BackBtn_land repeats this same choice.
        BackBtn.onClick.AddListener(delegate {
            if (_myController.gameObject.GetComponent<MainController>().DesigningLogin) {
                ((LoginController)_myController).BackToDesign();
            } else {
                ((LoginController)_myController).ToHome();
            }
        });
        // Portrait login always uses ID and password. The third argument is false here and in the
        // landscape path.
        LoginBtn.onClick.AddListener(delegate {
            ((LoginController)_myController).Login(UserID.text, UserPW.text, false);
        });
        // Opens the landscape forgot-password panel even from the portrait button, and always
        // starts on Page1.
        ForgetPWBtn.onClick.AddListener(delegate {
            ForgetPWPanel_land.gameObject.SetActive(true);
            ForgetPWStep1.gameObject.SetActive(true);
            ForgetPWStep2.gameObject.SetActive(false);
        });
        // Portrait register goes through the controller. RegBtn_land instead opens the local
        // register panel.
        RegBtn.onClick.AddListener(delegate {
            ((LoginController)_myController).ToReg();
        });
        FBBtn.onClick.AddListener(delegate {
            
        });
        TwBtn.onClick.AddListener(delegate {
            
        });
        GoogleBtn.onClick.AddListener(delegate {
            
        });
        IGBtn.onClick.AddListener(delegate {
            
        });
        // Each portrait control copies its value to its landscape twin, and the twin copies it
        // back. The inequality check turns the returning call into a no-op, so one edit stops
        // after a single round instead of bouncing between the two.
        KeepLoginToggle.onValueChanged.AddListener(delegate {
            if (KeepLoginToggle.isOn != KeepLoginToggle_land.isOn)
                KeepLoginToggle_land.isOn = KeepLoginToggle.isOn;
        });
        UserID.onValueChanged.AddListener(delegate {
            if (UserID.text != UserID_land.text)
                UserID_land.text = UserID.text;
        });
        UserPW.onValueChanged.AddListener(delegate {
            if (UserPW.text != UserPW_land.text)
                UserPW_land.text = UserPW.text;
        });
        BackBtn_land.onClick.AddListener(delegate {
            if (_myController.gameObject.GetComponent<MainController>().DesigningLogin) {
                ((LoginController)_myController).BackToDesign();
            } else {
                ((LoginController)_myController).ToHome();
            }
        });
        // With the phone panel open, login runs only when the phone field has exactly 8 characters
        // and the code exactly 6. For example, 8 and 5 does nothing and shows no message. With the
        // panel closed, the landscape ID and password are used.
        LoginBtn_land.onClick.AddListener(delegate {
            if (PhoneLogin_land.gameObject.activeSelf) {
                if (PhoneLoginIF_land.text.Length == 8 && OTPLoginIF_land.text.Length == 6) {
                    ((LoginController)_myController).PhoneLogin(PhoneLoginIF_land.text,OTPLoginIF_land.text);
                }
            } else {
                ((LoginController)_myController).Login(UserID_land.text, UserPW_land.text, false);
            }
        });
        ForgetPWBtn_land.onClick.AddListener(delegate {
            ForgetPWPanel_land.gameObject.SetActive(true);
            ForgetPWStep1.gameObject.SetActive(true);
            ForgetPWStep2.gameObject.SetActive(false);
        });
        FBBtn_land.onClick.AddListener(delegate {
            
        });
        TwBtn_land.onClick.AddListener(delegate {
            
        });
        GoogleBtn_land.onClick.AddListener(delegate {
            
        });
        IGBtn_land.onClick.AddListener(delegate {
            
        });
        KeepLoginToggle_land.onValueChanged.AddListener(delegate {
            if (KeepLoginToggle.isOn != KeepLoginToggle_land.isOn)
                KeepLoginToggle.isOn = KeepLoginToggle_land.isOn;
        });
        UserID_land.onValueChanged.AddListener(delegate {
            if (UserID_land.text != UserID.text)
                UserID.text = UserID_land.text;
        });
        UserPW_land.onValueChanged.AddListener(delegate {
            if (UserPW_land.text != UserPW.text)
                UserPW.text = UserPW_land.text;
        });
        // Opens a fixed OAuth 2.0 authorization address in the in-app browser, asking for an
        // authorization code with the openid scope.
        SSOLoginBtn_land.onClick.AddListener(delegate {
            InAppBrowser.OpenURL(@"https://sample-tenant.b2clogin.example/sample-tenant.onmicrosoft.example/oauth2/v2.0/authorize?p=B2C_1_LoginOnly&client_id=YOUR_CLIENT_ID&nonce=defaultNonce&redirect_uri=https%3A%2F%2Fredirect.sample-shop.example%2F&scope=openid&response_type=code&prompt=login");
        });
        // Guest entry skips credentials entirely and goes straight to ToHome.
        GuestBtn_land.onClick.AddListener(delegate {
            ((LoginController)_myController).ToHome();
        });
        // Clears any earlier register message so a reopened panel starts blank.
        RegBtn_land.onClick.AddListener(delegate {
            RegisterPanel_land.gameObject.SetActive(true);
            RegisterMsg.text = "";
        });
        // Closing the panel clears both its own message and the landscape login message.
        RegisterBackBtn.onClick.AddListener(delegate {
            RegisterMsg.text = "";
            LoginMeg_land.text = "";
            RegisterPanel_land.gameObject.SetActive(false);
        });
        RegisterConfirmBtn.onClick.AddListener(RegisterConfirm);
        VerifyEmailBackBtn.onClick.AddListener(delegate {
            VerifyEmailMsg.text = "";
            VerifyEmailPanel_land.gameObject.SetActive(false);
            LoginMeg_land.text = "";
        });
        // Resend does nothing when the address is empty. An address without '@' shows
        // EmailNotCorrect and stops before the controller is called.
        VerifyEmailResetBtn.onClick.AddListener(delegate {
            if (!string.IsNullOrEmpty(VerifyEmailUserID_land.text)) {
                string email = VerifyEmailUserID_land.text;
                if (!email.Contains("@")) {
                    VerifyEmailMsg.text = VersionSelect.Instance.GetLocalizedString("EmailNotCorrect","Login");
                    return;
                }

                VerifyEmailMsg.text = "";
                ((LoginController)_myController).ResetVerifyEmailCode(email);
            }
        });
        // Both fields must be filled. The checks then run in order: '@' in the address, then a
        // code of exactly 6 characters, so '12345' shows InvalidVerifyCode. Only when both pass is
        // the message cleared and VerifyEmail called.
        VerifyEmailConfirmBtn.onClick.AddListener(delegate {
            if (!string.IsNullOrEmpty(VerifyEmailUserID_land.text) && !string.IsNullOrEmpty(VerifyEmailCode_land.text)) {
                string email = VerifyEmailUserID_land.text;
                string code = VerifyEmailCode_land.text;

                if (!email.Contains("@")) {
                    VerifyEmailMsg.text = VersionSelect.Instance.GetLocalizedString("EmailNotCorrect","Login");
                    return;
                }
                if (code.Length != 6) {
                    VerifyEmailMsg.text = VersionSelect.Instance.GetLocalizedString("InvalidVerifyCode", "Login");
                    return;
                }
                VerifyEmailMsg.text = "";
                ((LoginController)_myController).VerifyEmail(email, code);
            }
        });
        ForgetPWBackBtn.onClick.AddListener(delegate {
            ForgetPWMsg.text = "";
            ForgetPWPanel_land.gameObject.SetActive(false);
            LoginMeg_land.text = "";
        });
        // An empty address does nothing. The button is made non-interactable before ForgetPassword
        // is called, so a second click cannot send the request again.
        ForgetPWConfirmBtn.onClick.AddListener(delegate {
            if (!string.IsNullOrEmpty(ForgetPWUserID_land.text)) {
                string email = ForgetPWUserID_land.text;
                if (!email.Contains("@")) {
                    ForgetPWMsg.text = VersionSelect.Instance.GetLocalizedString("EmailNotCorrect","Login");
                    return;
                }

                ForgetPWConfirmBtn.interactable = false;
                ForgetPWMsg.text = "";
                ((LoginController)_myController).ForgetPassword(email);
            }
            
        });
        // All four fields must be non-empty. The checks then run in the order email, matching
        // passwords, code length, so a password mismatch is reported even when the code is also
        // wrong. A 5-character code with matching passwords shows InvalidExpiredCode.
        ResetPWConfirmBtn.onClick.AddListener(delegate {
            if (!string.IsNullOrEmpty(ResetPWUserID_land.text) && !string.IsNullOrEmpty(ResetPWCode_land.text) &&
                !string.IsNullOrEmpty(ResetPWUserPW_land.text) && !string.IsNullOrEmpty(ResetPWConfirmUserPW_land.text)) {

                string email = ResetPWUserID_land.text;
                string code = ResetPWCode_land.text;
                string pw = ResetPWUserPW_land.text;
                string confirmPW = ResetPWConfirmUserPW_land.text;
                if (!email.Contains("@")) {
                    ResetPWMsg.text = VersionSelect.Instance.GetLocalizedString("EmailNotCorrect","Login");
                    return;
                }

                if (pw!=confirmPW) {
                    ResetPWMsg.text = VersionSelect.Instance.GetLocalizedString("PasswordNotMatch", "Login");
                    return;
                } 
                if (ResetPWCode_land.text.Length != 6) {
                    ResetPWMsg.text = VersionSelect.Instance.GetLocalizedString("InvalidExpiredCode", "Login");
                    return;
                }
                // Disabled before ResetPassword is called, so repeated clicks cannot send the
                // request twice.
                ResetPWConfirmBtn.interactable = false;
                ResetPWMsg.text = "";
                ((LoginController)_myController).ResetPassword(email, code, pw);
            }
            
        });
        // Opening phone login clears both fields and disables send-code until an 8-character
        // number is typed.
        ToPhoneLoginBtn_land.onClick.AddListener(delegate {
            PhoneLogin_land.gameObject.SetActive(true);
            PhoneLoginIF_land.text = "";
            OTPLoginIF_land.text = "";
            LoginSendOTPBtn_land.interactable = false;
        });
        // Send-code is enabled only at exactly 8 characters. Deleting one, or typing a ninth if
        // the field allows it, disables it again.
        PhoneLoginIF_land.onValueChanged.AddListener(delegate (string value) {

            if (value.Length != 8)
                LoginSendOTPBtn_land.interactable = false;
            else
                LoginSendOTPBtn_land.interactable = true;
        });
        // Hiding the phone panel makes LoginBtn_land fall back to ID and password login.
        ToUserIDLoginBtn_land.onClick.AddListener(delegate {
            PhoneLogin_land.gameObject.SetActive(false);
        });
        // Requests a code by calling PhoneLogin with an empty code. The login path calls the same
        // method with a 6-character code.
        LoginSendOTPBtn_land.onClick.AddListener(delegate {
            ((LoginController)_myController).PhoneLogin(PhoneLoginIF_land.text,"");
        });
        // This Google button is found by path and not stored in a field; it calls GoogleSignIn.
        Landscape.Find("GoogleLoginBtn").GetComponent<Button>().onClick.AddListener(delegate {
            ((LoginController)_myController).GoogleSignIn();
        });
        // Three language buttons in different landscape sub-panels all call SetLang, so the
        // language can be changed from any of them.
        Landscape.Find("IntroMenu/Lang/LangBtn").GetComponent<Button>().onClick.AddListener(delegate {
            VersionSelect.Instance.SetLang();
        });
        Landscape.Find("Lang/LangBtn").GetComponent<Button>().onClick.AddListener(delegate {
            VersionSelect.Instance.SetLang();
        });
        Landscape.Find("Intro/Lang/LangBtn").GetComponent<Button>().onClick.AddListener(delegate {
            VersionSelect.Instance.SetLang();
        });

        // Applies the current language context and index once, at the end of Start, after every
        // reference exists.
        UpdateLang(VersionSelect.Instance.GetLangContext(), VersionSelect.Instance.GetLangIndex());
    }
    /// <summary>
    /// Public entry point that passes a string unchanged to the controller's SSOLog.
    /// </summary>
    public void SSOLog(string str) {
        ((LoginController)_myController).SSOLog(str);
    }
    public override void UpdateLang(List<string[]> lang, int index) {
    }

}
