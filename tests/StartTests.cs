/*
 * Checks that the first scene, built with true, loads the bundled app data, reaches the Loaded
 * phase and then opens level 1.
 */
using Assets.Scripts;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheFirstSceneLoadsTheLocalAppDataAndChoosesTheNextLevel()
    {
        EngineHost.Reset();
        SceneManager manager = Program.BuildFirstScene(true);
        Program.RunToNextLevel();
        Assert.Equal("poster1", SceneManager.AppData["Trivia"]["Targets"][0]["Name"].Value);
        Assert.Equal(SceneManager.DataPhase.Loaded, manager.jsonStatus);
        Assert.Equal(1, Application.loadedLevel);
    }
}
