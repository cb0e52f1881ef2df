/*
 * Builds the whole game scene in code and keeps the objects that Host drives and reads. Build
 * first clears the runner and sets the package identifier. It then fills an inactive root with
 * script components and wires their fields, and activates the root only at the end, so Awake
 * methods see every field already set. Templates sit under a separate inactive prefabs object and
 * stay inert. Make, Add and Collider are the helpers for each child: they set its parent, its
 * position relative to that parent and, for Collider, a layer and a square collider.
 */
using System.Collections.Generic;
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built as the engine would load it: the real scripts on their objects, every
/// field that a script reads set as the inspector would, then activated so each Awake runs.
/// </summary>
public class Scene
{
    /// <summary>
    /// The default identifier is also the one security.appIdentifier always receives, whatever
    /// identifier Build is given.
    /// </summary>
    public const string PackageId = "com.example.carmerge";
    /// <summary>
    /// Used as bit positions for InputManager's layer masks.
    /// </summary>
    public const int GridLayer = 8, BackgroundLayer = 9, TargetLayer = 10;

    public GameObject scripts;
    public GameObject arrows;
    public GameObject trash;
    public GameObject speedButton;
    public GameObject rewardButton;
    public GameObject levelPopup;
    public GameObject newCarPopup;
    /// <summary>
    /// Held in unlock order, not row order; the same list becomes GameManager.gridItems.
    /// </summary>
    public List<GridItem> slots = new List<GridItem>();
    /// <summary>
    /// Host subtracts this camera position when it turns a world point into a mouse position.
    /// </summary>
    public Transform camera;

    /// <summary>
    /// Local to the road object, which sits at the origin; the spline closes the loop from the last
    /// point back to the first.
    /// </summary>
    static readonly Vector3[] roadPoints =
    {
        new Vector3(2.114799f, -1.5f), new Vector3(2.114799f, 0.2350065f), new Vector3(2.114799f, 4.4f),
        new Vector3(2.5f, 5.2f), new Vector3(5.4f, 5.2f), new Vector3(5.8f, 4.4f), new Vector3(5.8f, 0.2f),
        new Vector3(5.8f, -3.2f), new Vector3(5.4f, -4f), new Vector3(2.5f, -4f)
    };

