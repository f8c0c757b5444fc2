/*
 * Runs the menu intro and the switch into gameplay by sequencing a full-screen fader, music fades,
 * skybox swaps and Cinemachine camera activation. Awake reveals the menu from black and enables
 * the play button only once the menu music has faded in. OnPlayClicked fades to black, swaps scene
 * dressing while the screen is dark, then fades back in on the gameplay camera.
 */
using System.Threading.Tasks;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UIElements;

[RequireComponent(typeof(UIDocument))]
public class MainMenuManager : MonoBehaviour
{
    [SerializeField]
    private AudioManager audioManager;
    
    [SerializeField]
    private CinemachineCamera mainMenuCam;
    [SerializeField]
    private CinemachineCamera transitionCam;
    [SerializeField]
    private CinemachineCamera gameplayCam;

    [SerializeField]
    private Material menuMaterial;
    [SerializeField]
    private Material gameplayMaterial;

    private Button _playButton;
    private VisualElement _fader;
    private VisualElement _credits;
    private VisualElement _logo;

    private async void Awake()
    {
        RenderSettings.skybox = menuMaterial;
        
        var uiDocument = GetComponent<UIDocument>();
        _playButton = uiDocument.rootVisualElement.Q<Button>("play-button");
        _playButton.clicked += OnPlayClicked;
        _playButton.enabledSelf = false;
        
        _fader = uiDocument.rootVisualElement.Q<VisualElement>("fader");
        _credits = uiDocument.rootVisualElement.Q<VisualElement>("credits");
        _logo = uiDocument.rootVisualElement.Q<Image>("logo");
        // Zero duration makes the screen black at once.
        await FadeToBlack(0);
        await Awaitable.WaitForSecondsAsync(0.5f);
        // Not awaited, so the 5-second reveal runs alongside the 3-second music fade.
        FadeToContent(5);
        
        await audioManager.PlayMainMenu(3f);
        _playButton.enabledSelf = true;
    }

    private async void OnPlayClicked()
    {
        // Disabled first so a second click cannot start the transition again.
        _playButton.enabledSelf = false;
        audioManager.PlayUiClick();
        
        transitionCam.gameObject.SetActive(true);
        mainMenuCam.gameObject.SetActive(false);
        
        FadeToBlack(2);
        audioManager.StopMainMenu(2f);
        // Three seconds covers the 2-second fade to black and the music fade-out, so the skybox
        // and menu elements change while the screen is fully dark.
        await Awaitable.WaitForSecondsAsync(3);
        
        _playButton.style.opacity = 0;
        _logo.style.opacity = 0;
        _credits.style.opacity = 0;
        
        RenderSettings.skybox = gameplayMaterial;
        
        FadeToContent(3);
        audioManager.PlayGameplay(3f);

        transitionCam.gameObject.SetActive(false);
        gameplayCam.gameObject.SetActive(true);
    }

    private async Task FadeToBlack(float duration = 1f)
    {
        // The duration is set before the opacity so that change uses it. Task.Delay then waits the
        // same time, so 2 seconds becomes 2000 ms.
        _fader.style.transitionDuration = new StyleList<TimeValue>(new System.Collections.Generic.List<TimeValue> { new TimeValue(duration) });
        _fader.style.opacity = 1;
        await Task.Delay((int)(duration * 1000));
    }

    private async Task FadeToContent(float duration = 1f)
    {
        _fader.style.transitionDuration = new StyleList<TimeValue>(new System.Collections.Generic.List<TimeValue> { new TimeValue(duration) });
        _fader.style.opacity = 0;
        await Task.Delay((int)(duration * 1000));
    }
}
