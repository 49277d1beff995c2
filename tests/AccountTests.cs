/*
 * Drives the game's device-start, sign-in and registration flows through a Scene against the stub
 * backend. Each test checks the on-screen texts and the rows read back with Backend.Load. Every
 * test begins with Backend.NewDevice, so prefs stored by earlier tests are never seen. Fresh
 * emails are used because the backend keeps its rows for the whole class.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AccountTests : IClassFixture<Backend>
{
    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so each call returns an address not yet
    /// registered in this backend.
    /// </summary>
    static string NewEmail() => Guid.NewGuid().ToString("N") + "@mail.test";

    [Fact]
    public void FirstStartSavesTheDeviceAndASecondStartReusesIt()
    {
        Scene scene = Backend.NewDevice();
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, PlayerPrefs.GetString("setdeviceid"));
        DeviceEntity first = Backend.Load<DeviceEntity>(scene, Controller.DeviceID);

        // A new Scene without NewDevice keeps the same prefs path, which models a restart on the
        // same device; that restart must load the same player.
        scene = new Scene();
        Assert.Equal(first.PlayerId, Backend.Load<DeviceEntity>(scene, Controller.DeviceID).PlayerId);
    }

    [Fact]
    public void SignInChecksThePasswordAndSendsAnUnknownEmailToRegistration()
    {
        string email = NewEmail();
        Scene scene = Backend.NewDevice();
        scene.Do("register", "alice", email, "secret", email);
        // One border hit and then a spike ends a game with score 1, which the sign-in below
        // expects to find saved.
        scene.Do("hit", "border_left");
        scene.Do("hit", "spike");

        scene = Backend.NewDevice();
        scene.Do("signin", "", "secret");
        Assert.False(scene.login.LoadingScreen.activeSelf);
        Assert.Equal("LOGIN FAILED", scene.login.popupTxt.text);
        scene.Do("signin", email, "wrong");
        Assert.Equal("LOGIN FAILED", scene.login.popupTxt.text);
        Assert.False(PlayerPrefs.HasKey("pId"));

        scene.Do("signin", email, "secret");
        Assert.Equal("LOGIN SUCCESS", scene.login.popupTxt.text);
        Assert.Equal("Welcome, alice", scene.login.userName.text);
        PlayerEntity player = Backend.Load<PlayerEntity>(scene, PlayerPrefs.GetString("pId"));
        Assert.Equal(("alice", 1, 1), (player.PlayerName, player.PlayerScore, player.matchPlayed));

        scene.Do("signin", NewEmail(), "secret");
        Assert.True(scene.login.RegistrationPanel.activeSelf);
        Assert.Equal("New User. Register Now!", scene.login.popupTxt.text);
    }

    /// <summary>
    /// Cases follow the order of the checks: an empty name, "bob" at 3 characters, "bartholomew" at
    /// 11, then the valid "bobby" with a different confirmation. Only the last case passes a third
    /// argument; the others use the matching default.
    /// </summary>
    [Theory]
    [InlineData("", "Fill the required fields.")]
    [InlineData("bob", "UserName Should be above 3 Characters")]
    [InlineData("bartholomew", "UserName Should be below 10 Characters")]
    [InlineData("bobby", "Email Id Does not match.", "other@mail.test")]
    public void RegistrationFormShowsItsFirstFailedCheck(string name, string message, string confirmEmail = "bob@mail.test")
    {
        Scene scene = Backend.NewDevice();
        scene.Do("register", name, "bob@mail.test", "secret", confirmEmail);
        Assert.Equal(message, scene.login.popupTxt.text);
        Assert.Null(Backend.Load<PlayerLogin>(scene, "bob@mail.test"));
    }

    [Fact]
    public void RegistrationSavesTheNewPlayerAndRefusesTheSameEmailAgain()
    {
        string email = NewEmail();
        Scene scene = Backend.NewDevice();
        scene.Do("register", "carol", email, "secret", email);
        Assert.Equal("Registerd Successfully.", scene.login.popupTxt.text);
        Assert.Equal("Welcome, carol", scene.login.userName.text);
        PlayerLogin login = Backend.Load<PlayerLogin>(scene, email);
        // The login row is keyed by email and links to the player row through the id the game
        // stored as pId.
        Assert.Equal(("carol", "secret", PlayerPrefs.GetString("pId")), (login.PlayerName, login.PlayerPassword, login.PlayerId));
        Assert.Equal("carol", Backend.Load<PlayerEntity>(scene, login.PlayerId).PlayerName);

        scene.Do("register", "dave", email, "other", email);
        Assert.Equal("User Already Registered.", scene.login.popupTxt.text);
        Assert.Equal("carol", Backend.Load<PlayerLogin>(scene, email).PlayerName);
    }

    [Fact]
    public void StoredPlayerIsFoundAndLogged()
    {
        string email = NewEmail();
        Scene scene = Backend.NewDevice();
        scene.Do("register", "erin", email, "secret", email);
        // Output is captured around the two calls and restored before asserting, so a failed
        // assertion still leaves the real console.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        scene.aws.RetrieveDataEmail(email);
        scene.aws.getPlayerData(PlayerPrefs.GetString("pId"));
        Engine.Settle();
        Console.SetOut(console);
        Assert.Equal($"OLD USER PlayerId :: {PlayerPrefs.GetString("pId")}\nPhone Number0\n", log.ToString());
    }
}
