/*
 * Assembles the game's objects in the constructor and sets each script's serialized fields through
 * Engine.SetField before any frame runs. This works because a new component gets Awake only with
 * the next Engine.Frame. The host then drives the scene: Send passes input messages to the player
 * and window objects, Wait advances the clock in frames of 1/60 s, and Status reads the resulting
 * state back as text. The mixer is shared: the audio manager's groups point to it, and Volume
 * reads from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

/// <summary>
/// The host's part: builds the game's scene in code, each script on its object and each serialized
/// reference set, as a loaded scene has them, and runs its frames.
/// </summary>
public class Scene
{
    public AudioMixer mixer { get; } = new() { name = "Mixer" };
    public AudioManager audioManager { get; }
    public AudioSource uiClick { get; }
    public UIDocument menuDocument { get; }
    public CinemachineCamera[] cameras { get; }
    public CarController car { get; }
    public AudioSource driveStart { get; }
    public AudioSource driveStop { get; }
    public AudioSource driveFx { get; }
    public WorldPiece piecePrefab { get; }
    public GameObject player { get; }
    public PlayerController playerController { get; }
    public GameObject character { get; }
    public Animator animator { get; }
    public GameObject window { get; }

    public Scene()
    {
        var audioObject = new GameObject { name = "Audio" };
        audioManager = audioObject.AddComponent<AudioManager>();
        uiClick = audioObject.AddComponent<AudioSource>();
        // Both music groups start silent, as the mixer's first snapshot has them.
        mixer.SetFloat("mainMenuVolume", -80f);
        mixer.SetFloat("gameplayVolume", -80f);
        // SetField finds the field by name on the type or its base types, private or public; a
        // name that matches none throws MissingFieldException while the scene is built. Each group
        // carries the shared mixer, so values set through a group's audioMixer land where Volume
        // reads them.
        Engine.SetField(audioManager, "mainMenuGroup", new AudioMixerGroup { name = "MainMenu", audioMixer = mixer });
        Engine.SetField(audioManager, "gameplayGroup", new AudioMixerGroup { name = "Gameplay", audioMixer = mixer });
        Engine.SetField(audioManager, "uiClick", uiClick);

        var menuObject = new GameObject { name = "Menu" };
        menuDocument = menuObject.AddComponent<UIDocument>();
        // The UXML file is read from the program's folder the first time rootVisualElement is
        // used, by playButton or Status, so a missing file fails there rather than here.
        Engine.SetField(menuDocument, "sourceAsset", "MainMenu.uxml");
        var menu = menuObject.AddComponent<MainMenuManager>();
        // Only MainMenuCam starts active; Status names the first active camera in this order.
        cameras = new[] { NewCamera("MainMenuCam", true), NewCamera("TransitionCam", false), NewCamera("GameplayCam", false) };
        Engine.SetField(menu, "audioManager", audioManager);
        Engine.SetField(menu, "mainMenuCam", cameras[0]);
        Engine.SetField(menu, "transitionCam", cameras[1]);
        Engine.SetField(menu, "gameplayCam", cameras[2]);
        // Status prints RenderSettings.skybox by name, so MenuSky or GameplaySky appears there
        // once one of them becomes the skybox; until then the name is empty.
        Engine.SetField(menu, "menuMaterial", new Material { name = "MenuSky" });
        Engine.SetField(menu, "gameplayMaterial", new Material { name = "GameplaySky" });

        var carObject = new GameObject { name = "Car" };
        car = carObject.AddComponent<CarController>();
        driveStart = carObject.AddComponent<AudioSource>();
        driveStart.clip = new AudioClip { name = "DriveStart", length = 1f };
        driveStop = carObject.AddComponent<AudioSource>();
        driveFx = carObject.AddComponent<AudioSource>();
        Engine.SetField(car, "driveStart", driveStart);
        Engine.SetField(car, "driveStop", driveStop);
        Engine.SetField(car, "driveFx", driveFx);

        var world = new GameObject { name = "World" }.AddComponent<WorldLoader>();
        var pieces = new GameObject { name = "Pieces" }.transform;
        // The prefab stands at rest; its clones sit at the parent's position plus its own.
        piecePrefab = NewPiece(null, 40f);
        Engine.SetField(world, "car", car);
        Engine.SetField(world, "worldPieces", new[] { piecePrefab });
        Engine.SetField(world, "parent", pieces);
        // Two pieces already spawned under Pieces, at z 0 and 40. They are made after the prefab,
        // so the pieces property lists them in creation order, without the prefab.
        Engine.SetField(world, "spawnedWorldPieces", new List<WorldPiece> { NewPiece(pieces, 0f), NewPiece(pieces, 40f) });

        var floor = new GameObject { name = "Floor", layer = 3 };
        floor.AddComponent<Collider>();
        player = new GameObject { name = "Player" };
        player.AddComponent<Rigidbody>();
        playerController = player.AddComponent<PlayerController>();
        // The mask has one bit per layer: the floor's layer 3 gives 1 << 3 = 8.
        Engine.SetField(playerController, "floorLayer", (LayerMask)(1 << floor.layer));
        var characterAnimator = player.AddComponent<CharacterAnimator>();
        character = new GameObject { name = "Character" };
        // The animator lives on the separate Character object rather than the player, so Status
        // reads moving and jump from there.
        animator = character.AddComponent<Animator>();
        Engine.SetField(characterAnimator, "animator", animator);
        Engine.SetField(characterAnimator, "playerController", playerController);
        var follow = new GameObject { name = "CharacterPosition" }.AddComponent<CharacterPosition>();
        Engine.SetField(follow, "sphere", player);
        Engine.SetField(follow, "character", character);

        window = new GameObject { name = "Window" };
        var defogging = window.AddComponent<Defogging>();
        Engine.SetField(defogging, "cam", new GameObject { name = "WindowCamera" }.AddComponent<Camera>());
        Engine.SetField(defogging, "lineMaterial", new Material { name = "Line" });
    }

    /// <summary>
    /// Looked up on every read by a depth-first search for a Button named play-button. If the UXML
    /// has none, this is null and Play throws NullReferenceException.
    /// </summary>
    public Button playButton => menuDocument.rootVisualElement.Q<Button>("play-button");

    /// <summary>
    /// The pieces that the world loader moves, oldest first.
    /// </summary>
    public WorldPiece[] pieces => Engine.Components<WorldPiece>().Where(p => p != piecePrefab).ToArray();

    public LineRenderer[] trails => Engine.Components<LineRenderer>();

    /// <summary>
    /// Gives NaN when the parameter was never set on the mixer. Both music volumes are set in the
    /// constructor, so they print as numbers.
    /// </summary>
    public float Volume(string parameter) => mixer.GetFloat(parameter, out float dB) ? dB : float.NaN;

    /// <summary>
    /// Reads the opacity kept on the element's style, which is 1 unless a script set it. An element
    /// name missing from the UXML throws NullReferenceException.
    /// </summary>
    public float Opacity(string element) => menuDocument.rootVisualElement.Q<VisualElement>(element).style.opacity;

    /// <summary>
    /// Sends an input action to the player and the window, as PlayerInput sends it: "On" + the
    /// action's name with its value.
    /// </summary>
    public void Send(string action, object value)
    {
        // Each call wraps the value in a new InputValue, and every component on the object with a
        // method of that name receives it. A float of 0.5 or more counts as pressed, so Jump 1
        // presses and Jump 0 releases.
        player.SendMessage("On" + action, new InputValue(value));
        window.SendMessage("On" + action, new InputValue(value));
    }

    /// <summary>
    /// Runs the given seconds of frames at 60 a second.
    /// </summary>
    public void Wait(float seconds)
    {
        // Seconds are rounded to whole frames of 1/60 s. For example, 0.5 s gives 30 frames, while
        // anything up to 1/120 s rounds to 0 and runs no frame.
        for (int i = (int)MathF.Round(seconds * 60f); i > 0; i--)
        {
            Engine.Frame(1f / 60f);
        }
    }

    /// <summary>
    /// What a player would see, one line for each part of the scene.
    /// </summary>
    public string Status()
    {
        var lines = new List<string>
        {
            $"time {Time.time:F2}",
            $"skybox {RenderSettings.skybox?.name}, camera {cameras.FirstOrDefault(c => c.gameObject.activeSelf)?.gameObject.name}",
            $"fader {Opacity("fader"):F2}, logo {Opacity("logo"):F2}, credits {Opacity("credits"):F2}, play {Opacity("play-button"):F2}, play enabled {playButton.enabledSelf}",
            $"mainMenuVolume {Volume("mainMenuVolume"):F1} dB, gameplayVolume {Volume("gameplayVolume"):F1} dB",
            $"car speed {car.currentSpeed:F2}, playing: driveStart {driveStart.isPlaying}, driveStop {driveStop.isPlaying}, driveFx {driveFx.isPlaying}",
            $"pieces z: {string.Join(", ", pieces.Select(p => p.transform.position.z.ToString("F2")))}",
            $"player {player.transform.position}, grounded {playerController.IsPlayerGrounded}, moving {animator.GetBool("moving")}, jump {animator.GetBool("jump")}",
            $"character {character.transform.position}",
        };
        foreach (var trail in trails)
        {
            var widths = trail.widthCurve?.keys.Select(k => k.value.ToString("F2")) ?? Enumerable.Empty<string>();
            lines.Add($"trail: {trail.positionCount} points, widths {string.Join(" ", widths)}");
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// The active flag is set before the component is added, so the camera on an inactive object
    /// gets no Awake or Start until that object is activated.
    /// </summary>
    private static CinemachineCamera NewCamera(string name, bool active)
    {
        var cameraObject = new GameObject { name = name };
        cameraObject.SetActive(active);
        return cameraObject.AddComponent<CinemachineCamera>();
    }

    private static WorldPiece NewPiece(Transform parent, float z)
    {
        var piece = new GameObject { name = "WorldPiece" }.AddComponent<WorldPiece>();
        // SetParent only records the parent and does not move the piece; the position set next is
        // the world position.
        piece.transform.SetParent(parent);
        piece.transform.position = new Vector3(0f, 0f, z);
        return piece;
    }
}
