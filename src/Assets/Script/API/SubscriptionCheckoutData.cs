// Project class missing from the sources, rewritten from its caller (HomeController.CreateSubscription / ClickSubscribeBtn).
using System;

/// <summary>
/// A ChargeBee hosted checkout page opened for one plan (item price): reused until the page expires.
/// The first argument is the page's own expiry time (hosted_page.expires_at, local time), compared like SubscriptionData's checkout pages.
/// </summary>
public class SubscriptionCheckoutData
{
    private DateTime _expiresAt;
    private string _checkoutId;
    private string _checkoutURL;

    public SubscriptionCheckoutData(DateTime expiresAt, string itemPriceId, string url)
    {
        _expiresAt = expiresAt;
        _checkoutId = itemPriceId;
        _checkoutURL = url;
    }

    //the plan's item price id
    public string CheckoutId
    {
        get { return _checkoutId; }
    }

    public string CheckoutURL
    {
        get { return _checkoutURL; }
    }

    public bool IsExpires()
    {
        return _expiresAt.CompareTo(DateTime.Now) <= 0;
    }
}
