/*
 * Drives the main-menu account UI by switching panels on and off and showing messages in a popup.
 * On start, a stored user name selects either a welcome label or the sign-in button. The
 * leaderboard opens only when both the user name and the player id are stored in PlayerPrefs.
 * Sign-in and registration keep the typed values in public fields and pass only the email to the
 * shared AWSServicesInitializerScript instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UserLogin : MonoBehaviour
{


    public InputField loginEmailID;

    public InputField loginPassword;

    public InputField registerUserNameInput;

    public InputField registerEmailInput;

    public InputField registerPasswordInput;

    public InputField reisterConfirmEmailId;

    /// <summary>
    /// Holds copies of the registration inputs, taken only after validation passes, so a failed
    /// attempt leaves the previous values in place.
    /// </summary>
    public string RegisteredUsername;

    public string RegisteredMailId;

    public string RegisteredPassword;

    public string LoginPassword;

    public GameObject SignInPanel, RegistrationPanel, MainMenuPanel, PopupPanel, signInBtn;

    public GameObject LoadingScreen;

    public Text popupTxt, userName;

    public MainScreen mainScript;

    public GameObject lbObj;

    /// <summary>
    /// Called by Unity once, before the first frame update.
    /// </summary>
    void Start()
    {
        if (PlayerPrefs.HasKey("userName"))
        {
            userName.text = "Welcome, " + PlayerPrefs.GetString("userName");
            userName.gameObject.SetActive(true);
            signInBtn.SetActive(false);
        }
        else
        {
            userName.gameObject.SetActive(false);
            signInBtn.SetActive(true);
        }
    }
    public void showlb()
    {
        // The pId value is the id passed to getLeaderboard, which runs as a coroutine on this
        // component and stops if this object is destroyed.
        if (PlayerPrefs.HasKey("userName") && PlayerPrefs.HasKey("pId"))
        {
            lbObj.SetActive(true);
            MainMenuPanel.SetActive(false);
            string id = PlayerPrefs.GetString("pId", string.Empty);
            StartCoroutine(AWSServicesInitializerScript._instance.getLeaderboard(id));
        }
        else
        {
            // With no stored user, the leaderboard stays hidden and the main screen shows its
            // sign-in alert instead.
            mainScript.ShowSignAlertPopup();
        }
    }
    public void hidelb()
    {
        lbObj.SetActive(false);
        MainMenuPanel.SetActive(true);
    }
    public void signIn()
    {
        // The password is kept in a field and is not passed on, so signInUserData receives only
        // the email.
        LoginPassword = loginPassword.text;
        AWSServicesInitializerScript._instance.signInUserData(loginEmailID.text);
    }


    public void register()
    {
    }
    public void RegisterConfirmation()
    {
        // Nothing is stored or sent on failure, and checkRegistrationDetails has already shown the
        // reason.
        if (checkRegistrationDetails())

        {
            RegisteredUsername = registerUserNameInput.text;
            RegisteredMailId = registerEmailInput.text;
            RegisteredPassword = registerPasswordInput.text;
            AWSServicesInitializerScript._instance.CreateNewPlayer(registerEmailInput.text);
        }
    }

    bool checkRegistrationDetails()
    {
        if (registerUserNameInput.text.Length < 1 || registerEmailInput.text.Length < 1 || registerPasswordInput.text.Length < 1 || reisterConfirmEmailId.text.Length < 1)
        {
            ShowPopupPanel("Fill the required fields.");
            return false;
        }
        else if (registerUserNameInput.text.Length < 4)
        {
            ShowPopupPanel("UserName Should be above 3 Characters");
            return false;
        }
        else if (registerUserNameInput.text.Length > 10)
        {
            ShowPopupPanel("UserName Should be below 10 Characters");
            return false;
        }
        else if(!registerEmailInput.text.Equals(reisterConfirmEmailId.text))
        {
            ShowPopupPanel("Email Id Does not match.");
            return false;

        }
        return true;
    }


    public void ShowSignInPanel()
    {
        MainMenuPanel.SetActive(false);
        SignInPanel.SetActive(true);
    }

    /// <summary>
    /// Both other panels are turned off, so this works whether it is reached from the main menu or
    /// from the sign-in panel.
    /// </summary>
    public void ShowRegistrationPanel()
    {
        SignInPanel.SetActive(false);
        MainMenuPanel.SetActive(false);
        RegistrationPanel.SetActive(true);
    }

    public void HideRegistrationPanel()
    {
        SignInPanel.SetActive(false);
        RegistrationPanel.SetActive(false);
        MainMenuPanel.SetActive(true);
    }
    public void HideSignInPanel()
    {
        SignInPanel.SetActive(false);
        MainMenuPanel.SetActive(true);
    }

    /// <summary>
    /// A second call while the popup is open only replaces the text.
    /// </summary>
    public void ShowPopupPanel(string value)
    {
        popupTxt.text = value;
        PopupPanel.SetActive(true);
    }

    public void HidePopupPanel()
    {
        PopupPanel.SetActive(false);
    }


}
