/*
 * Takes the editor's place: Register adds MainMenu, GameHub and Level1 to the engine as build
 * indices 0, 1 and 2, and the engine runs the matching builder when it loads that scene. Each
 * builder creates GameObjects, wires button listeners and fills the serialized fields its scripts
 * read. It then stores the main objects in the static properties, which are overwritten on every
 * build, so they always refer to the latest scene. Order matters inside a builder: Menu must be
 * set before SlotPanel binds its Back button, and Pause must exist before Player copies it into
 * the player scripts.
 */
using GUI;
using Levels;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The editor's part: the scenes in build order, each built in code with the objects and fields
/// that its scripts read. The last built scene's main objects are kept here for the host.
/// </summary>
public static class Scenes
{
  public static GUIPanelScript Menu { get; private set; }
  public static GamePauseScript Pause { get; private set; }
  public static ColorChangeHandler Player1 { get; private set; }
  public static ColorChangeHandler Player2 { get; private set; }
  public static Book Book { get; private set; }
  public static Level Level { get; private set; }

  public static readonly Color Red = new Color(1, 0, 0);
  public static readonly Color Yellow = new Color(1, 1, 0);
  public static readonly Color Blue = new Color(0, 0, 1);

  public static void Register()
  {
    // Registration order decides the build index, so MainMenu is 0, which Program loads first.
    Engine.AddScene("MainMenu", MainMenu);
    Engine.AddScene("GameHub", Hub);
    Engine.AddScene("Level1", Level1);
  }

  public static void MainMenu()
  {
    Menu = new GameObject("Menu").AddComponent<GUIPanelScript>();
    Menu.mainMenuPanel = new GameObject("MainMenuPanel");
    // Menu was assigned on the line above; SlotPanel binds its Back listener to that instance, so
    // the assignment must come first.
    Menu.newGamePanel = SlotPanel("NewGamePanel", false);
    Menu.loadGamePanel = SlotPanel("LoadGamePanel", true);
    Child<Button>(Menu.mainMenuPanel, "NewGame").onClick.AddListener(Menu.OpenNewGamePanel);
    Child<Button>(Menu.mainMenuPanel, "LoadGame").onClick.AddListener(Menu.OpenLoadGamePanel);
    Child<Button>(Menu.mainMenuPanel, "Quit").onClick.AddListener(Menu.QuitGame);
  }

  /// <summary>
  /// Each panel gets a Back button and three slots, Slot1 to Slot3, with Heading, Progress and
  /// Level texts and a Button whose Text child holds the caption; Program's ShowSlots reads exactly
  /// these.
  /// </summary>
  private static GameObject SlotPanel(string name, bool isLoadingScreen)
  {
    var loader = new GameObject(name).AddComponent<GameLoaderScript>();
    loader.isLoadingScreen = isLoadingScreen;
    Child<Button>(loader.gameObject, "Back").onClick.AddListener(Menu.OpenMainMenuPanel);
    for (var i = 1; i <= 3; i++)
    {
      var slot = Child<SaveSlotScript>(loader.gameObject, "Slot" + i);
      slot.slotHeading = Child<TextMeshProUGUI>(slot.gameObject, "Heading");
      slot.progress = Child<TextMeshProUGUI>(slot.gameObject, "Progress");
      slot.level = Child<TextMeshProUGUI>(slot.gameObject, "Level");
      slot.button = Child<Button>(slot.gameObject, "Button").gameObject;
      slot.buttonText = Child<TextMeshProUGUI>(slot.button, "Text");
      loader.slots.Add(slot);
    }
    return loader.gameObject;
  }

