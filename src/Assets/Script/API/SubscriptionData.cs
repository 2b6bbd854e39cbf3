/*
 * Holds one customer's subscription state and its short-lived hosted checkout and portal links,
 * all read from SimpleJSON objects. A subscription is started by the four-argument constructor or
 * by SetNewScbscription, which parse the same fields in the same way. SetEndSubscription clears
 * only the id and the active flag. Each checkout period and the portal has a Set method that
 * stores a URL, an expiry and an id, and a Has method that reports whether that link exists and
 * has not yet expired. Callers should check Has before reading the matching URL property, because
 * the URL getters ignore expiry.
 */
using System;

public class SubscriptionData 
{
    /// <summary>
    /// Not used by any member here; the billing period is kept as the raw string from the JSON.
    /// </summary>
    public enum SubscriptionPeriod
    {
        Daily,Weekly,Monthly,Yearly
    }
    private string _customerId;
    private string _emailId;
    private string _subscriptionId;
    private string _subscriptionName;
    private bool _subscriptionActive;
    /// <summary>
    /// Copied unchanged from the JSON "billing_period_unit" field.
    /// </summary>
    private string _billing_period;
    /// <summary>
    /// After parsing, term start and term end hold local-time dates formatted "dd/MM/yyyy", not raw
    /// timestamps.
    /// </summary>
    private string _current_term_start;
    private string _current_term_end;
    /// <summary>
    /// Unit price divided by 100, so a unit_price of 1999 becomes 19.99.
    /// </summary>
    private float _price;
    private bool _isAdvanced;

    private string _weeklyCheckoutId;
    private string _weeklyCheckoutURL;
    private string _monthlyCheckoutId;
    private string _monthlyCheckoutURL;
    private string _yearlyCheckoutId;
    private string _yearlyCheckoutURL;
    /// <summary>
    /// Expiry times are converted from Unix seconds to local time, so they compare directly against
    /// the DateTime.Now used in the Has checks.
    /// </summary>
    private DateTime _weeklyCheckoutExpiresAt;
    private DateTime _monthlyCheckoutExpiresAt;
    private DateTime _yearlyCheckoutExpiresAt;

    /// <summary>
    /// The portal fields follow the same pattern as the checkout fields: the id marks that a link
    /// exists and the expiry limits how long it is valid.
    /// </summary>
    private string _portalId;
    private string _portalURL;
    private DateTime _portalExpiresAt;

    public string CustomerId
    {
        get
        {
            return _customerId;
        }
    }

    public bool HasActiveSubscription
    {
        get
        {
            return _subscriptionActive;
        }
    }
    public string BillingPeriod
    {
        get
        {
            return _billing_period;
        }
    }  
    public string TermStart
    {
        get
        {
            return _current_term_start;
        }
    }
    /// <summary>
    /// Once a subscription is parsed, this returns the formatted next_billing_at date, not
    /// current_term_end.
    /// </summary>
    public string NextBilling
    {
        get
        {
            return _current_term_end;
        }
    }    
    public float Price
    {
        get
        {
            return _price;
        }
    }
    public bool IsAdvanced
    {
        get
        {
            return _isAdvanced;
        }
    }

    public string SubscriptionName
    {
        get
        {
            return _subscriptionName;
        }
    }


