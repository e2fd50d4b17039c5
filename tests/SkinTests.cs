/*
 * Checks the skins shop and the custom skin painter by clicking through the scene, then reading
 * SkinHandler state, shop item views, PNG files saved under Data/CustomSkins and the player's Unit
 * in a started round. Item finds a shop row by skin name, StartRound leaves the shop for a game
 * and returns the local player's unit, and Pixel and Near read back saved colours and compare them
 * with a tolerance. Launch between steps checks that selections and painted slots last across
 * sessions.
 */
using System.IO;
using SecretIO;
using unitycoder_MobilePaint;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The skins shop with its addons, and the custom skin painter.
public class SkinTests : SceneTest
{
    static SkinItemView Item(string skin)
    {
        // The rows are indexed like SkinHandler's skin list, so GetSkinIndex picks the matching
        // row.
        return Object.FindObjectOfType<SkinListView>().skinItemViewList[SkinHandler.instance.GetSkinIndex(skin)];
    }

    static Unit StartRound()
    {
        // The clicks get past the tutorial and controller popups that come before the game screen.
        Do("click ShopBackButton", "click PlayButton", "click TutorialCloseButton", "click ControllerOkButton");
        Assert.True(Engine.RunUntil(() => UIScreenController.instance.CurrentScreenType == UIScreenType.Game, 10));
        // playerId counts from 1 and Units from 0, so player 1 is Units[0].
        return GridManager.instance.Units[Values.instance.playerId - 1];
    }

    static void Near(Color expected, Color actual)
    {
        // Each channel may differ by less than 0.02, which allows for the rounding that PNG saving
        // and loading brings.
        Assert.True(Mathf.Abs(expected.r - actual.r) < 0.02f && Mathf.Abs(expected.g - actual.g) < 0.02f
            && Mathf.Abs(expected.b - actual.b) < 0.02f && Mathf.Abs(expected.a - actual.a) < 0.02f, expected + " != " + actual);
    }

    static Color Pixel(string file, int x, int y)
    {
        // LoadImage resizes the 2x2 texture to the file's own size.
        Texture2D t = new Texture2D(2, 2);
        t.LoadImage(File.ReadAllBytes(file));
        return t.GetPixel(x, y);
    }

    [Fact]
    public void SelectedSkinIsKeptCentredAndWornByTheNextRound()
    {
        Do("click SkinsButton", "click body_flag_france");
        Assert.Equal("body_flag_france", SkinHandler.instance.SelectedSkin);
        Assert.True(Item("body_flag_france").selected.activeSelf);
        Assert.False(Item("body_default").selected.activeSelf);

        Launch();
        Do("click SkinsButton");
        Assert.True(Item("body_flag_france").selected.activeSelf);
        float x = ((RectTransform)Item("body_flag_france").transform).anchoredPosition.x;
        // The list is offset so the selected item sits centred: the offset is -x + 960 - 100, so
        // an item at x 300 puts the list at 560, checked to 2 decimal places.
        Assert.Equal(-x + 960 - 100, ((RectTransform)Object.FindObjectOfType<SkinListView>().transform).anchoredPosition.x, 2);

        Unit player = StartRound();
        Assert.Equal("body_flag_france", player.headSpriteRenderer.sprite.name);
        // A flag skin keeps its own colours, so its tint is white.
        Assert.Equal(Color.white, player.headSpriteRenderer.color);
    }

