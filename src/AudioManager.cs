/*
 * Drives two exposed mixer volume parameters, one for menu music and one for gameplay music, and
 * plays a UI click. Each Play or Stop call cancels any fade still running for its group through
 * that group's token source. It then jumps straight to 0 dB or -80 dB, or ramps there over time.
 * Fades step once per yield using Time.deltaTime and convert linear gain to decibels. A cancelled
 * fade exits quietly, so its caller completes normally and the newer call owns the parameter.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    [SerializeField]
    private AudioMixerGroup mainMenuGroup;
    [SerializeField]
    private AudioMixerGroup gameplayGroup;
    
    [SerializeField]
    private AudioSource uiClick;

    private const string MAIN_MENU_VOLUME_PARAM = "mainMenuVolume";
    private const string GAMEPLAY_VOLUME_PARAM = "gameplayVolume";

    /// <summary>
    /// One source per group, so menu and gameplay fades never cancel each other.
    /// </summary>
    private CancellationTokenSource _mainMenuCts;
    private CancellationTokenSource _gameplayCts;

    private void OnDestroy()
    {
        // Cancels fades still in flight so they stop writing to the mixer once this object is
        // gone.
        _mainMenuCts?.Cancel();
        _mainMenuCts?.Dispose();
        _gameplayCts?.Cancel();
        _gameplayCts?.Dispose();
    }

    public void PlayUiClick()
    {
        uiClick.Play();
    }

    public async Task PlayMainMenu(float fadeInTime = 0f)
    {
        // Replacing the source cancels an earlier fade of this group, such as a stop still
        // running, so two loops never write the parameter at once.
        _mainMenuCts?.Cancel();
        _mainMenuCts?.Dispose();
        _mainMenuCts = new CancellationTokenSource();

        if (fadeInTime > 0f)
        {
            await FadeIn(mainMenuGroup, MAIN_MENU_VOLUME_PARAM, fadeInTime, _mainMenuCts.Token);
        }
        else
        {
            mainMenuGroup.audioMixer.SetFloat(MAIN_MENU_VOLUME_PARAM, 0f);
        }
    }

    public async Task StopMainMenu(float fadeOutTime = 0f)
    {
        _mainMenuCts?.Cancel();
        _mainMenuCts?.Dispose();
        _mainMenuCts = new CancellationTokenSource();

        if (fadeOutTime > 0f)
        {
            await FadeOut(mainMenuGroup, MAIN_MENU_VOLUME_PARAM, fadeOutTime, _mainMenuCts.Token);
        }
        else
        {
            mainMenuGroup.audioMixer.SetFloat(MAIN_MENU_VOLUME_PARAM, -80f);
        }
    }

    public async Task PlayGameplay(float fadeInTime = 0f)
    {
        _gameplayCts?.Cancel();
        _gameplayCts?.Dispose();
        _gameplayCts = new CancellationTokenSource();

        if (fadeInTime > 0f)
        {
            await FadeIn(gameplayGroup, GAMEPLAY_VOLUME_PARAM, fadeInTime, _gameplayCts.Token);
        }
        else
        {
            gameplayGroup.audioMixer.SetFloat(GAMEPLAY_VOLUME_PARAM, 0f);
        }
    }

    public async Task StopGameplay(float fadeOutTime = 0f)
    {
        _gameplayCts?.Cancel();
        _gameplayCts?.Dispose();
        _gameplayCts = new CancellationTokenSource();

        if (fadeOutTime > 0f)
        {
            await FadeOut(gameplayGroup, GAMEPLAY_VOLUME_PARAM, fadeOutTime, _gameplayCts.Token);
        }
        else
        {
            gameplayGroup.audioMixer.SetFloat( GAMEPLAY_VOLUME_PARAM, -80f);
        }
    }

    private static async Task FadeIn(AudioMixerGroup group, string parameterName, float duration, CancellationToken ct)
    {
        try
        {
            float elapsed = 0f;
            
            while (elapsed < duration)
            {
                ct.ThrowIfCancellationRequested();
                elapsed += Time.deltaTime;
                // Gain rises linearly, so halfway through, 0.5 gives about -6 dB. The SetFloat
                // after the loop pins the end at exactly 0 dB.
                float dB = LinearToDecibel(elapsed / duration);
                group.audioMixer.SetFloat(parameterName, dB);
                await Task.Yield();
            }
            group.audioMixer.SetFloat(parameterName, 0f);
        }
        catch (OperationCanceledException) { }
    }

    private static async Task FadeOut(AudioMixerGroup group, string parameterName, float duration, CancellationToken ct)
    {
        try
        {
            // The curve runs down from the start level, so a fade from a quieter level never jumps up.
            group.audioMixer.GetFloat(parameterName, out float startVolumeDb);
            // Turns the current decibel level back into linear gain, so -6.02 dB gives 0.5.
            float startLinear = Mathf.Pow(10f, startVolumeDb / 20f);
            float elapsed = 0f;
            
            while (elapsed < duration)
            {
                ct.ThrowIfCancellationRequested();
                elapsed += Time.deltaTime;
                float t = elapsed / duration;
                // Starting from 0.5, at t = 0.5 the gain is 0.25, about -12 dB. Past t = 1 it
                // turns negative and is clamped to the floor.
                float dB = LinearToDecibel(startLinear * (1f - t));
                group.audioMixer.SetFloat(parameterName, dB);
                await Task.Yield();
            }
            group.audioMixer.SetFloat(parameterName, -80f);
        }
        catch (OperationCanceledException) { }
    }

    private static float LinearToDecibel(float linear)
    {
        // Flooring at 0.0001 avoids Log10 of zero or below. That floor is 20 × -4 = -80 dB, the
        // silence level used elsewhere.
        linear = Mathf.Max(linear, 0.0001f);
        return Mathf.Log10(linear) * 20f;
    }
}
