/*
 * Sets the controller and sound options through Do commands and Device pointer calls, then reads
 * the result from SettingsScreen, the popup's toggles and the pad objects that DeviceCommands can
 * find. Heading samples the player's movement over 0.6 s of engine time, and AssertTurnsWith calls
 * it before and after a steering command, so each call moves the game on by 1.2 s. Persistence is
 * checked by calling Launch again, with Random reseeded so that the bases are placed the same way.
 */
using System.Collections.Generic;
using System.Linq;
using SecretIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The controller scheme (settings screen, change-controller popup, D-pad, swipe) and sound on/off.
public class ControlsTests : SceneTest
{
    // A fixed seed places the bases the same way each run.
    public ControlsTests() { Random.InitState(5); }

    /// <summary>
    /// First throws when no Player is enabled, which fails the test.
    /// </summary>
    static Player Me() { return Object.FindObjectsOfType<Player>().First(p => p.enabled); }

    /// <summary>
    /// A null result means the named object is not shown.
    /// </summary>
    static GameObject Shown(string name) { return DeviceCommands.Find(name); }

    // The way the player goes over the next 0.6 s, as a unit axis vector.
    static Vector2 Heading()
    {
        Vector3 a = Me().transform.position;
        Engine.Run(0.6f);
        Vector3 d = Me().transform.position - a;
        // The larger axis wins, and ties go to y: a move of (0.3, -1.2) gives (0, -1).
        return Mathf.Abs(d.x) > Mathf.Abs(d.y) ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
    }

    // Steers with "dpad DIR" or "swipe DIR" across the current heading and checks the player turned.
    static void AssertTurnsWith(string command)
    {
        // Steering at right angles to the current heading is always a real turn, never a reverse
        // or a no-op.
        bool across = Heading().x != 0;
        Do(command + (across ? " up" : " left"));
        Assert.Equal(across ? Vector2.up : Vector2.left, Heading());
    }

    [Fact]
    public void FirstSessionPopupChoosesTheLeftPadWhichSteers()
    {
        SettingsScreen settings = SettingsScreen.instance;
        Assert.True(settings.showChooseController);
        Assert.Equal(ControllerType.DPadRight, settings.CurrentController);

        Assert.Contains("popup: SwichController", Do("click PlayButton", "click TutorialCloseButton", "show"));
        ChangeControllerPopup popup = Object.FindObjectOfType<ChangeControllerPopup>();
        Assert.True(popup.dpadRightToggle.isOn);
        Do("toggle PopupDPadLeftToggle on");
        // The chosen option's title is at full alpha and the others at half.
        Assert.Equal(1f, popup.dpadLeftTitle.color.a);
        Assert.Equal(0.5f, popup.dpadRightTitle.color.a);
        Assert.Equal(ControllerType.DPadLeft, settings.CurrentController);

        Assert.Contains("screen: Game", Do("click ControllerOkButton", "wait 1", "show"));
        Assert.NotNull(Shown("DPadLeftPad"));
        Assert.Null(Shown("DPadRightPad"));
        Assert.False(Object.FindObjectOfType<SwipeManager>().enabled);
        AssertTurnsWith("dpad");
    }

    [Fact]
    public void SwipeChosenInSettingsIsKeptAcrossLaunchesAndSteers()
    {
        SettingsScreen settings = SettingsScreen.instance;
        Do("click SettingsButton");
        // Opening the settings counts as having seen the controller choice, so the first-session
        // popup is no longer due.
        Assert.False(settings.showChooseController);
        Assert.True(PopupController.instance.ChangeControllerShowed);
        Assert.True(settings.dpadRightToggle.isOn);
        Do("toggle SwipeToggle on");
        Assert.False(settings.dpadRightToggle.isOn);
        Assert.Equal(new[] { 1f, 0.5f, 0.5f }, new[] { settings.swipeToggleTitle.color.a, settings.dpadLeftTitle.color.a, settings.dpadRightTitle.color.a });

        Launch();
        Random.InitState(5);
        settings = SettingsScreen.instance;
        Assert.Equal(ControllerType.Swipe, settings.CurrentController);
        Assert.True(settings.swipeToggle.isOn);
        Assert.Contains("screen: Game", Do("click PlayButton", "wait 1", "show"));
        Assert.Null(Shown("DPadCanvas"));
        Assert.True(Object.FindObjectOfType<SwipeManager>().enabled);
        AssertTurnsWith("swipe");
    }

