/*
 * Holds the signed-in user's account fields, tokens, credits and optional subscription. One of
 * four constructors builds it: from a login response JSON, from a token set whose JWT payload is
 * decoded, from an id plus a token, or as a guest. DecodePayload turns the middle segment of a JWT
 * into JSON text, which the token-based constructors parse for expiry, account and company claims.
 * Guest credit is stored in PlayerPrefs under "GuestToken" so it survives restarts, while free and
 * own credit live only in memory. Subscription stays null until a Create method runs.
 */
using SimpleJSON;
using UnityEngine;
public class UserData 
{
    private string _accountID,_companyID,_companyName,_parentId,_userName,_email,_status,_token,_awstoken,_refreshtoken;
    private bool _readonly,_keepLoginAc;
    /// <summary>
    /// Holds the JWT "exp" claim in Unix seconds; only the token/awstoken constructor sets it.
    /// </summary>
    private long _tokenExpires;
    private int _ownCredit, _guestCredit;
    private bool isofficeAccount,isViewer;
    /// <summary>
    /// Every instance starts with 999 free credits, and CreditExchange spends these before
    /// OwnCredit for non-guest users.
    /// </summary>
    private int _freeCredit = 999;
    private string userType = "",remark="";
    private SubscriptionData _subscription;
    public string AccountID
    {
        get
        {
            return _accountID;
        }
        set
        {
            _accountID = value;
        }
    }
    public string CompanyID
    {
        get
        {
            return _companyID;
        }
        set
        {
            _companyID = value;
        }
    }
    public string CompanyName
    {
        get
        {
            return _companyName;
        }
        set
        {
            _companyName = value;
        }
    }
    public string ParentId
    {
        get
        {
            return _parentId;
        }
        set
        {
            _parentId = value;
        }
    }
    public string UserName
    {
        get
        {
            return _userName;
        }
        set
        {
            _userName = value;
        }
    }
    public string Email
    {
        get
        {
            return _email;
        }
        set
        {
            _email = value;
        }
    }
    public string Status
    {
        get
        {
            return _status;
        }
        set
        {
            _status = value;
        }
    }   
    public bool Readonly
    {
        get
        {
            return _readonly;
        }
        set
        {
              _readonly = value;
        }
    }

    public long TokenExpires
    {
        get
        {
            return _tokenExpires;
        }
        set
        {
            _tokenExpires = value;
        }
    }

    public string Token
    {
        get
        {
            return _token;
        }
        set
        {
            _token = value;
        }
    }
    public string AWSToken
    {
        get
        {
            return _awstoken;
        }
        set
        {
            _awstoken = value;
        }
    }
    public string RefreshToken
    {
        get
        {
            return _refreshtoken;
        }
        set
        {
            _refreshtoken = value;
        }
    }

    public bool KeepLoginAc
    {
        get
        {
            return _keepLoginAc;
        }
        set
        {
            _keepLoginAc = value;
        }
    }
    public bool IsofficeAccount
    {
        get
        {
            return isofficeAccount;
        }
        set
        { 
            isofficeAccount = value;
        }
    }
    public bool IsViewer
    {
        get
        {
            return isViewer;
        }
        set
        { 
            isViewer = value;
        }
    }

     public string Remark
    {
        get
        {
            return remark;
        }
        set
        {            
            remark = value;            
        }
    }

