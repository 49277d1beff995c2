/*
 * Fills the class's backend with three players and checks the ranked leaderboard and the return to
 * the main menu. It also checks the failure popup for a bad URL and the sign-in alert shown when
 * nobody is signed in.
 */
using System;
using Xunit;

public class LeaderboardTests : IClassFixture<Backend>
{
    [Fact]
    public void LeaderboardRanksThePlayersByScore()
    {
        Scene scene = null;
        // Each player gets a fresh device and ends one game after as many border hits as their
        // score, so scene is left signed in as ivan.
        foreach ((string name, int score) in new[] { ("gina", 1), ("hank", 3), ("ivan", 2) })
        {
            string email = Guid.NewGuid().ToString("N") + "@mail.test";
            scene = Backend.NewDevice();
            scene.Do("register", name, email, "secret", email);
            for (int i = 0; i < score; i++)
                scene.Do("hit", "border_left");
            scene.Do("hit", "spike");
        }
        scene.Do("leaderboard");
        Assert.True(scene.login.lbObj.activeSelf);
        Assert.False(scene.login.LoadingScreen.activeSelf);
        Assert.Equal(("2", "ivan", "2"), (scene.aws.playerPosition.text, scene.aws.playerName.text, scene.aws.playerScore.text));
        // The fourth name must be null, so no player beyond these three is ranked.
        Assert.Equal(new[] { "hank", "ivan", "gina", null }, Array.ConvertAll(scene.aws.lbName[..4], t => t.text));
        Assert.Equal(new[] { "3", "2", "1" }, Array.ConvertAll(scene.aws.lbScore[..3], t => t.text));

        scene.Do("back");
        Assert.True(scene.login.MainMenuPanel.activeSelf);
        Assert.False(scene.login.lbObj.activeSelf);

        // The appended path makes the request fail, and the loading screen must then close without
        // opening the panel.
        scene.aws.leaderboardUrl += "/missing";
        scene.Do("leaderboard");
        Assert.False(scene.login.LoadingScreen.activeSelf);
        Assert.False(scene.login.lbObj.activeSelf);
        Assert.Equal("Leaderboard Failed.", scene.login.popupTxt.text);
    }

    [Fact]
    public void LeaderboardWithoutASignedInPlayerShowsTheSignInAlert()
    {
        Scene scene = Backend.NewDevice();
        scene.Do("leaderboard");
        Assert.True(scene.mainScreen.signAlertPopup.activeSelf);
        Assert.True(scene.login.MainMenuPanel.activeSelf);
        Assert.False(scene.login.lbObj.activeSelf);
    }
}
