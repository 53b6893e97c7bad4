/*
 * Loads each listed scene, runs it three seconds and expects no logged errors.
 */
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
}
