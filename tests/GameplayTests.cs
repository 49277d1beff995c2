/*
 * Plays hits through a Scene and checks the score, the pooled ball and ring objects, and the
 * game-over panel and its shake. It also checks where a result is saved: the device row when
 * nobody is signed in, and the player row and leaderboard after registering.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests : IClassFixture<Backend>
{
    [Fact]
    public void BorderHitScoresAndLeavesARingWhereTheBallWas()
    {
        Scene scene = Backend.NewDevice();
        // The ball is taken before the hit, so the test can check that this same object is
        // deactivated and back in the idle pool.
        GameObject ball = scene.firePool.idleBalls[0];
        scene.Do("hit", "border_left");
        Assert.Equal("1", scene.gamePlay.scoreText.text);
        Assert.Equal("(0.00, 3.00, 0.00)", scene.RingsInUse.Single().transform.localPosition.ToString());
        Assert.False(ball.activeSelf);
        Assert.Equal(new[] { ball }, scene.firePool.idleBalls);
        Assert.False(scene.gamePlay.gameOverPanel.activeSelf);
    }

    [Fact]
    public void RingIsIdleAgainAfterItsDespawnDelay()
    {
        Scene scene = Backend.NewDevice();
        scene.Do("hit", "border_top");
        GameObject ring = scene.RingsInUse.Single();
        // Checks at 1.4 and 1.6 seconds put the ring's despawn delay between the two.
        scene.Do("wait", "1.4");
        Assert.True(ring.activeSelf);
        scene.Do("wait", "0.2");
        Assert.Empty(scene.RingsInUse);
        scene.Do("hit", "border_top");
        // The next hit reuses the same ring object instead of making a new one.
        Assert.Same(ring, scene.RingsInUse.Single());
    }

    [Fact]
    public void GameOverWhenNotSignedInShakesAndSavesToTheDevice()
    {
        Scene scene = Backend.NewDevice();
        scene.Do("hit", "border_left");
        // "Border" ends the game and does not score, so the saved score stays 1.
        scene.Do("hit", "Border");
        Assert.True(scene.gamePlay.gameOverPanel.activeSelf);
        // Right after game over the panel sits off its origin, and one second later it is back at
        // zero.
        Assert.NotEqual("(0.00, 0.00, 0.00)", scene.gamePlay.transform.localPosition.ToString());
        scene.Do("wait", "1");
        Assert.Equal("(0.00, 0.00, 0.00)", scene.gamePlay.transform.localPosition.ToString());
        DeviceEntity device = Backend.Load<DeviceEntity>(scene, Controller.DeviceID);
        Assert.Equal((1, 1), (device.PlayerScore, device.matchPlayed));
    }

    [Fact]
    public void GameOverWhenSignedInSavesThePlayerAndTheLeaderboard()
    {
        string email = Guid.NewGuid().ToString("N") + "@mail.test";
        Scene scene = Backend.NewDevice();
        scene.Do("register", "frank", email, "secret", email);
        scene.Do("hit", "border_left");
        scene.Do("hit", "border_right");
        scene.Do("hit", "spike");
        PlayerEntity player = Backend.Load<PlayerEntity>(scene, PlayerPrefs.GetString("pId"));
        Assert.Equal((2, 1), (player.PlayerScore, player.matchPlayed));
        scene.Do("leaderboard");
        Assert.Equal(("frank", "2", "1"), (scene.aws.playerName.text, scene.aws.playerScore.text, scene.aws.playerMatchesPlayed.text));
    }
}
