/*
 * Keeps a count of free guest uses in PlayerPrefs and spends them one at a time, updating a child
 * Text label with how many remain.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

public class UserController : MonoBehaviour
{
    public static UserController Instance;
    private int _guestCredit;

    public int GuestCredit
    {
        get
        {
            // Every read goes back to PlayerPrefs. When the key is missing, it is seeded with 5
            // and saved.
            if (PlayerPrefs.HasKey("GuestToken"))
            {
                _guestCredit = PlayerPrefs.GetInt("GuestToken");
            }
            else
            {
                _guestCredit = 5;
                PlayerPrefs.SetInt("GuestToken", _guestCredit);
            }
            return _guestCredit;
        }
        set
        {
            _guestCredit = value;
            PlayerPrefs.SetInt("GuestToken", _guestCredit);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Instance is assigned here, so it is null until this component's Start has run.
        Instance = this;
        // The first label text comes from MainController's FreeCredit, while later updates in
        // SpendToken show GuestCredit.
        gameObject.GetComponentInChildren<Text>().text = "免費AI裝修剩餘: " + GameObject.Find("ControllerContainer").GetComponent<MainController>().UserData.FreeCredit +"次";
    }

    public bool SpendToken()
    {
        // Example: with 1 use left, the check passes and the count drops to 0 and is saved. With 0
        // left, the method returns false and nothing changes.
        if (GuestCredit - 1 < 0)
        {
            return false;
        }
        else
        {
            GuestCredit--;
            this.gameObject.GetComponentInChildren<Text>().text = "免費AI裝修剩餘: " + GuestCredit + "次";
            return true;
        }
    }


    // Update is called once per frame
    void Update()
    {
        
    }
}
