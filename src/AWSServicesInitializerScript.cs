/*
 * Connects the scene to AWS and holds the player, login, device and leaderboard record handling.
 * Start gets Cognito credentials for the configured identity pool in the APSouth1 region. Its
 * identity callback builds the DynamoDB client and then either reads a stored device id or creates
 * and saves one. Every other DynamoDB call goes through the one lazily built Context, so it only
 * works once that callback has assigned _client. Login and registration results are shown through
 * the UserLogin screen, and getLeaderboard is a coroutine that POSTs JSON to an HTTP endpoint and
 * writes the reply into Text fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.Util;
using SimpleJSON;

using Amazon.DynamoDBv2.DocumentModel;

using System.Text;
using UnityEngine.Networking;
using System.Collections;


/// <summary>
/// Start stores this component in the static _instance, so other scripts can reach the last started
/// copy without a reference.
/// </summary>
public class AWSServicesInitializerScript : MonoBehaviour
{


    /// <summary>
    /// Target for all login, registration and leaderboard UI feedback; the sign-in, registration
    /// and leaderboard methods dereference it without a null check, so it must be assigned.
    /// </summary>
    public  UserLogin loginPageScript;
    /// <summary>
    /// Identity pool id handed to CognitoAWSCredentials in Start.
    /// </summary>
    public string cognitoIdentityPoolString;
    /// <summary>
    /// Endpoint that getLeaderboard POSTs the player id and season to.
    /// </summary>
    public string leaderboardUrl = "https://leaderboard-api.example/dev/leaderboard";

    CognitoAWSCredentials credentials;
    /// <summary>
    /// Assigned only inside the Cognito identity callback in Start, never directly in Start itself.
    /// </summary>
    IAmazonDynamoDB _client;

    private DynamoDBContext _context;
    public static AWSServicesInitializerScript _instance;

    /// <summary>
    /// These four fields are filled from the "player" object and "position" value of the
    /// leaderboard response.
    /// </summary>
    public Text playerName;
    public Text playerPosition;
    public Text playerMatchesPlayed;
    public Text playerScore;

    /// <summary>
    /// getLeaderboard writes indices 0 through 9 of each of these arrays, so each needs at least
    /// ten elements.
    /// </summary>
    public Text[] lbName;
    public Text[] lbScore;
    public Text[] lbMatchesPlayed;

    /// <summary>
    /// The first read builds and caches a context from whatever _client holds at that moment, so
    /// nothing may read it before the identity callback has run.
    /// </summary>
    DynamoDBContext Context
    {
        get
        {
            if (this._context == null)
            {
                // V2 conversion sets how .NET values on the entity classes are mapped to DynamoDB
                // attribute types.
                this._context = new DynamoDBContext(_client, new DynamoDBContextConfig()
                {
                    Conversion = DynamoDBEntryConversion.V2
                });
            }

            return this._context;
        }
    }

    /// <summary>
    /// Reads the Android secure id through JNI via the current activity's content resolver. The
    /// value kept is SystemInfo.deviceUniqueIdentifier, because it is assigned straight afterwards.
    /// </summary>
    void GetDeviceId()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass clsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
        Controller.DeviceID = clsSecure.CallStatic<string>("getString", contentResolver, "android_id");
            Controller.DeviceID = SystemInfo.deviceUniqueIdentifier;
        Debug.Log("Dv 111111111::" + Controller.DeviceID);
        // Persisting the id under "setdeviceid" makes later runs of Start take the PlayerPrefs
        // branch and skip creating a new device record.
        PlayerPrefs.SetString("setdeviceid", Controller.DeviceID);
    }

    void Start()
    {
        // Registers the SDK's Unity helper on this object before any AWS request is made.
        Amazon.UnityInitializer.AttachToGameObject(this.gameObject);
        _instance = this;
        // Sends the SDK's HTTP traffic through UnityWebRequest.
        AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;
        credentials = new CognitoAWSCredentials(
     this. cognitoIdentityPoolString, // Identity Pool ID
     Amazon.RegionEndpoint.APSouth1              // Region
 );
        try
        {
            
            // Everything after credentials runs inside this callback, so the client and device id
            // exist only once the identity request has returned.
            credentials.GetIdentityIdAsync(delegate (AmazonCognitoIdentityResult<string> result)
            {
               
                if (result.Exception != null)
                {
                   
                    Debug.LogError("exception hit: " + result.Exception.Message);
                }
                else
                {
                    Debug.Log("CreateClient Called No Exception");
                    Debug.Log("Client is Set" + _client);

                }


                // The client is built whether or not the identity request reported an exception.
                _client = new AmazonDynamoDBClient(credentials, Amazon.RegionEndpoint.APSouth1);
                // A saved device id means an earlier run already read it and registered the
                // device.
                if (PlayerPrefs.HasKey("setdeviceid"))
                {
                    Controller.DeviceID = PlayerPrefs.GetString("setdeviceid", string.Empty);
                    Debug.Log("Dv qq::" + Controller.DeviceID);
                }
                else
                {
                    GetDeviceId();
                    // CreateDeviceId reads Controller.DeviceID, so GetDeviceId must run first.
                    CreateDeviceId();
                }


            });

        }
        catch (Exception ex)
        {
            Debug.Log("Exception" + ex.ToString());
        }

    }

    /// <summary>
    /// Saves a PlayerEntity keyed by id with the given name, device, score and match count.
    /// CreateNewPlayer relies on mp defaulting to 0 for a new player.
    /// </summary>
    public void savePlayerData(string userName,string deviceId ,int score,string id, int mp = 0)
    {
        
        PlayerEntity player = new PlayerEntity()
        {
            PlayerId =id,
            PlayerName = userName,
            PlayerScore=score,
            deviceId= deviceId,
            matchPlayed = mp
        };
        try
        {

            // Request failures arrive in result.Exception inside the callback; the catch below
            // only sees exceptions thrown while the call is being started.
            Context.SaveAsync(player, (result) =>
            {
                if (result.Exception == null)
                {

                    Debug.Log(":: Player Credits data registered");
                }
                else
                {
                    Debug.Log(":: Couldn't register player credits data");
                }
            });
        }
        catch (Exception et)
        {
            Debug.Log("Exception::" + et.ToString());
        }
    }

    /// <summary>
    /// Loads a PlayerEntity by id and only logs its phone number when a record exists.
    /// </summary>
    public void getPlayerData(string PlayerID)
    {
        try
        {
            Context.LoadAsync<PlayerEntity>(PlayerID, (result) =>
            {
                if (result.Exception == null)
                {
                    PlayerEntity player = result.Result;
                    if (player != null)
                    {
                        Debug.Log("Phone Number" + player.PlayerPhoneNumber);
                    }
                }
            });
        }
        catch (Exception et)
        {
            Debug.Log("Exception::" + et.ToString());
        }
        }

    /// <summary>
    /// Deletes the record and then loads it again, logging only if the reload finds nothing.
    /// </summary>
    void deletePlayerData(string PlayerID)
    {
        Context.DeleteAsync<PlayerEntity>(PlayerID, (res) =>
        {
            if (res.Exception == null)
            {
                Context.LoadAsync<PlayerEntity>(PlayerID,
                (AmazonDynamoDBResult<PlayerEntity> result) =>
                {
                    if (result.Result == null)
                    {
                        Debug.Log("DELTED::::");
                    }
                });
            }
        });
    }

    /// <summary>
    /// Load, modify and save on the DeviceEntity keyed by deviceId, so fields other than score and
    /// match count keep their stored values. For example, with no record for "abc", score 40 and mp
    /// 3, a new entity {deviceid "abc", PlayerScore 40, matchPlayed 3} is saved.
    /// </summary>
    public void updatePlayerData( string deviceId,int score,int mp)
    {
        Context.LoadAsync<DeviceEntity>(deviceId,
        (AmazonDynamoDBResult<DeviceEntity> result) =>
        {
            if (result.Exception == null)
            {
                DeviceEntity device = result.Result ?? new DeviceEntity() { deviceid = deviceId };
                device.PlayerScore = score;
                device.matchPlayed = mp;
                Context.SaveAsync<DeviceEntity>(device, (res) =>
                {
                    if (res.Exception == null)
                    {
                        Debug.Log("Updated::");
                    }
                });
            }
        });
    }

    /// <summary>
    /// The same load, modify and save pattern as updatePlayerData, keyed by player id on
    /// PlayerEntity. A missing record is created with just PlayerId set before the score and match
    /// count are applied.
    /// </summary>
    public void updatePlayerDataSigned(string PlayerID, int score, int mp)
    {
        Debug.Log("ID ::" + PlayerID);
        Debug.Log("sssssssssssss ::" + PlayerID+"::"+ score); 
        Context.LoadAsync<PlayerEntity>(PlayerID,
        (AmazonDynamoDBResult<PlayerEntity> result) =>
        {
            Debug.Log("sdsss::::" + result.Exception);
            if (result.Exception == null)
            {
                PlayerEntity player = result.Result ?? new PlayerEntity() { PlayerId = PlayerID };
                player.PlayerScore = score;
                player.matchPlayed = mp;
                Context.SaveAsync<PlayerEntity>(player, (res) =>
                {
                    if (res.Exception == null)
                    {
                        Debug.Log("Updated SIGNEDDDDDDDDDDDDDDDDDDDDDDd::");
                    }
                });
            }
        });
    }


    

    /// <summary>
    /// Looks up the PlayerLogin keyed by email. There are three outcomes: a matching password logs
    /// the user in, a wrong password shows a failure, and no record opens registration. Each branch
    /// hides the loading screen shown at the start.
    /// </summary>
    public void signInUserData(string emailId)
    {
        loginPageScript.LoadingScreen.SetActive(true);
        try
        {
            Context.LoadAsync<PlayerLogin>(emailId, (result) =>
            {
                if (result.Exception == null)
                {
                    PlayerLogin playerEntity = result.Result;
                    if (playerEntity != null)
                    {
                        loginPageScript.LoadingScreen.SetActive(false);
                        Debug.Log("OLD USER PlayerId :: " + playerEntity.PlayerId);
                        // The typed password is compared with the stored PlayerPassword value
                        // using Equals.
                        if (loginPageScript.LoginPassword.Equals(playerEntity.PlayerPassword))
                        {
                            Debug.Log("LoginSuccessssss :: ");
                            loginPageScript.HideSignInPanel();
                            Controller.userName = playerEntity.PlayerName;
                            PlayerPrefs.SetString("userName", Controller.userName);
                            loginPageScript.userName.text = "Welcome, " + Controller.userName;
                            loginPageScript.userName.gameObject.SetActive(true);
                            loginPageScript.signInBtn.SetActive(false);
                            loginPageScript.ShowPopupPanel("LOGIN SUCCESS");
                            string id = playerEntity.PlayerId;
                            // The player id and name are written to PlayerPrefs so later sessions
                            // can use them.
                            PlayerPrefs.SetString("pId", id);
                            // Reloads the PlayerEntity and saves it again with the current device
                            // id, keeping its stored score and match count.
                            Context.LoadAsync<PlayerEntity>(id, (stored) =>
                            {
                                if (stored.Exception == null)
                                {
                                    // A missing record is replaced by an empty entity so the save
                                    // still happens.
                                    PlayerEntity player = stored.Result ?? new PlayerEntity();
                                    savePlayerData(Controller.userName, Controller.DeviceID, player.PlayerScore, id, player.matchPlayed);
                                }
                            });


                        }
                        else
                        {
                            Debug.Log("Login Faill :: " + playerEntity.PlayerId);
                            loginPageScript.HideSignInPanel();
                            loginPageScript.ShowPopupPanel("LOGIN FAILED");

                        }

                    }
                    else
                    {
                        loginPageScript.LoadingScreen.SetActive(false);
                        Debug.Log("UNIQUE USER::");
                        loginPageScript.HideSignInPanel();
                        loginPageScript.ShowRegistrationPanel();
                        loginPageScript.ShowPopupPanel("New User. Register Now!");

                    }

                }
                else
                {
                    // A load error is shown as a failed login, the same as a wrong password.
                    loginPageScript.LoadingScreen.SetActive(false);
                    loginPageScript.ShowPopupPanel("LOGIN FAILED");
                }
            });
        }
        catch (Exception et)
        {
            Debug.Log("Exception::" + et.ToString());
        }

    }

    /// <summary>
    /// Looks up a PlayerLogin by email and only logs whether it exists; the UI is not touched.
    /// </summary>
    public void RetrieveDataEmail(string emailId)
    {
        try
        {
            Context.LoadAsync<PlayerLogin>(emailId, (result) =>
            {
                if (result.Exception == null)
                {
                    PlayerLogin playerEntity = result.Result;
                    if (playerEntity != null)
                    {

                        Debug.Log("OLD USER PlayerId :: " + playerEntity.PlayerId);

                    }
                    else
                    {

                        Debug.Log("UNIQUE USER::");

                    }

                }
            });
        }
        catch (Exception et)
        {
            Debug.Log("Exception::" + et.ToString());
        }
    }
    /// <summary>
    /// Registers a new account only when no PlayerLogin exists for the email. The login record is
    /// saved first with a new GUID as PlayerId. Only after that save succeeds are the PlayerEntity
    /// (score 0) and the season leaderboard entry saved, without waiting for their results.
    /// </summary>
    public void CreateNewPlayer(string emailId)
    {
        loginPageScript.LoadingScreen.SetActive(true);
        checkIfUserAlreadyRegistered(emailId, (isRegistered) =>
        {
            if (!isRegistered)
            {
                PlayerLogin login = new PlayerLogin()
                {
                    PlayerId = System.Guid.NewGuid().ToString(),
                    PlayerName = loginPageScript.RegisteredUsername,
                    emailId = emailId,
                    PlayerPassword = loginPageScript.RegisteredPassword,

                };
                try
                {
                    Context.SaveAsync(login, (result) =>
                    {
                        if (result.Exception == null)
                        {
                            loginPageScript.LoadingScreen.SetActive(false);
                            loginPageScript.ShowPopupPanel("Registerd Successfully.");
                            loginPageScript.HideRegistrationPanel();
                            Controller.userName = login.PlayerName;
                            PlayerPrefs.SetString("userName", Controller.userName);
                            string id = login.PlayerId;
                            PlayerPrefs.SetString("pId", id);
                            savePlayerData(Controller.userName, Controller.DeviceID, 0, id);
                            loginPageScript.userName.text = "Welcome, " + Controller.userName;
                            loginPageScript.userName.gameObject.SetActive(true);
                            loginPageScript.signInBtn.SetActive(false);
                            // Gives the new player a leaderboard row with zero score in season
                            // "S_1".
                            CreateLeaderBoard(id, Controller.userName);
                            Debug.Log(":: Player Credits data registered");

                        }
                        else
                        {
                            loginPageScript.LoadingScreen.SetActive(false);
                            loginPageScript.ShowPopupPanel("Registratin Failed.");
                            Debug.Log(":: Couldn't register player credits data ::" + result.Exception);
                        }

                    });
                }
                catch (Exception et)
                {
                    loginPageScript.LoadingScreen.SetActive(false);
                    Debug.Log("Exception::" + et.ToString());
                }
            }
            else
            {
                // An existing email stops registration without writing anything.
                loginPageScript.LoadingScreen.SetActive(false);
                loginPageScript.ShowPopupPanel("User Already Registered.");
            }
        });

    }

    /// <summary>
    /// Calls onChecked with true only when a PlayerLogin record is found for the email. A load
    /// error or a synchronous exception reports false, which lets CreateNewPlayer go on to save.
    /// </summary>
    void checkIfUserAlreadyRegistered(string emailId, Action<bool> onChecked)
    {
        try
        {
            Context.LoadAsync<PlayerLogin>(emailId, (result) =>
            {
                bool isRegistered = false;
                if (result.Exception == null)
                {
                    PlayerLogin playerEntity = result.Result;
                    if (playerEntity != null)
                    {

                        Debug.Log("OLD USER PlayerId :: " + playerEntity.PlayerId);

                        isRegistered = true;
                    }
                    else
                    {
                        isRegistered = false;

                    }


                }
                onChecked(isRegistered);
            });
        }
        catch (Exception et)
        {
            Debug.Log("Exception::" + et.ToString());
            onChecked(false);
        }

    }
	
	  
    /// <summary>
    /// Saves a DeviceEntity keyed by the current Controller.DeviceID with a freshly generated GUID
    /// as its PlayerId.
    /// </summary>
    public void CreateDeviceId()
    {
        DeviceEntity device = new DeviceEntity()
        {
            deviceid= Controller.DeviceID,
            PlayerId = System.Guid.NewGuid().ToString(),
          
        };
        try
        {
            Context.SaveAsync(device, (result) =>
            {
                if (result.Exception == null)
                {

                    Debug.Log(":: Player Credits data registered");
                }
                else
                {
                    Debug.Log(":: Couldn't register player credits data ::" + result.Exception);
                }

            });
        }
        catch (Exception et)
        {
            Debug.Log("Exception::" + et.ToString());
        }
    }


    /// <summary>
    /// Creates the starting leaderboard row for season "S_1". matchesPlayed is a string here, so
    /// zero is stored as "0".
    /// </summary>
    public void CreateLeaderBoard(string id,string name)
    {
        LeaderBoardEntity entry = new LeaderBoardEntity()
        {
            Season = "S_1",
            PlayerId = id,
            PlayerName = name,
            Score = 0,
            matchesPlayed="0"
        };
        try
        {
            Context.SaveAsync(entry, (result) =>
            {
                if (result.Exception == null)
                {

                    Debug.Log(":: Player Credits data registered");
                }
                else
                {
                    Debug.Log(":: Couldn't register player credits data ::" + result.Exception);
                }

            });
        }
        catch (Exception et)
        {
            Debug.Log("Exception::" + et.ToString());
        }
    }

    /// <summary>
    /// Builds the whole entry from the arguments instead of loading it first, so the saved row
    /// holds exactly these values. mp is stored as text, so 7 becomes "7".
    /// </summary>
    public void updateLeaderBoardData(string PlayerID, int score,int mp, string name)
    {
        LeaderBoardEntity entry = new LeaderBoardEntity()
        {
            Season = "S_1",
            PlayerName = name,
            Score = score,
            matchesPlayed = mp.ToString(),
            PlayerId = PlayerID
        };
        Context.SaveAsync(entry, (result) =>
        {
            Debug.Log("result.Exception ::" + result.Exception);

        });

    }

    /// <summary>
    /// Must be run with StartCoroutine.
    /// </summary>
    public IEnumerator getLeaderboard(string pid)
    {
        loginPageScript.LoadingScreen.SetActive(true);
        // The body is built by string concatenation; for pid "p1" it is
        // {"PlayerId":"p1","Season":"S_1"}.
        string postData = "{\"PlayerId\":\"" + pid + "\",\"Season\":\"S_1\"}";
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        // ASCII encoding turns any non-ASCII character in pid into '?'.
        byte[] body = Encoding.ASCII.GetBytes(postData);
        using WWW download = new WWW(leaderboardUrl, body, headers);
        // Suspends the coroutine until the request has finished.
        yield return download;
        Debug.Log("::LOG>>[[::Request::=============>>>" + postData + "::][::Response::=============>>>" + download.text + "::]]");
        // On a request error the loading screen and leaderboard panel are hidden, a popup is
        // shown, and the coroutine ends before any parsing.
        if (download.error != null)
        {
            loginPageScript.LoadingScreen.SetActive(false);
            loginPageScript.hidelb();
            loginPageScript.ShowPopupPanel("Leaderboard Failed.");
            yield break;
        }
        // The reply is expected to hold "position", a "player" object with PlayerName,
        // matchesPlayed and Score, and a "top" array of rows with the same three fields.
        JSONNode node = JSONNode.Parse(download.text);
        loginPageScript.LoadingScreen.SetActive(false);

            string position = node["position"];
            Debug.Log("poss::" + position);
            playerPosition.text = position.ToString();

            string Playername = node["player"]["PlayerName"];
            playerName.text = Playername;
        Debug.Log("Playername::" + Playername);

        string MatchesPlayed = node["player"]["matchesPlayed"];
        Debug.Log("MatchesPlayed::" + MatchesPlayed);
        playerMatchesPlayed.text =MatchesPlayed.ToString();

        string score = node["player"]["Score"];
        Debug.Log("playerScore::" + score);
        playerScore.text = score.ToString();


        // Always fills exactly ten rows, however many entries "top" holds.
        for (int i = 0; i < 10; i++)
        {
            string Pname = node["top"][i]["PlayerName"];
            lbName[i].text = Pname;

            string PScore = node["top"][i]["Score"];
            lbScore[i].text = PScore;
            string mp = node["top"][i]["matchesPlayed"];
            lbMatchesPlayed[i].text = mp;
        }
    }

}