    [Fact]
    public void ThugLifeOpensTwoSecondsAfterAShareAndTheRoundWearsIt()
    {
        UM_ShareUtility.Shares.Clear();
        ShareForThugLife thug = Object.FindObjectOfType<ShareForThugLife>();
        Do("click SkinsButton", "click ThugLifeButton", "click ThugLifeTwitterButton");
        // Sharing does not unlock the addon at once: it stays unselected, and still locked at 1.5
        // seconds.
        Assert.Equal("", SkinHandler.instance.SelectedAddonOne);
        Assert.StartsWith("twitter: ", UM_ShareUtility.Shares[0]);
        Engine.Run(1.5f);
        Assert.True(thug.locked.activeSelf);

        // By 2.1 seconds the addon is opened, unlocked and selected on its own.
        Engine.Run(0.6f);
        Assert.Contains("addon1_thuglife", SkinHandler.instance.OpenedAddonOnes);
        Assert.False(thug.locked.activeSelf);
        Assert.True(thug.button.interactable);
        Assert.Equal("addon1_thuglife", SkinHandler.instance.SelectedAddonOne);

        // Each click toggles the addon's selection and its icon.
        Do("click ThugLifeButton");
        Assert.Equal("", SkinHandler.instance.SelectedAddonOne);
        Assert.False(thug.selectedIcon.activeSelf);
        Do("click ThugLifeButton");
        Assert.Equal("addon1_thuglife", SkinHandler.instance.SelectedAddonOne);
        Assert.True(thug.selectedIcon.activeSelf);

        // The shop's preview, with the selected addons, goes out through the share sheet.
        Do("click ShareSkinButton", "click ShareCurrentSkinButton");
        string shared = UM_ShareUtility.Shares[UM_ShareUtility.Shares.Count - 1];
        Assert.StartsWith("media: ", shared);
        // The saved image's path follows "[image ", which is 7 characters, and the closing bracket
        // is trimmed.
        Assert.True(File.Exists(shared.Substring(shared.IndexOf("[image ") + 7).TrimEnd(']')));

        Unit player = StartRound();
        // The addon plays on animator layer 1. The default body takes the player's own colour
        // rather than white.
        Assert.Equal("ThugLifeAppearing", player.animator.GetPlayedState(1));
        Assert.Equal("body_default", player.headSpriteRenderer.sprite.name);
        Assert.Equal(Values.instance.GetColor(player.Id), player.headSpriteRenderer.color);
    }

    [Fact]
    public void PaintedCustomSlotIsSavedAndListedAfterRelaunch()
    {
        string slot = Path.Combine(Data, "CustomSkins", "custom_skin1.png");
        // The slot starts out white at its centre.
        Near(Color.white, Pixel(slot, 128, 128));

        Do("click SkinsButton");
        Device.Click(Item("custom_skin1").editButton.gameObject);
        // Slider 0.5 gives cyan. The touch paints the canvas centre, pixel 128,128, while 60,128
        // stays white.
        Do("slide ColorSlider 0.5", "touch 960 540", "click SaveSkinButton");
        Color cyan = new Color(0, 1, 1);
        Assert.Equal(UIScreenType.Shop, UIScreenController.instance.CurrentScreenType);
        Near(cyan, Pixel(slot, 128, 128));
        Near(Color.white, Pixel(slot, 60, 128));
        Near(cyan, Item("custom_skin1").skinImage.sprite.texture.GetPixel(128, 128));

        Launch();
        Near(cyan, Item("custom_skin1").skinImage.sprite.texture.GetPixel(128, 128));
        // Only custom slots have an edit button.
        Assert.NotNull(Item("custom_skin1").editButton);
        Assert.Null(Item("body_default").editButton);
    }

    [Fact]
    public void NextImageSavesTheNextSlotAndDismissSavesNothing()
    {
        string dir = Path.Combine(Data, "CustomSkins");
        Do("click SkinsButton");
        Device.Click(Item("custom_skin0").editButton.gameObject);
        // NextImage moves the painter to slot 1, so the save writes custom_skin1 and slot 0 stays
        // white.
        Do("click NextImageButton", "touch 960 540", "click SaveSkinButton");
        Near(Color.white, Pixel(Path.Combine(dir, "custom_skin0.png"), 128, 128));
        Assert.NotEqual(Color.white, Pixel(Path.Combine(dir, "custom_skin1.png"), 128, 128));

        Device.Click(Item("custom_skin2").editButton.gameObject);
        // Dismiss returns to the shop without writing, so slot 2 stays white.
        Do("touch 960 540", "click DismissButton");
        Assert.Equal(UIScreenType.Shop, UIScreenController.instance.CurrentScreenType);
        Near(Color.white, Pixel(Path.Combine(dir, "custom_skin2.png"), 128, 128));
    }

    [Fact]
    public void ColorSliderGivesBlackHueAndWhiteBands()
    {
        MobilePaint paint = Object.FindObjectOfType<MobilePaint>();
        Do("click SkinsButton");
        Device.Click(Item("custom_skin0").editButton.gameObject);
        // The middle band gives a full hue (0.5 is cyan), while the ends of the slider give black
        // and white.
        Do("slide ColorSlider 0.5");
        Near(new Color(0, 1, 1), paint.paintColor);
        Do("slide ColorSlider 0.02");
        Near(Color.black, paint.paintColor);
        Do("slide ColorSlider 0.98");
        Near(Color.white, paint.paintColor);
        // Back in the middle band, full saturation and value return with the stretched hue (0.2 -> 1/6, yellow).
        Do("slide ColorSlider 0.2");
        Near(new Color(1, 1, 0), paint.paintColor);
    }
}