    /// <summary>
    /// Returns true only when a weekly checkout id has been stored and its expiry is strictly later
    /// than now. An unset id, or an expiry at or before the current local time, returns false.
    /// </summary>
    public bool HasWeeklyCheckoutPage()
    {
        if(_weeklyCheckoutId != null)
        {
            DateTime currentTime = DateTime.Now;
            if(_weeklyCheckoutExpiresAt.CompareTo(currentTime) > 0)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the stored URL whether or not it has expired; pair it with HasWeeklyCheckoutPage.
    /// </summary>
    public string GetWeeklyCheckoutURL
    {
        get
        {
            return _weeklyCheckoutURL;
        }
    }      
    /// <summary>
    /// Applies the same id and expiry rule as the weekly check, using the monthly checkout fields.
    /// </summary>
    public bool HasMonthlyCheckoutPage()
    {
        if(_monthlyCheckoutId != null)
        {
            DateTime currentTime = DateTime.Now;
            if(_monthlyCheckoutExpiresAt.CompareTo(currentTime) > 0)
            {
                return true;
            }
        }
        return false;
    }

    public string GetMonthlyCheckoutURL
    {
        get
        {
            return _monthlyCheckoutURL;
        }
    }  
    /// <summary>
    /// Applies the same id and expiry rule as the other checkout checks, using the yearly link.
    /// </summary>
    public bool HasYearlyCheckoutPage()
    {
        if(_yearlyCheckoutId != null)
        {
            DateTime currentTime = DateTime.Now;
            if(_yearlyCheckoutExpiresAt.CompareTo(currentTime) > 0)
            {
                return true;
            }
        }
        return false;
    }
    public string GetYearlyCheckoutURL
    {
        get
        {
            return _yearlyCheckoutURL;
        }
    }   

    /// <summary>
    /// Returns true only when a portal id exists and its expiry is in the future; for example, an
    /// expires_at 300 seconds ahead stays valid for five minutes.
    /// </summary>
    public bool HasPortalPage()
    {
        if(_portalId != null)
        {
            DateTime currentTime = DateTime.Now;
            if(_portalExpiresAt.CompareTo(currentTime) > 0)
            {
                return true;
            }
        }
        return false;
    }
    public string GetPortalURL
    {
        get
        {
            return _portalURL;
        }
    }    
   

    /// <summary>
    /// Creates an inactive record with no subscription id, an empty name, zero price and no dates.
    /// </summary>
    public SubscriptionData(string customerid,string emailid)
    {    
        _customerId = customerid;
        _emailId = emailid;
        _subscriptionId = null;
        _subscriptionActive = false;
        _subscriptionName = "";    
    }
    /// <summary>
    /// Builds an active subscription from a JSON object whose first subscription_items entry
    /// supplies the plan id and the unit price. The plan id is stored as the name. Any id
    /// containing "Advanced" (a case-sensitive Contains) sets IsAdvanced. A missing key or an empty
    /// items array makes the indexing or casts behave according to SimpleJSON's rules.
    /// </summary>
    public SubscriptionData(string customerid , string emailid,  string subid, SimpleJSON.JSONObject subjson)
    {
        string  _subscriptionItemPrice = (string)subjson["subscription_items"][0]["item_price_id"];
        _isAdvanced = false;
        if(_subscriptionItemPrice.Contains("Advanced"))
        {
            _isAdvanced = true;
        }   
        _subscriptionName = _subscriptionItemPrice;
        _customerId = customerid;
        _emailId = emailid;
        _subscriptionId = subid;
        _subscriptionActive = true;       
        _billing_period = (string)subjson["billing_period_unit"];
        _current_term_start =(string)subjson["current_term_start"];
        _current_term_end = (string)subjson["current_term_end"];
        // The timestamp is read as an int and then widened to long for FromUnixTimeSeconds.
        long termstart = (int)subjson["current_term_start"];
        UnityEngine.Debug.Log(subjson["subscription_items"][0]["unit_price"]);
        _price = ((float)subjson["subscription_items"][0]["unit_price"])/100f;
        // Converts Unix seconds to a local date string; for example, 0 becomes 01/01/1970 in a UTC
        // time zone.
        System.DateTimeOffset dt = System.DateTimeOffset.FromUnixTimeSeconds(termstart);
        DateTime dateTime = dt.LocalDateTime;
        _current_term_start = dateTime.ToString("dd/MM/yyyy");
        // The NextBilling string comes from next_billing_at and replaces the current_term_end
        // value cast above.
        dt = System.DateTimeOffset.FromUnixTimeSeconds((long)(int)subjson["next_billing_at"]);
        dateTime = dt.LocalDateTime;
        _current_term_end = dateTime.ToString("dd/MM/yyyy");                   
        
        UnityEngine.Debug.Log(dateTime);

    }

    /// <summary>
    /// Replaces the plan on an existing record using the same parsing as the active constructor;
    /// the customer id and email id stay unchanged.
    /// </summary>
    public void SetNewScbscription( string subid, SimpleJSON.JSONObject subjson)
    {    
        string  _subscriptionItemPrice = (string)subjson["subscription_items"][0]["item_price_id"];
        _isAdvanced = false;
        if(_subscriptionItemPrice.Contains("Advanced"))
        {
            _isAdvanced = true;
        }   
        _subscriptionName = _subscriptionItemPrice;
        _subscriptionId = subid;
        _subscriptionActive = true;       
        _billing_period = (string)subjson["billing_period_unit"];
        _current_term_start =(string)subjson["current_term_start"];
        _current_term_end = (string)subjson["current_term_end"];
        long termstart = (int)subjson["current_term_start"];
        UnityEngine.Debug.Log(subjson["subscription_items"][0]["unit_price"]);
        _price = ((float)subjson["subscription_items"][0]["unit_price"])/100f;
        System.DateTimeOffset dt = System.DateTimeOffset.FromUnixTimeSeconds(termstart);
        DateTime dateTime = dt.LocalDateTime;
        _current_term_start = dateTime.ToString("dd/MM/yyyy");
        dt = System.DateTimeOffset.FromUnixTimeSeconds((long)(int)subjson["next_billing_at"]);
        dateTime = dt.LocalDateTime;
        _current_term_end = dateTime.ToString("dd/MM/yyyy");                   
    }    

    /// <summary>
    /// Marks the subscription as ended; the name, price, dates and links keep their values.
    /// </summary>
    public void SetEndSubscription()
    {
       _subscriptionId = null;
       _subscriptionActive = false; 
    }
    /// <summary>
    /// Expects "url", "expires_at" (Unix seconds) and "id". A non-null id is what
    /// HasWeeklyCheckoutPage treats as the link being present.
    /// </summary>
    public void SetWeeklyCheckout(SimpleJSON.JSONObject subjson)
    {
        _weeklyCheckoutURL = (string)subjson["url"];
        long expires_at = (int)subjson["expires_at"];
        System.DateTimeOffset dt = System.DateTimeOffset.FromUnixTimeSeconds(expires_at);
        _weeklyCheckoutExpiresAt = dt.LocalDateTime;    
        _weeklyCheckoutId = (string)subjson["id"];      
    }

    public void SetMonthlyCheckout(SimpleJSON.JSONObject subjson)
    {
        _monthlyCheckoutURL = (string)subjson["url"];
        long expires_at = (int)subjson["expires_at"];
        System.DateTimeOffset dt = System.DateTimeOffset.FromUnixTimeSeconds(expires_at);
        _monthlyCheckoutExpiresAt = dt.LocalDateTime;   
        _monthlyCheckoutId = (string)subjson["id"];           
    }

    public void SetYearlyCheckout(SimpleJSON.JSONObject subjson)
    {
        _yearlyCheckoutURL = (string)subjson["url"];      
        long expires_at = (int)subjson["expires_at"];
        System.DateTimeOffset dt = System.DateTimeOffset.FromUnixTimeSeconds(expires_at);
        _yearlyCheckoutExpiresAt = dt.LocalDateTime; 
        _yearlyCheckoutId = (string)subjson["id"];              
    }

    /// <summary>
    /// Portal JSON supplies "access_url" rather than "url", along with "expires_at" and "id".
    /// </summary>
    public void SetPortalPage(SimpleJSON.JSONObject subjson)
    {
        _portalURL = (string)subjson["access_url"];
        long expires_at = (int)subjson["expires_at"];
        System.DateTimeOffset dt = System.DateTimeOffset.FromUnixTimeSeconds(expires_at);
        _portalExpiresAt = dt.LocalDateTime; 
        _portalId = (string)subjson["id"];                     
    }
}
