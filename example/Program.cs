/*
 * Builds the game's objects in code, wires the fields the scripts read, and drives them from
 * console commands in place of touches. The Scene constructor resets the shared Engine frame loop,
 * creates each GameObject and component, then settles. Do turns one command into the script calls
 * a touch would make and settles again, so network answers and queued callbacks are handled before
 * Screen renders the state as text. The engine's lists are static, so constructing a Scene drops
 * every earlier object from the frame loop. Main reads lines until end of input or quit, and
 * prints the help text for a malformed command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code in Unity's place, with every field that the scripts read wired.
/// Setting: LEADERBOARD_URL, the leaderboard API on this machine.
/// </summary>
public class Scene
{
    public readonly UserLogin login;
    public readonly AWSServicesInitializerScript aws;
    public readonly MainScreen mainScreen;
    public readonly GamePlay gamePlay;
    public readonly FirePool firePool;

    public Scene()
    {
        // Must come before any new GameObject, because each GameObject constructor adds itself to
        // the engine's object list that Reset clears.
        Engine.Reset();
        login = new GameObject("Login").AddComponent<UserLogin>();
        login.loginEmailID = Make<InputField>("LoginEmail");
        login.loginPassword = Make<InputField>("LoginPassword");
        login.registerUserNameInput = Make<InputField>("RegisterName");
        login.registerEmailInput = Make<InputField>("RegisterEmail");
        login.registerPasswordInput = Make<InputField>("RegisterPassword");
        login.reisterConfirmEmailId = Make<InputField>("RegisterConfirmEmail");
        // Built with plain new rather than Panel, so the main menu is the one panel active at
        // start.
        login.MainMenuPanel = new GameObject("MainMenu");
        login.SignInPanel = Panel("SignIn");
        login.RegistrationPanel = Panel("Registration");
        login.lbObj = Panel("Leaderboard");
        login.PopupPanel = Panel("Popup");
        login.LoadingScreen = Panel("Loading");
        login.signInBtn = new GameObject("SignInButton");
        login.popupTxt = Make<Text>("PopupText");
        login.userName = Make<Text>("Welcome");
        // The chained assignment hands the same MainScreen to the login script and keeps it for Do
        // and Screen.
        mainScreen = login.mainScript = new GameObject("MainScreen").AddComponent<MainScreen>();
        mainScreen.signAlertPopup = Panel("SignAlert");

        aws = new GameObject("AWS").AddComponent<AWSServicesInitializerScript>();
        aws.loginPageScript = login;
        aws.cognitoIdentityPoolString = "ap-south-1:game";
        // Falls back to a fixed local endpoint when the variable is unset.
        aws.leaderboardUrl = Environment.GetEnvironmentVariable("LEADERBOARD_URL") ?? "http://127.0.0.1:8001/dev/leaderboard";
        aws.playerName = Make<Text>("PlayerName");
        aws.playerPosition = Make<Text>("PlayerPosition");
        aws.playerMatchesPlayed = Make<Text>("PlayerMatchesPlayed");
        aws.playerScore = Make<Text>("PlayerScore");
        // Ten rows each, matching the bound of the leaderboard loop in Screen.
        aws.lbName = Enumerable.Range(0, 10).Select(i => Make<Text>("Name" + i)).ToArray();
        aws.lbScore = Enumerable.Range(0, 10).Select(i => Make<Text>("Score" + i)).ToArray();
        aws.lbMatchesPlayed = Enumerable.Range(0, 10).Select(i => Make<Text>("Matches" + i)).ToArray();

        GameObject game = new GameObject("GamePlay");
        gamePlay = game.AddComponent<GamePlay>();
        game.AddComponent<ShakeObject>();
        gamePlay.scoreText = Make<Text>("Score");
        // Starts at "0" so Screen shows a score before any hit.
        gamePlay.scoreText.text = "0";
        gamePlay.gameOverPanel = Panel("GameOver");

        // The ring is kept inactive as a prefab, so RingsInUse never counts it; only the active
        // copies that ParticlePool makes from it are counted.
        GameObject ring = Panel("Ring");
        ring.AddComponent<DespawnParticle>();
        new GameObject("ParticlePool").AddComponent<ParticlePool>().ringPrefab = ring;
        GameObject ball = Panel("Ball");
        ball.AddComponent<Ball>();
        // The ball stays hidden in the idle list until a hit command activates it.
        ball.transform.localPosition = new Vector3(0, 3, 0);
        firePool = new GameObject("FirePool").AddComponent<FirePool>();
        firePool.idleBalls.Add(ball);
        // Runs the first frame, so the Start methods of components on active objects run before
        // the first Screen.
        Engine.Settle();
    }

    static T Make<T>(string name) where T : Component, new()
    {
        // The new object is active, so AddComponent calls Awake and OnEnable on the component at
        // once.
        return new GameObject(name).AddComponent<T>();
    }

    static GameObject Panel(string name)
    {
        GameObject panel = new GameObject(name);
        // Hidden before any component is added, so components added later are not woken until the
        // panel is shown.
        panel.SetActive(false);
        return panel;
    }

    /// <summary>Does what a player's touch would, then runs the frames that follow.</summary>
    public void Do(params string[] command)
    {
        // A command with too few words throws IndexOutOfRangeException here, and Main answers it
        // with the help text.
        switch (command[0])
        {
            case "signin":
                login.ShowSignInPanel();
                login.loginEmailID.text = command[1];
                login.loginPassword.text = command[2];
                login.signIn();
                break;
            case "register":
                login.ShowRegistrationPanel();
                login.registerUserNameInput.text = command[1];
                login.registerEmailInput.text = command[2];
                login.registerPasswordInput.text = command[3];
                login.reisterConfirmEmailId.text = command[4];
                login.RegisterConfirmation();
                break;
            case "leaderboard":
                login.showlb();
                break;
            case "back":
                // Closes the topmost screen: the leaderboard first, then registration, else
                // sign-in.
                if (login.lbObj.activeSelf)
                    login.hidelb();
                else if (login.RegistrationPanel.activeSelf)
                    login.HideRegistrationPanel();
                else
                    login.HideSignInPanel();
                break;
            case "ok":
                login.HidePopupPanel();
                mainScreen.signAlertPopup.SetActive(false);
                break;
            case "hit":
                // With no idle ball, indexing throws ArgumentOutOfRangeException; this derives
                // from ArgumentException, so Main prints the help text.
                GameObject ball = firePool.idleBalls[0];
                firePool.idleBalls.RemoveAt(0);
                // Activating first wakes and enables the ball's components before they get the
                // message.
                ball.SetActive(true);
                // The collider sits on a new object named by the second word, and each of the
                // ball's components that has OnTriggerEnter2D receives it.
                ball.SendMessage("OnTriggerEnter2D", new GameObject(command[1]).AddComponent<Collider2D>());
                break;
            case "wait":
                // Text that is not a number throws FormatException, which Main catches.
                Engine.Run(float.Parse(command[1]));
                break;
            default:
                throw new ArgumentException("unknown command " + command[0]);
        }
        // Runs after every command, including wait, so answers that arrive late still show up in
        // the next Screen.
        Engine.Settle();
    }

    /// <summary>
    /// Copies of the ring carry DespawnParticle too, so every active copy is counted.
    /// </summary>
    public IEnumerable<GameObject> RingsInUse => Engine.Objects.Where(o => o.activeSelf && o.GetComponent<DespawnParticle>() != null);

    public string Screen()
    {
        var lines = new List<string>();
        // The popup and loading panels are left out of this list and reported on their own lines.
        var panels = new[] { login.MainMenuPanel, login.SignInPanel, login.RegistrationPanel, login.lbObj, mainScreen.signAlertPopup, gamePlay.gameOverPanel }.Where(p => p.activeSelf);
        lines.Add("panels: " + string.Join(", ", panels.Select(o => o.name)) + (login.LoadingScreen.activeSelf ? " (loading...)" : ""));
        if (login.PopupPanel.activeSelf)
            lines.Add("popup: " + login.popupTxt.text);
        if (mainScreen.signAlertPopup.activeSelf)
            lines.Add("alert: sign in to see the leaderboard");
        lines.Add(login.userName.gameObject.activeSelf ? login.userName.text : "[Sign In]");
        if (login.lbObj.activeSelf)
        {
            lines.Add($"you: #{aws.playerPosition.text} {aws.playerName.text}, matches {aws.playerMatchesPlayed.text}, score {aws.playerScore.text}");
            // Stops at the first row whose name was never set, so a board with three entries
            // prints three rows.
            for (int i = 0; i < 10 && aws.lbName[i].text != null; i++)
                lines.Add($"  {i + 1}. {aws.lbName[i].text}, matches {aws.lbMatchesPlayed[i].text}, score {aws.lbScore[i].text}");
        }
        List<GameObject> rings = RingsInUse.ToList();
        lines.Add($"score: {gamePlay.scoreText.text}; rings in use: {rings.Count} {string.Join(" ", rings.Select(r => r.transform.localPosition))}; idle balls: {firePool.idleBalls.Count}");
        return string.Join("\n", lines);
    }
}

public static class Program
{
    const string Help = "commands: signin EMAIL PASSWORD | register NAME EMAIL PASSWORD CONFIRM_EMAIL | leaderboard | back | ok | hit NAME | wait SECONDS | quit";

    public static void Main()
    {
        Scene scene = new Scene();
        Console.WriteLine(Help);
        Console.WriteLine(scene.Screen());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Quoted phrases become one word without their quotes: signin "a b" x gives ["signin",
            // "a b", "x"].
            string[] command = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            if (command.Length == 0)
                continue;
            // Only argument, index and format errors become the help text; any other exception
            // ends the program.
            try
            {
                scene.Do(command);
                Console.WriteLine(scene.Screen());
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                Console.WriteLine(Help);
            }
        }
    }
}