       public string UserType
    {
        get
        {
            return userType;
        }
        set
        {
            userType = value;
        }
    }
    public int OwnCredit
    {
        get
        {
            return _ownCredit;
        }
        set
        {
            _ownCredit = value;
        }
    }
    public int FreeCredit
    {
        get
        {
            return _freeCredit;
        }
        set
        {
            _freeCredit = value;
        }
    }
    /// <summary>
    /// Reads the saved guest balance. If no key has been saved yet, the getter writes 5 and returns
    /// it, so a fresh install gives a guest 5 credits. The setter writes each new value to
    /// PlayerPrefs.
    /// </summary>
    public int GuestCredit
    {
        get
        {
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


    /// <summary>
    /// Null until CreateSubscriptionData or CreateSubscriptionDataWithActive is called.
    /// </summary>
    public SubscriptionData Subscription
    {
        get
        {
            return _subscription;
        }
    }

    public void CreateSubscriptionData(string customerid , string emailid)
    {
        _subscription = new SubscriptionData(customerid ,  emailid);
    }    
    public void CreateSubscriptionDataWithActive(string customerid , string emailid,  string subid, SimpleJSON.JSONObject subjson)
    {
        _subscription = new SubscriptionData(customerid ,  emailid, subid, subjson);
    }

    /// <summary>
    /// Forwards to the existing SubscriptionData; a Create method must run first, because
    /// Subscription is null until then.
    /// </summary>
    public void SetNewSubscription(string subid, SimpleJSON.JSONObject subjson)
    {
        Subscription.SetNewScbscription(subid,subjson);
    } 
    
    public void SetEndSubscription()
    {
        Subscription.SetEndSubscription();
    }
    /// <summary>
    /// Reads the account fields from the "data" object of a login response and the token from its
    /// top level. The readonly cast follows SimpleJSON's conversion rules when the key is missing.
    /// </summary>
    public UserData( SimpleJSON.JSONObject UserJson)
    {
        AccountID = (string)UserJson["data"]["accountId"];
        CompanyID = (string)UserJson["data"]["companyId"];
        CompanyName = (string)UserJson["data"]["companyName"];
        ParentId = (string)UserJson["data"]["parentId"];
        UserName = (string)UserJson["data"]["name"];
        Email = (string)UserJson["data"]["email"];
        Status = (string)UserJson["data"]["status"];
        Readonly = (bool)UserJson["data"]["readonly"];
        Token = (string)UserJson["token"];
        UnityEngine.Debug.LogError("Token received");
    }

    /// <summary>
    /// Restores a kept login. It decodes the JWT payload for the "exp", "accountId" and "id" claims
    /// and uses the email as both Email and UserName. The "id" claim fills both CompanyID and
    /// ParentId. DecodePayload returns null for a malformed token, and parsing that null follows
    /// SimpleJSON's handling.
    /// </summary>
    public UserData( string token, string awstoken, string refreshtoken, string email)
    {
        KeepLoginAc = true;
        Token = token;
        AWSToken = awstoken;
        RefreshToken = refreshtoken;
        SimpleJSON.JSONObject jwt = (SimpleJSON.JSONObject)SimpleJSON.JSON.Parse(DecodePayload(token));
        _tokenExpires = (int)jwt["exp"];
        AccountID = (string)jwt["accountId"];
        Email = email;
        UserName = email;
        CompanyID = (string)jwt["id"];      
        ParentId = (string)jwt["id"]; 
        
    }
    /// <summary>
    /// Creates a guest user; CreditExchange checks for the name "Guest" to route changes to the
    /// PlayerPrefs guest balance.
    /// </summary>
    public UserData()
    {
        UserName = "Guest";
      
    }

    /// <summary>
    /// Fills the account from the token's "AID", "Email", "UserName" and "CID" claims; the
    /// AccountID taken from Id is replaced by the "AID" claim.
    /// </summary>
    public UserData(string Id, string token)
    {
        KeepLoginAc = true;
        AccountID = Id;
        Token =token;
        SimpleJSON.JSONObject jwt = (SimpleJSON.JSONObject)SimpleJSON.JSON.Parse(DecodePayload(token));
        AccountID = (string)jwt["AID"];
        Email = (string)jwt["Email"];
        UserName = (string)jwt["UserName"];
        CompanyID = (string)jwt["CID"];       
    }

    /// <summary>
    /// Returns the decoded JSON text of the JWT's second dot-separated segment. It logs an error
    /// and returns null for an empty token, fewer than two segments, or invalid Base64. The
    /// signature is not checked.
    /// </summary>
    public static string DecodePayload(string jwtToken)
    {
        if (string.IsNullOrEmpty(jwtToken))
        {
            Debug.LogError("JWT token is null or empty.");
            return null;
        }

        // For example, "aaa.bbb.ccc" splits into three parts and parts[1] is "bbb".
        string[] parts = jwtToken.Split('.');
        if (parts.Length < 2)
        {
            Debug.LogError("Invalid JWT format.");
            return null;
        }

        string encodedPayload = parts[1];

        // บาง token อาจเป็น URL-safe Base64, แปลงเป็นมาตรฐานก่อน
        encodedPayload = encodedPayload.Replace('-', '+').Replace('_', '/');

        // เติม padding กรณีบาง token อาจขาด = ท้ายสุด
        switch (encodedPayload.Length % 4)
        {
            // A length of 2 mod 4 needs two "=" and 3 mod 4 needs one. A length of 0 mod 4 needs
            // none. A length of 1 mod 4 is never valid Base64, so it is left to fail in
            // FromBase64String.
            case 2: encodedPayload += "=="; break;
            case 3: encodedPayload += "="; break;
        }

        try
        {
            byte[] data = System.Convert.FromBase64String(encodedPayload);
            string payload = System.Text.Encoding.UTF8.GetString(data);
            return payload;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to decode JWT payload: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// Applies a credit change and returns whether it was allowed. A guest adds value to the saved
    /// balance and is refused only if the result would drop below zero; for example, 5 + (-3) = 2
    /// succeeds, while 1 + (-3) fails and saves nothing. Other users ignore value and spend exactly
    /// one unit, taking it from FreeCredit first and then from OwnCredit. They get false when both
    /// are zero.
    /// </summary>
    public bool CreditExchange(int value)
    {
        if( UserName == "Guest")
        {
            int exchangedResult = GuestCredit;
            exchangedResult += value; 
            Debug.LogError("exchangedResult- " + exchangedResult.ToString());         
            if( exchangedResult <  0)
            {
                return false;
            }
            GuestCredit = exchangedResult;
            Debug.LogError("GuestCredit- " +GuestCredit.ToString());
        }
        else
        {
            // Only zero is tested, so a negative FreeCredit set from outside is still decremented.
            if(FreeCredit == 0)
            {
                if( OwnCredit == 0)
                {
                    return false;
                }
                else
                {
                    OwnCredit--;
                }
            }
            else
            {
                FreeCredit--;
            }
        }
        return true;
    }
}
