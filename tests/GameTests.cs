using UnityEngine;
using Xunit;

// The engine's state is static: the tests stay in this one class, so that none runs beside another.
public class GameTests
{
    static void Run(float seconds, params string[] keys)
    {
        Engine.Frame(0.05f, keys);
        for (int i = 1; i < System.Math.Round(seconds / 0.05f); i++)
            Engine.Frame(0.05f);
    }

    [Fact]
    public void StoryShowsUntilAKeyThenTheGameComesOn()
    {
        Screen.height = 480;
        var starter = Game.Load();
        Run(1);
        Assert.True(starter.Story.activeSelf);
        Assert.False(starter.GameManager.activeSelf);
        Run(0.1f, "x");
        Assert.False(starter.Story.activeSelf);
        Assert.Equal(45, starter.GameManager.GetComponent<ArmyFactory>().Liberators.Count);
        Assert.Empty(Object.FindObjectsOfType<GameStarter>());
    }
}