    [Fact]
    public void LaterSessionWithNothingSavedGetsSwipeAndThePopupBeforePlay()
    {
        // This saves a later session with no controller choice before relaunching, so the new
        // launch reads it.
        PlayerPrefs.SetInt("AppSessionCount", 2);
        PlayerPrefs.DeleteKey("ControllerType");
        PlayerPrefs.Save();
        Launch();
        Assert.True(SettingsScreen.instance.showChooseController);
        Assert.Equal(ControllerType.Swipe, SettingsScreen.instance.CurrentController);

        Assert.Contains("popup: SwichController", Do("click PlayButton", "show"));
        Assert.True(Object.FindObjectOfType<ChangeControllerPopup>().swipeToggle.isOn);
        Assert.Contains("screen: Game", Do("click ControllerOkButton", "show"));
        Assert.True(Object.FindObjectOfType<SwipeManager>().enabled);
    }

    [Fact]
    public void DPadDragOnADiagonalOrInsideTheThresholdGivesNoDirection()
    {
        Do("click PlayButton", "click TutorialCloseButton", "click ControllerOkButton", "wait 1");
        JoystickDPad pad = Shown("DPadRightPad").GetComponent<JoystickDPad>();
        RectTransform rt = (RectTransform)pad.transform, holder = (RectTransform)rt.parent;
        // The right pad's centre, at scale 1 on a 1080-high screen.
        Vector2 c = new Vector2(Screen.width + holder.anchoredPosition.x - rt.sizeDelta.x / 2, holder.anchoredPosition.y + rt.sizeDelta.y / 2);
        List<DPadDirection> seen = new List<DPadDirection>();
        JoystickDPad.DPadAction record = d => seen.Add(d);
        JoystickDPad.OnDPadDirectionChanged += record;
        try
        {
            // Events fire only on a change: the diagonal entry and the (20, 0) drag stay at None,
            // the release adds nothing, and (-100, 100) is the diagonal that clears Up.
            Device.PointerEnter(pad.gameObject, c + new Vector2(100, 100));
            Engine.Frame();
            foreach (Vector2 at in new[] { new Vector2(20, 0), new Vector2(0, 100), new Vector2(-100, 100), new Vector2(100, 0), new Vector2(0, 20) })
            {
                Device.PointerDrag(pad.gameObject, c + at);
                Engine.Frame();
            }
            Device.PointerUp(pad.gameObject, c);
        }
        finally { JoystickDPad.OnDPadDirectionChanged -= record; }
        Assert.Equal(new[] { DPadDirection.Up, DPadDirection.None, DPadDirection.Right, DPadDirection.None }, seen);
        Assert.Same(pad.defaultSprite, pad.image.sprite);
    }

    [Fact]
    public void SoundOffIsKeptAcrossLaunchesAndPlaysNothing()
    {
        Do("click SettingsButton", "toggle SoundToggle off");
        ToggleButton button = Object.FindObjectOfType<ToggleButton>();
        Assert.False(SoundManager.instance.SoundOn);
        Assert.False(button.on.activeSelf);
        Assert.True(button.off.activeSelf);
        AudioSource.PlayedClips.Clear();
        SoundManager.instance.PlaySound(AudioClipType.Coin);
        Assert.Empty(AudioSource.PlayedClips);

        Launch();
        button = Object.FindObjectOfType<ToggleButton>();
        // The relaunch restores the saved sound-off state into the toggle.
        Assert.False(button.GetComponent<Toggle>().isOn);
        Assert.True(button.off.activeSelf);
        SoundManager.instance.PlaySound(AudioClipType.Coin);
        Assert.Empty(AudioSource.PlayedClips);

        Do("click SettingsButton", "toggle SoundToggle on");
        Assert.True(button.on.activeSelf);
        SoundManager.instance.PlaySound(AudioClipType.Score);
        Assert.Equal(new[] { "Score" }, AudioSource.PlayedClips);
    }
}
