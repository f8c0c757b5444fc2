/*
 * Covers the menu intro, the hand-over to gameplay when Play is clicked, and the audio manager's
 * fades for each group. The tests read named element opacities and mixer group volumes. A volume
 * strictly between the -80 and 0 endpoints means a fade is still running.
 */
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void IntroFadesInTheMenuThenEnablesPlay()
    {
        scene.Wait(0.1f);
        Assert.Equal("MenuSky", RenderSettings.skybox.name);
        Assert.Equal(1f, scene.Opacity("fader"));
        Assert.False(scene.playButton.enabledSelf);
        // A click on the disabled button must not play the click sound.
        scene.playButton.Click();
        Assert.False(scene.uiClick.isPlaying);

        scene.Wait(0.5f);
        Assert.Equal(0f, scene.Opacity("fader"));
        Assert.InRange(scene.Volume("mainMenuVolume"), -79f, -1f);
        // The Play button becomes enabled between 3.3 and 3.5 seconds after the start.
        scene.Wait(2.8f);
        Assert.False(scene.playButton.enabledSelf);
        scene.Wait(0.2f);
        Assert.Equal(0f, scene.Volume("mainMenuVolume"));
        Assert.True(scene.playButton.enabledSelf);
        Assert.True(scene.cameras[0].gameObject.activeSelf);
    }

    [Fact]
    public void PlayHandsOverFromTheMenuToGameplay()
    {
        scene.Wait(4f);
        // The click switches at once from the first camera to the second and makes the fader
        // opaque.
        scene.playButton.Click();
        Assert.True(scene.uiClick.isPlaying);
        Assert.False(scene.playButton.enabledSelf);
        Assert.False(scene.cameras[0].gameObject.activeSelf);
        Assert.True(scene.cameras[1].gameObject.activeSelf);
        Assert.Equal(1f, scene.Opacity("fader"));

        scene.Wait(1f);
        // The menu music fades out and reaches -80 within about 2.1 seconds of the click.
        Assert.InRange(scene.Volume("mainMenuVolume"), -79f, -1f);
        scene.Wait(1.1f);
        Assert.Equal(-80f, scene.Volume("mainMenuVolume"));
        Assert.Equal("MenuSky", RenderSettings.skybox.name);

        // About 3.1 seconds after the click, the skybox, camera and menu elements have switched,
        // and the gameplay music has begun to fade in.
        scene.Wait(1f);
        Assert.Equal(0f, scene.Opacity("play-button"));
        Assert.Equal(0f, scene.Opacity("logo"));
        Assert.Equal(0f, scene.Opacity("credits"));
        Assert.Equal(0f, scene.Opacity("fader"));
        Assert.Equal("GameplaySky", RenderSettings.skybox.name);
        Assert.False(scene.cameras[1].gameObject.activeSelf);
        Assert.True(scene.cameras[2].gameObject.activeSelf);
        Assert.InRange(scene.Volume("gameplayVolume"), -79f, -1f);
        scene.Wait(3f);
        Assert.Equal(0f, scene.Volume("gameplayVolume"));
    }

    [Fact]
    public void EachGroupsCallCancelsOnlyThatGroupsFade()
    {
        scene.Wait(4f);
        // No gameplay music is playing yet, so the volume is already at -80.
        scene.audioManager.StopGameplay(1f);
        scene.Wait(0.5f);
        Assert.Equal(-80f, scene.Volume("gameplayVolume"));
        scene.audioManager.PlayGameplay(1f);
        scene.audioManager.StopMainMenu(2f);
        scene.Wait(0.5f);
        Assert.InRange(scene.Volume("gameplayVolume"), -79f, -1f);

        // With no duration, StopGameplay sets -80 at once and cancels the gameplay fade-in, while
        // the main menu fade keeps running.
        scene.audioManager.StopGameplay();
        Assert.Equal(-80f, scene.Volume("gameplayVolume"));
        scene.Wait(1f);
        Assert.Equal(-80f, scene.Volume("gameplayVolume"));
        float mainMenu = scene.Volume("mainMenuVolume");
        Assert.InRange(mainMenu, -79f, -1f);

        scene.audioManager.PlayGameplay();
        Assert.Equal(0f, scene.Volume("gameplayVolume"));
        // The volume is sampled one frame after Destroy; from then on the main menu fade no longer
        // moves it.
        Object.Destroy(scene.audioManager.gameObject);
        scene.Wait(Frame);
        mainMenu = scene.Volume("mainMenuVolume");
        scene.Wait(1f);
        Assert.Equal(mainMenu, scene.Volume("mainMenuVolume"));
    }
}
