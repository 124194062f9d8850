using System.IO;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void FirstStartLevellingTheControllerStartsTheGame()
    {
        var scene = Run.Game();
        Player.Run(0.3f);
        Assert.Equal(GameManager.GameState.Menu, GameManager.Instance.State);
        Assert.True(scene.tutorial.activeSelf);

        scene.Command("tilt 0 90 0");
        Player.Run(0.2f);
        Assert.Equal("1", PlayerPrefs.GetString("ShowTutorial"));
        Assert.Equal("ShowTutorial=1", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")).Trim());
        Assert.Equal(GameManager.GameState.Playing, GameManager.Instance.State);
        Assert.False(scene.tutorial.activeSelf);
    }
}
