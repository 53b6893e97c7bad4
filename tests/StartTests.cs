using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Theory]
    [InlineData("Menu")]
    [InlineData("MapGame")]
    public void EachSceneLoadsAndPlaysWithoutErrors(string scene)
    {
        using var play = new Play(scene);
        play.Do("wait 3");
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void WalkingMovesThePlayerAndTheHudClockRuns()
    {
        using var play = new Play("MapGame");
        play.SkipCinematic();
        var player = GameObject.FindWithTag("Player").transform;
        Vector3 start = player.position;
        play.Do("key w 60", "turn 200 0", "wait 5");
        Assert.True(player.position.z - start.z > 0.5f, $"player at {player.position}");
        Assert.NotEqual(0f, player.eulerAngles.y);
        Assert.Contains("text Clock/Hours: \"10\"", play.Screen);
        Assert.Contains("text Clock/Minutes: \":", play.Screen);
    }

    [Fact]
    public void AMistypedCommandIsRefusedAndTheGameGoesOn()
    {
        using var play = new Play("Menu");
        Assert.False(Host.Do("jump around"));
        Assert.False(Host.Do("key nosuchkey"));
        Assert.True(Host.Do("wait 1"));
    }
}