  public static void Hub()
  {
    // The hub has no Level, so its pause script gets null.
    PauseMenu(null);
    Players(new Vector3(-1, 0, 0), new Vector3(1, 0, 0));
    // The object initializer sets the tag before AddComponent attaches the script.
    Book = new GameObject("Book") { tag = Constants.Tag.Book }.AddComponent<Book>();
    Book.player1 = Player1.gameObject;
    Book.player2 = Player2.gameObject;
    Book.paperRenderer = Child<MeshRenderer>(Book.gameObject, "Paper");
    Book.materials.AddRange(new[] { new Material(new Color(1, 1, 1)), new Material(Red), new Material(new Color(1, 0.5f, 0)), new Material(new Color(0.5f, 0.5f, 0.5f)) });
    // One pedestal tagged Color per primary, added in the order red, yellow, blue, each with a
    // material of that colour.
    foreach (var color in new[] { Red, Yellow, Blue })
    {
      var pedestal = new GameObject("Pedestal") { tag = Constants.Tag.Color };
      pedestal.AddComponent<MeshRenderer>().material = new Material(color);
      Book.colorChangers.Add(pedestal);
    }
    // Portal1 stands at z = 10 and Portal2 at z = 20, each with a trigger collider and an overlay
    // that is not one-time-only.
    for (var level = 1; level <= 2; level++)
    {
      var portal = new GameObject("Portal" + level).AddComponent<Portal>();
      portal.transform.position = new Vector3(0, 0, 10 * level);
      portal.gameObject.AddComponent<BoxCollider>().isTrigger = true;
      portal.loadLevelNo = level;
      portal.overlay = Overlay("PortalOverlay" + level, "Level " + level + ": both players step in", false);
      Book.portals.Add(portal);
    }
    Book.newColorOverlay = Overlay("NewColorOverlay", "A new colour was found!", true);
  }

  public static void Level1()
  {
    // The Level is created before the pause menu so that Pause.level can point to it.
    Level = new GameObject("Level").AddComponent<Level>();
    PauseMenu(Level);
    // Both players start at the origin; the printed positions after the load show where the game's
    // scripts placed them.
    Players(Vector3.zero, Vector3.zero);
    Level.player1 = Player1.gameObject;
    Level.player2 = Player2.gameObject;
    Level.levelNumber = 1;
    Level.totalLevelCount = 4;
    Level.levelFinishedOverlay = Overlay("LevelFinishedOverlay", "Level complete!", true);
    // Checkpoints stand at z = 0, 10 and 20; Checkpoint2, for example, is at (0, 0, 20), with
    // spawns at (-1, 0, 20) and (1, 0, 20).
    for (var i = 0; i < 3; i++)
    {
      var checkpoint = new GameObject("Checkpoint" + i).AddComponent<Checkpoint>();
      checkpoint.transform.position = new Vector3(0, 0, 10 * i);
      checkpoint.gameObject.AddComponent<BoxCollider>().isTrigger = true;
      // Child<Transform> returns the Transform that every new GameObject already has, rather than
      // adding a second one.
      checkpoint.spawnPosition1 = Child<Transform>(checkpoint.gameObject, "Spawn1");
      // Spawn positions are set in world space because a child here does not follow its parent's
      // position.
      checkpoint.spawnPosition1.position = new Vector3(-1, 0, 10 * i);
      checkpoint.spawnPosition2 = Child<Transform>(checkpoint.gameObject, "Spawn2");
      checkpoint.spawnPosition2.position = new Vector3(1, 0, 10 * i);
      Level.checkpoints.Add(checkpoint);
    }
  }

  public static GamePauseScript PauseMenu(Level level)
  {
    Pause = new GameObject("Pause").AddComponent<GamePauseScript>();
    Pause.level = level;
    Pause.pauseMenu = new GameObject("PauseMenu");
    // The menu starts hidden, which also makes its child buttons inactive in the hierarchy until
    // it is shown.
    Pause.pauseMenu.SetActive(false);
    Child<Button>(Pause.pauseMenu, "Resume").onClick.AddListener(Pause.Unpause);
    Child<Button>(Pause.pauseMenu, "MainMenu").onClick.AddListener(Pause.GoToMainMenu);
    Pause.checkpointButton = Child<Button>(Pause.pauseMenu, "Restart");
    Pause.checkpointButton.onClick.AddListener(Pause.RestartFromCheckpoint);
    return Pause;
  }

  private static void Players(Vector3 position1, Vector3 position2)
  {
    // The prefixes produce axis names such as "KBVertical" and "PadVertical", which Program sets
    // through WalkInto.
    Player1 = Player("Player1", "KB", position1);
    Player2 = Player("Player2", "Pad", position2);
  }

