/*
 * Checks what a launch shows. The first session shows the menu with no score table; after a score
 * and name are set, the relaunch is session 2 with the name and both scores filled in. The
 * language comes from LC_ALL: French shows SOLO, and German falls back to English.
 */
using SecretIO;
using UnityEngine;
using Xunit;

public class LaunchTests : SceneTest
{
    [Fact]
    public void LaunchShowsTheFilledMenuAndCountsSessions()
    {
        string shown = Do("show");
        Assert.Contains("screen: Main", shown);
        Assert.Contains("SINGLE", shown);
        MainMenuController menu = Object.FindObjectOfType<MainMenuController>();
        Assert.Equal(1, UIScreenController.instance.SessionCount);
        Assert.False(menu.scoreTable.activeSelf);

        // With no earlier score, 42 becomes both the last score and the high score.
        ScoreManager.instance.LastScore = 42;
        Values.instance.PlayerName = "Tester";
        Launch();

        menu = Object.FindObjectOfType<MainMenuController>();
        Assert.Equal(2, UIScreenController.instance.SessionCount);
        Assert.Equal("Tester", menu.nameInput.text);
        Assert.True(menu.scoreTable.activeSelf);
        Assert.Equal("42", menu.highscoreText.text);
        Assert.Equal("42", menu.lastScoreText.text);
    }

    [Fact]
    public void LaunchShowsTheDeviceLanguageAndEnglishForOthers()
    {
        System.Environment.SetEnvironmentVariable("LC_ALL", "fr_FR.UTF-8");
        Launch();
        Assert.Contains("SingleLabel: SOLO", Do("show"));

        System.Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8");
        Launch();
        Assert.Contains("SingleLabel: SINGLE", Do("show"));
    }
}