    /// <summary>Clears any old scene, then builds and activates a new one for a build with that package id.</summary>
    public static Scene Build(string identifier = PackageId)
    {
        // Clearing first keeps objects from an earlier Build out of the new scene.
        FrameRunner.ClearScene();
        // Set before activation, so any Awake that reads Application.identifier sees the chosen
        // value.
        Application.identifier = identifier;
        var scene = new Scene();
        GameObject root = new GameObject("scene");
        // Any Awake run before the wiring below would find its fields still null.
        root.SetActive(false);
        GameObject prefabs = new GameObject("prefabs");
        // Kept outside root, so activating root at the end leaves every template inactive.
        prefabs.SetActive(false);
        scene.camera = Make("main camera", root, 0, 0, -10).AddComponent<Camera>().transform;

        scene.scripts = Make("scripts", root);
        GameManager game = scene.scripts.AddComponent<GameManager>();
        scene.scripts.AddComponent<FormulaManager>();
        InputManager input = scene.scripts.AddComponent<InputManager>();
        IdleCarManager idleCars = scene.scripts.AddComponent<IdleCarManager>();
        scene.scripts.AddComponent<AnalyticsController>();
        scene.scripts.AddComponent<FacebookManager>();
        RateUs rateUs = scene.scripts.AddComponent<RateUs>();
        SecurityManager security = Make("security", root).AddComponent<SecurityManager>();
        security.scriptsGameObject = scene.scripts;
        // Fixed to PackageId, so running with --id makes Application.identifier and appIdentifier
        // differ.
        security.appIdentifier = PackageId;

        Collider("background", root, 0, 0, 10, BackgroundLayer, 20);
        scene.arrows = Collider("arrows", root, 1.35f, 0.5f, 0, TargetLayer, 0.8f);
        scene.arrows.tag = "arrows";
        scene.trash = Collider("trash", root, -1.5f, -3.6f, 0, TargetLayer, 0.8f);
        scene.trash.tag = "trash";
        input.arrows = scene.arrows.transform;
        input.trash = scene.trash.transform;
        // Bits 8 and 10 give a grid mask of 256 + 1024 = 1280, and bits 9 and 10 give a background
        // mask of 512 + 1024 = 1536; the target layer is in both masks.
        input.gridItemLayer = (1 << GridLayer) | (1 << TargetLayer);
        input.bgLayer = (1 << BackgroundLayer) | (1 << TargetLayer);

        // Five rows of four slots; unlocking n slots opens gridItems 0..n-1 in this order.
        GridManager grid = Make("grid", root, -1.5f, 0).AddComponent<GridManager>();
        grid.rows = new List<Row>();
        var rowSlots = new GridItem[5, 4];
        for (int r = 0; r < 5; r++)
        {
            Row row = Make("row " + r, grid.gameObject).AddComponent<Row>();
            row.rowItems = new List<Transform>();
            grid.rows.Add(row);
            for (int i = 0; i < 4; i++)
            {
                // Each slot gets a 0.8 by 0.8 box collider on the grid layer.
                GridItem slot = Collider("slot", row.gameObject, 0, 0, 0, GridLayer, 0.8f).AddComponent<GridItem>();
                slot.gameObject.AddComponent<Animation>();
                slot.carInfo = new CarInfo();
                slot.onParkRenderer = Make("park", slot.gameObject).AddComponent<SpriteRenderer>();
                slot.onRaoadRenderer = Make("road", slot.gameObject).AddComponent<SpriteRenderer>();
                slot.bgRenderer = Make("bg", slot.gameObject).AddComponent<SpriteRenderer>();
                slot.selectionRenderer = Make("selection", slot.gameObject);
                slot.back = Make("back", slot.gameObject);
                row.rowItems.Add(slot.transform);
                rowSlots[r, i] = slot;
            }
        }
        for (int k = 0; k < 20; k++)
        {
            // Slots 0 to 9 fill the first two columns row by row, then 10 to 14 take column 2 and
            // 15 to 19 column 3; for example, k = 7 gives row 3, column 1, and k = 12 gives row 2,
            // column 2.
            scene.slots.Add(k < 10 ? rowSlots[k / 2, k % 2] : k < 15 ? rowSlots[k - 10, 2] : rowSlots[k - 15, 3]);
        }
        game.gridItems = scene.slots;

        GameObject road = Make("road", root);
        var points = new SplinePoint[roadPoints.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = new SplinePoint(roadPoints[i]);
        }
        // The points are copied in, so a later change to the points array does not move the road.
        road.AddComponent<SplineComputer>().SetPoints(points);
        road.AddComponent<NewPathManager>();
        // The follower template holds a child road car with the sprite renderer and the IdleCar
        // script.
        idleCars.followerPrefab = Make("car follower", prefabs);
        idleCars.followerPrefab.AddComponent<SplineFollower>();
        GameObject roadCar = Make("road car", idleCars.followerPrefab);
        roadCar.AddComponent<SpriteRenderer>();
        roadCar.AddComponent<IdleCar>();

        // Four waypoints mark the corners of a 6 by 6 square around the test path.
        PathManager path = Make("test path", root).AddComponent<PathManager>();
        Make("waypoint", path.gameObject, -3, 3);
        Make("waypoint", path.gameObject, 3, 3);
        Make("waypoint", path.gameObject, 3, -3);
        Make("waypoint", path.gameObject, -3, -3);
        // Copies of this template are what Host's screen lists as the test car.
        path.testCar = Make("test car", prefabs, -3, 0);
        path.testCar.AddComponent<SpriteRenderer>();

        GameObject canvas = Make("canvas", root);
        UIManager ui = canvas.AddComponent<UIManager>();
        ui.carSprites = new List<CarSprites>();
        for (int i = 1; i <= 20; i++)
        {
            // Sprites are named "car 1" to "car 20", with the same name on and off the road; Host
            // prints these names.
            ui.carSprites.Add(new CarSprites { spriteOnPark = new Sprite { name = "car " + i }, spriteOnRoad = new Sprite { name = "car " + i } });
        }
        ui.newBasicCarBuyImage = Add<Image>("buy button", canvas, 0, -4.6f);
        ui.newBasicCarBuyText = Add<Text>("price", ui.newBasicCarBuyImage.gameObject);
        ui.moneyText = Add<Text>("money", canvas);
        ui.perRoundEarningText = Add<Text>("earning", canvas);
        ui.onRoadText = Add<Text>("on road", canvas);
        ui.onRoadAllowedText = Add<Text>("road room", canvas);
        ui.levelValueText = Add<Text>("level", canvas);
        ui.levelProgressBarImage = Add<Image>("level bar", canvas);
        // Host's Shade compares a button colour with enableColor to print "enabled" or "greyed".
        ui.disableColor = new Color(0.5f, 0.5f, 0.5f);
        ui.enableColor = Color.white;
        ui.goldParticles = new List<ParticleSystem> { Add<ParticleSystem>("gold", canvas), Add<ParticleSystem>("gold", canvas) };

        scene.levelPopup = Make("level popup", canvas);
        ui.newLevelTxt = Add<Text>("level text", scene.levelPopup);
        ui.pistImageInNewLevelPanel = Add<Image>("road room", scene.levelPopup);
        ui.parkImageInNewLevelPanel = Add<Image>("new slot", scene.levelPopup);
        // The popups are hidden only after their children are added, so both start closed.
        scene.levelPopup.SetActive(false);
        scene.newCarPopup = Make("new car popup", canvas);
        ui.newCar = Add<Image>("new car", scene.newCarPopup);
        scene.newCarPopup.SetActive(false);

        ui.rewardPanel = Make("reward panel", canvas);
        ui.rewardText = Add<Text>("reward", ui.rewardPanel);
        ui.collectButton = Add<Button>("collect", ui.rewardPanel);
        // The scene keeps the collect 2x button's object, which both Host and the ad controller
        // use.
        scene.rewardButton = Add<Button>("collect 2x", ui.rewardPanel).gameObject;
        ui.rewardPanel.SetActive(false);

        ui.buyCarOpenButton = Make("shop button", canvas);
        // The shop button starts hidden, so the shop command does nothing until something shows
        // the button.
        ui.buyCarOpenButton.SetActive(false);
        ui.buyCarPanel = Make("shop", canvas);
        ui.carBuyCurrentGoldText = Add<Text>("money", ui.buyCarPanel);
        ui.buyItemGridParent = Make("items", ui.buyCarPanel).transform;
        ui.buyCarPanel.SetActive(false);
        BuyItem item = Make("shop item", prefabs).AddComponent<BuyItem>();
        item.buyBtnImage = Add<Image>("buy", item.gameObject);
        // The price text is a child of the buy image, and Host treats an empty price as a locked
        // item.
        item.coinCountTxt = Add<Text>("price", item.buyBtnImage.gameObject);
        item.carImgBig = Add<Image>("car", item.gameObject);
        item.freeBuyImage = Add<Image>("free", item.gameObject);
        ui.buyItemPrefab = item.gameObject;

        ui.konfeti = Add<ParticleSystem>("konfeti", canvas);
        ui.starParticle = Add<ParticleSystem>("star", canvas);
        ui.starParticleMove = Add<ParticleSystem>("moving star", canvas);
        ui.starParticleEndPos = ui.levelProgressBarImage.transform;
        ui.titleGo = Make("title", canvas);
        ui.timerGo = Make("timer", canvas);
        ui.timerTxt = Add<Text>("time", ui.timerGo);
        // The timer starts hidden, and Host shows the 2x speed line only while it is active.
        ui.timerGo.SetActive(false);
        scene.speedButton = Make("speed button", canvas);
        ui.speed2XImage = scene.speedButton.AddComponent<Image>();
        ui.trashImage = scene.trash;
        ui.arrowGameObject = scene.arrows;
        // Placed at the buy button's spot.
        ui.firstStep_FingerImage = Add<Image>("finger", canvas, 0, -4.6f);
        ui.firstStep_FingerImage.gameObject.SetActive(false);
        // These are the same slots 0 and 1 that Host's Near measures against.
        ui.firstGridTransformFortutorial = scene.slots[0].transform;
        ui.secondGridTransformFortutorial = scene.slots[1].transform;

        adController ads = scene.scripts.AddComponent<adController>();
        ads.speedButton = scene.speedButton;
        // These are the button objects that Host's speed and collect 2x commands check for
        // visibility.
        ads.rewardButton = scene.rewardButton;

        rateUs.RateUsPanel = Make("rate panel", canvas);
        rateUs.androidPopUp = Make("android", rateUs.RateUsPanel);
        rateUs.androidTitle = Add<Text>("title", rateUs.androidPopUp);
        rateUs.androidBody = Add<Text>("body", rateUs.androidPopUp);
        rateUs.androidYes = Add<Text>("yes", rateUs.androidPopUp);
        rateUs.androidNo = Add<Text>("no", rateUs.androidPopUp);
        rateUs.androidLater = Add<Text>("later", rateUs.androidPopUp);
        rateUs.iosPopUp = Make("ios", rateUs.RateUsPanel);
        rateUs.iosTitle = Add<Text>("title", rateUs.iosPopUp);
        rateUs.iosBody = Add<Text>("body", rateUs.iosPopUp);
        rateUs.iosYes = Add<Text>("yes", rateUs.iosPopUp);
        rateUs.iosNo = Add<Text>("no", rateUs.iosPopUp);
        rateUs.iosLater = Add<Text>("later", rateUs.iosPopUp);
        rateUs.androidPopUp.SetActive(false);
        rateUs.iosPopUp.SetActive(false);
        // The panel and both popups start hidden; Host's rate command presses only the Android
        // popup.
        rateUs.RateUsPanel.SetActive(false);

        // Activation comes last: it runs Awake for every script under root, with all fields set.
        root.SetActive(true);
        return scene;
    }

    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject gameObject = new GameObject(name);
        // The parent is set before the position, so x, y and z are relative to the parent.
        gameObject.transform.SetParent(parent.transform);
        gameObject.transform.localPosition = new Vector3(x, y, z);
        return gameObject;
    }

    static T Add<T>(string name, GameObject parent, float x = 0, float y = 0) where T : Component, new()
    {
        return Make(name, parent, x, y).AddComponent<T>();
    }

    static GameObject Collider(string name, GameObject parent, float x, float y, float z, int layer, float size)
    {
        GameObject gameObject = Make(name, parent, x, y, z);
        gameObject.layer = layer;
        // Each side of the box collider is size units long.
        gameObject.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        gameObject.AddComponent<SpriteRenderer>();
        return gameObject;
    }
}