  /// <summary>
  /// A player as its prefab has it, with a camera that follows it; every axis name starts with
  /// the player's prefix.
  /// </summary>
  public static ColorChangeHandler Player(string name, string axisPrefix, Vector3 position)
  {
    var go = new GameObject(name) { tag = Constants.Tag.Player };
    go.transform.position = position;
    go.AddComponent<Rigidbody>();
    go.AddComponent<BoxCollider>();
    go.AddComponent<Animator>();
    // The same material instance goes on the body and into transparentMaterial.
    var transparent = new Material(new Color(1, 1, 1, 0.3f));
    Child<SkinnedMeshRenderer>(go, "Body").material = transparent;
    var movement = go.AddComponent<Movement>();
    var jumping = go.AddComponent<Jumping>();
    var colors = go.AddComponent<ColorChangeHandler>();
    var collisions = go.AddComponent<CollisionHandler>();
    // Each builder calls PauseMenu before Players, so this copies the current scene's pause
    // script.
    movement.pauseScript = jumping.pauseScript = colors.pauseScript = Pause;
    movement.horizontalMovementAxis = axisPrefix + "Horizontal";
    movement.verticalMovementAxis = axisPrefix + "Vertical";
    jumping.jumpButtonAxis = axisPrefix + "Jump";
    colors.useButtonAxis = axisPrefix + "Use";
    colors.removeButtonAxis = axisPrefix + "Remove";
    colors.jumpingScript = collisions.jumpingScript = jumping;
    colors.movementScript = movement;
    colors.transparentMaterial = transparent;
    collisions.cchScript = colors;
    // Each combination prefab carries three materials, in the order first colour, second colour,
    // mixed colour; red and yellow, for example, mix to (1, 0.5, 0).
    foreach (var (first, second, mixed) in new[] { (Red, Yellow, new Color(1, 0.5f, 0)), (Yellow, Blue, new Color(0, 1, 0)), (Red, Blue, new Color(0.5f, 0, 1)) })
      colors.colorCombinations.Add(Asset<MeshRenderer>("Combination", "Untagged", first, second, mixed).gameObject);
    var paint = Asset<ExtractedPaint>("ExtractedPaint", Constants.Tag.ExtractedPaint, new Color(1, 1, 1));
    paint.gameObject.AddComponent<Rigidbody>();
    paint.gameObject.AddComponent<Collider>();
    // paintPrefab is set by reflection because it may be a private [SerializeField] field;
    // SetField throws if no public or serialized field has that name.
    Engine.SetField(colors, "paintPrefab", paint);

    var camera = new GameObject(name + "Camera").AddComponent<CameraMovement>();
    // The camera sits 3 up and 6 behind the player's start, so Player1 in the hub gets (-1, 3,
    // -6).
    camera.transform.position = position + new Vector3(0, 3, -6);
    camera.playerTransform = go.transform;
    camera.horizontalCameraAxis = axisPrefix + "HorizontalCamera";
    camera.verticalCameraAxis = axisPrefix + "VerticalCamera";
    movement.cameraTransform = camera.transform;
    return colors;
  }

  /// <summary>
  /// A hidden overlay: a backdrop with its text in a child.
  /// </summary>
  public static Overlay Overlay(string name, string text, bool oneTimeOnly)
  {
    var go = new GameObject(name);
    // Both the backdrop and the label start disabled, so the overlay is hidden until its script
    // enables them.
    go.AddComponent<Image>().enabled = false;
    var overlay = go.AddComponent<Overlay>();
    overlay.oneTimeOnly = oneTimeOnly;
    var label = Child<TextMeshProUGUI>(go, "Text");
    label.text = text;
    label.enabled = false;
    return overlay;
  }

  /// <summary>
  /// A prefab with a renderer of the given colours and the component T.
  /// </summary>
  private static T Asset<T>(string name, string tag, params Color[] colors) where T : Component, new()
  {
    // The prefab is taken out of the scene's object list; its scripts get no Awake until
    // Instantiate copies them.
    var prefab = Engine.Asset(name);
    prefab.tag = tag;
    prefab.AddComponent<MeshRenderer>().materials = System.Array.ConvertAll(colors, c => new Material(c));
    // A component of type T that is already present is reused: Asset<MeshRenderer> returns the
    // renderer added on the line above instead of adding a second one.
    return prefab.GetComponent<T>() ?? prefab.AddComponent<T>();
  }

  public static T Child<T>(GameObject parent, string name) where T : Component, new()
  {
    var go = new GameObject(name);
    go.transform.parent = parent.transform;
    return go.GetComponent<T>() ?? go.AddComponent<T>();
  }
}
