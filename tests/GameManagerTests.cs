using UnityEngine;
using Xunit;

public class GameManagerTests
{
    [Fact]
    public void DayClockStartsAtTenAndNeedsDropAtTheirRates()
    {
        Engine.Reset();
        GameManager.GameState = GameManager.GAME_STATE.PLAY;
        var go = new GameObject("GameManager");
        var gm = go.AddComponent<GameManager>();
        go.AddComponent<UseItems>();

        Engine.Step();
        Assert.Equal(10, gm.displayHours);
        Assert.Equal(0, gm.displayMinutes);

        Engine.Run(21f);
        Assert.Equal(10, gm.displayHours);
        Assert.Equal(44, gm.displayMinutes);
        Assert.Equal(98f, gm.HungerPoints);
        Assert.Equal(98f, gm.ThirstPoints);
        Assert.Equal(96f, gm.ColdPoints);
    }
}
