/*
 * Wraps Unity Gaming Services for the app. Start initializes the services for the configured
 * environment. Both sign-in methods authenticate a player and then set FreeCredit on the child
 * MainController's UserData: first to 5, then to the stored trialcount from Cloud Save, or they
 * save 5 when no value is stored. The first instance to start becomes Instance. Sign-out and
 * analytics flushing are separate helpers, and their try blocks log errors instead of rethrowing
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Services.Core;
using Unity.Services.Authentication;
using Unity.Services.Core.Environments;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Unity.Services.CloudSave;
using Unity.Services.CloudSave.Internal;
using Unity.Services.CloudSave.Models;
using Unity.Services.Analytics;

public class UGSCore : MonoBehaviour
{

    public static UGSCore Instance;

    /// <summary>
    /// Passed to InitializationOptions. Because it is serialized, a scene can override the default
    /// value in the Inspector.
    /// </summary>
    [SerializeField] public string environment = "production";

    /// <summary>
    /// Declared async void, so no caller can await initialization. LogAnalytics guards against
    /// running before it has finished.
    /// </summary>
    async void Start()
    {

        // Only the first instance claims Instance. A later one still initializes services but
        // cannot be reached through Instance.
        if (Instance == null) {
            Instance = this;
        }

        try
        {
            var options = new InitializationOptions();

            options.SetEnvironmentName(environment);

            await UnityServices.InitializeAsync(options);
            Debug.Log("UnityServices Initialized");
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
        
    }
    /// <summary>
    /// Sign-out and token clearing share one try, in this order, so if SignOut throws, the session
    /// token is not cleared.
    /// </summary>
    public async void LogoutUnitySession(){
        try{
            AuthenticationService.Instance.SignOut(true);
            AuthenticationService.Instance.ClearSessionToken();
        }catch(System.Exception e){
            Debug.LogException(e);
        }
    }
    /// <summary>
    /// Tries to register the account. When the service reports that the name is taken, it signs in
    /// with the same credentials instead, then loads the player's credit.
    /// </summary>
    public async void SignUpWithUsernamePasswordAsync(string username, string password)
    {
        var usernameExists = false;

        try
        {
            await AuthenticationService.Instance.SignUpWithUsernamePasswordAsync(username, password);
            Debug.Log("SignUp is successful.");
        }
        catch (AuthenticationException ex)
        {
            // Compares the exception text exactly. Any other wording or casing is logged, and the
            // sign-in fallback below does not run.
            if(ex.Message == "username already exists") {
                usernameExists = true;
            }else {
                Debug.LogException(ex);
            }
            
        }
        catch (RequestFailedException ex)
        {
            Debug.Log("SignUp not successful.");
            Debug.LogException(ex);
        }

        if(usernameExists) {
            try
            {
                await AuthenticationService.Instance.SignInWithUsernamePasswordAsync(username, password);
                Debug.Log("SignIn is successful.");
            }
            catch (AuthenticationException ex)
            {
                Debug.LogException(ex);
            }
            catch (RequestFailedException ex)
            {
                Debug.LogException(ex);
            }
        }

        // Sets a default of 5 before the Cloud Save read, so FreeCredit has a value while
        // LoadAsync is pending.
        GetComponentInChildren<MainController>().UserData.FreeCredit = 5;
        var playerData = CloudSaveService.Instance.Data.Player;
        var keys = new HashSet<string>
        {
            "trialcount"
        };

        // Requests only the trialcount key. The result lacks that key for a player who has never
        // saved it.
        Dictionary<string, Item> results = await playerData.LoadAsync(keys);
        
        // For example, a stored trialcount of 2 sets FreeCredit to 2. A player with no key gets 5,
        // and 5 is written back so the next load finds it.
        if(results.TryGetValue("trialcount", out Item itemValue))
        {
            Debug.Log($"Trial Count: {itemValue.Value.GetAs<int>()}");
            GetComponentInChildren<MainController>().UserData.FreeCredit = itemValue.Value.GetAs<int>();
        }else {
            GetComponentInChildren<MainController>().UserData.FreeCredit = 5;
            var playerDatas1 = new Dictionary<string, System.Object>{
                {"trialcount", 5}
            };
            await CloudSaveService.Instance.Data.Player.SaveAsync(playerDatas1);
        }
    }

    /// <summary>
    /// Reuses a cached session when one exists and otherwise processes the supplied tokens. The
    /// credit loading afterwards matches SignUpWithUsernamePasswordAsync step for step.
    /// </summary>
    public async void SignUserWithCustomTokenWithAutoRefresh(string AccessToken, string SessionToken) {
        try
        {
            // If the player already has a session science they were last signed in (but have since been signed out), do not re-process this user's authentication tokens and attempt an anonymous sign-in instead.
            if(AuthenticationService.Instance.SessionTokenExists)
            {
                await AuthenticationService.Instance.SignInAnonymouslyAsync();
                Debug.Log("Cached user sign in succeeded!");
            }
            else
            {
                // Process the user's authentication tokens from a first login.
                AuthenticationService.Instance.ProcessAuthenticationTokens(AccessToken, SessionToken);
            }
            
            // When sign-in is complete, the cached PlayerId should be set.
            Debug.Log($"PlayerID: {AuthenticationService.Instance.PlayerId}");
        }
        catch (AuthenticationException ex)
        {
            Debug.LogException(ex);
        }
        catch (RequestFailedException ex)
        {
            Debug.LogException(ex);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
        // Same default-then-load sequence as in the username sign-up: 5 until Cloud Save returns,
        // then the stored count or a newly saved 5.
        GetComponentInChildren<MainController>().UserData.FreeCredit = 5;
        var playerData = CloudSaveService.Instance.Data.Player;
        var keys = new HashSet<string>
        {
            "trialcount"
        };

        Dictionary<string, Item> results = await playerData.LoadAsync(keys);
        
        if(results.TryGetValue("trialcount", out Item itemValue))
        {
            Debug.Log($"Trial Count: {itemValue.Value.GetAs<int>()}");
            GetComponentInChildren<MainController>().UserData.FreeCredit = itemValue.Value.GetAs<int>();
        }else {
            GetComponentInChildren<MainController>().UserData.FreeCredit = 5;
            var playerDatas1 = new Dictionary<string, System.Object>{
                {"trialcount", 5}
            };
            await CloudSaveService.Instance.Data.Player.SaveAsync(playerDatas1);
        }
    }

    /// <summary>
    /// Flushes queued analytics only when UnityServices reports Initialized. Before Start's
    /// initialization completes, it logs an error and sends nothing.
    /// </summary>
    public void LogAnalytics(string eventName, Dictionary<string, object> parameters){
        try
        {
            if (UnityServices.State == ServicesInitializationState.Initialized)
            {
                AnalyticsService.Instance.Flush();
            }
            else
            {
                Debug.LogError("UnityServices Not Initialized");
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    
    }


}
