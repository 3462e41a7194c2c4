/*
 * Builds the city and test scenes out of GameObjects and components, turns a player's text command
 * into input or a button call, and prints the visible state as text. Register puts the City and
 * Test builders into Engine.scenes under the names that Program and the tests load. City wires a
 * CitySceneManager to a UI filled by reflection over GameButtonController's public fields, three
 * cars and three pools of Stuff. Command changes Input, a toggle or calls a button, then ends with
 * one Engine.Frame unless it is a wait or throws. Describe reads the same reflected fields back,
 * so a field added to GameButtonController shows up in both the built UI and the printout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Unity's part of the game: builds the scenes that the editor would hold (objects, components,
// inspector values), hands on the player's clicks, taps, keys and swipes, and tells what is shown.
// Public, so that the tests play the same scenes.
public static class Scenes
{
    /// <summary>
    /// Lane is the x distance between lane centres, so lanes -1, 0 and 1 sit at x -20, 0 and 20;
    /// BlockLength is both the z step between the first blocks and CitySceneManager.blockLength, so
    /// spawned blocks keep the same spacing.
    /// </summary>
    public const float Lane = 20, BlockLength = 100;
    /// <summary>
    /// Filled by Sound while City builds, then copied into CitySceneManager.sounds so one setting
    /// mutes every effect; music is made without Sound, so it stays out and follows its own
    /// setting.
    /// </summary>
    static readonly List<AudioSource> sounds = new List<AudioSource>();
    /// <summary>
    /// Read once; Ui fills these fields by name and type and Describe reads them back, so neither
    /// needs a list kept in step with GameButtonController.
    /// </summary>
    static readonly FieldInfo[] uiFields = typeof(GameButtonController).GetFields();

    public static void Register()
    {
        Engine.scenes["CityScene"] = City;
        Engine.scenes["TestScene"] = Test;
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float z = 0, string tag = "Untagged")
    {
        GameObject o = new GameObject(name) { tag = tag };
        if (parent != null)
        {
            // Parenting comes before localPosition, so x and z are relative to the parent: the
            // coin made at z 10 inside a group at z 30 ends at world z 40; with no parent they are
            // world coordinates.
            o.transform.SetParent(parent);
        }
        o.transform.localPosition = new Vector3(x, 0, z);
        return o;
    }

    static GameObject Box(GameObject o, float width, float length, bool trigger)
    {
        Collider box = o.AddComponent<Collider>();
        // Width runs across x, length along z, and the height is fixed at 4.
        box.size = new Vector3(width, 4, length);
        box.isTrigger = trigger;
        return o;
    }

    static AudioSource Sound(GameObject o)
    {
        AudioSource sound = o.AddComponent<AudioSource>();
        sounds.Add(sound);
        return sound;
    }

    public static void City()
    {
        // The list is static, so without this a reloaded scene would hand the manager the previous
        // scene's sources as well.
        sounds.Clear();
        CameraFollowScript follow = Make("Camera").AddComponent<CameraFollowScript>();
        BendController bend = Make("Bend").AddComponent<BendController>();
        bend.CurveOrigin = follow.transform;
        // The field is non-public, so it is set through reflection; the name must match exactly,
        // or GetField returns null and SetValue throws a NullReferenceException while the scene
        // builds.
        typeof(BendController).GetField("x", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bend, -5.5f);
        Make("Ads", tag: Names.AdsManager).AddComponent<GoogleAdsManager>();
        Make("Store").AddComponent<IAPManagerScript>();
        CitySceneManager manager = Make("CitySceneManager").AddComponent<CitySceneManager>();
        manager.buttonController = Ui();
        manager.cameraFollow = follow;
        // Car index equals the car number used by CitySceneManager's carNo and by CarCost.
        manager.cars = Enumerable.Range(0, 3).Select(Car).ToArray();
        // Blocks stand at z 100, 200, 300 and 400 (BlockLength * (i + 1)), each a trigger 3 * Lane
        // = 60 wide; Pool leaves the first three active, so the fourth waits until SpawnBlock
        // places it.
        manager.blocks = Pool(4, 3, i => Box(Make("Block", z: BlockLength * (i + 1), tag: "Block"), 3 * Lane, 2, true).AddComponent<Stuff>());
        // Three traffic groups and three coin groups, one of each on the road at the start.
        manager.obstacles = Pool(3, 1, Traffic);
        manager.collectables = Pool(3, 1, Coins);
        manager.blockLength = BlockLength;
        manager.music = Make("Music").AddComponent<AudioSource>();
        manager.music.Play();
        // Taken last, after Ui and every Car have added their sources through Sound.
        manager.sounds = sounds.ToArray();
    }

    // the first ones are on the road, the others wait in the pool
    static Stuff[] Pool(int count, int onRoad, Func<int, Stuff> make)
    {
        Stuff[] pool = Enumerable.Range(0, count).Select(make).ToArray();
        // With onRoad at or above count, Skip yields nothing and every item stays active.
        foreach (Stuff item in pool.Skip(onRoad))
        {
            item.gameObject.SetActive(false);
        }
        return pool;
    }

    static GameButtonController Ui()
    {
        GameObject canvas = Make("Canvas");
        GameButtonController ui = canvas.AddComponent<GameButtonController>();
        // Made with Sound, so the sound setting mutes the button tap along with the car sounds.
        ui.buttomTap = Sound(canvas);
        // Every public GameObject field except player becomes a canvas child named after its
        // field; player is filled later by CitySceneManager.ShowCar with the chosen car.
        foreach (FieldInfo f in uiFields.Where(f => f.FieldType == typeof(GameObject) && f.Name != "player"))
        {
            f.SetValue(ui, Make(f.Name, canvas.transform));
        }
        // Reparented under their panel so they count as shown only while that panel is active,
        // because Describe checks activeInHierarchy.
        ui.highScore.transform.SetParent(ui.GameOverScreen.transform);
        ui.highScoreCoin.transform.SetParent(ui.GameOverScreen.transform);
        ui.IAPScrollGameObject.transform.SetParent(ui.IAPMenu.transform);
        ui.IAPScrollGameObject.AddComponent<Scrollbar>();
        ui.img = ui.FadeImage.AddComponent<Image>();
        ui.colorSwatch = Enumerable.Range(0, 3).Select(i => Make("Swatch " + i, ui.Menu.transform)).ToArray();
        // Indexed by car number: cars 0 and 1 cost no coins and car 2 costs 500.
        ui.CarCost = new[] { 0, 0, 500 };
        ui.soundOff = Make("soundOff", ui.Settings.transform).AddComponent<Toggle>();
        // Toggle calls onValueChanged only when isOn really changes, so one flip in Command calls
        // toggelSound once; the new value itself is ignored.
        ui.soundOff.onValueChanged = on => ui.toggelSound();
        ui.musicoff = Make("musicoff", ui.Settings.transform).AddComponent<Toggle>();
        ui.musicoff.onValueChanged = on => ui.toggelMusic();
        // Every public Text field needs an entry here: the loop below looks each up by field name,
        // and a missing one throws KeyNotFoundException while the scene builds.
        Dictionary<string, GameObject> panelOf = new Dictionary<string, GameObject>
        {
            ["TotalCointText"] = ui.Menu, ["carCost"] = ui.Menu, ["StoreTotalCointText"] = ui.IAPMenu,
            ["CointText"] = ui.GamePlay, ["distanceText"] = ui.GamePlay, ["magnetText"] = ui.GamePlay, ["powerUpText"] = ui.GamePlay,
            ["CointTextGameOver"] = ui.GameOverScreen, ["distanceTextGameOver"] = ui.GameOverScreen,
            ["GeneralNotificationText"] = ui.GeneralNotification,
        };
        foreach (FieldInfo f in uiFields.Where(f => f.FieldType == typeof(Text)))
        {
            f.SetValue(ui, Make(f.Name, panelOf[f.Name].transform).AddComponent<Text>());
        }
        return ui;
    }

    static GameObject Car(int no)
    {
        GameObject car = Box(Make("Car " + no, tag: "Player"), 2, 4, false);
        car.AddComponent<Rigidbody>();
        CarControllerScript control = car.AddComponent<CarControllerScript>();
        control.maxVelocity = 100;
        control.maxYRotation = 30;
        control.frontLeftWheel = Make("FrontLeftWheel", car.transform).transform;
        control.frontRightWheel = Make("FrontRightWheel", car.transform).transform;
        control.rearLeftWheel = Make("RearLeftWheel", car.transform).transform;
        control.rearRightWheel = Make("RearRightWheel", car.transform).transform;
        control.anim = car.AddComponent<Animator>();
        control.crash = Sound(car);
        control.powerUpAudio = Sound(car);
        control.QuadLight1 = Make("QuadLight", car.transform);
        control.Trail = new[] { Make("Trail", car.transform), Make("Trail", car.transform) };
        control.body = Make("Body", car.transform);
        // Starts white; Describe and the tests read the colour from materials[0].
        control.body.AddComponent<Renderer>().materials = new[] { new Material { color = new Color(1, 1, 1, 1) } };
        control.body.AddComponent<ChangeMaterialColorScript>();
        BlockDetectionScript detection = car.AddComponent<BlockDetectionScript>();
        detection.star = car.AddComponent<ParticleSystem>();
        detection.cointext = car.AddComponent<ParticleSystem>();
        detection.glow = car.AddComponent<ParticleSystem>();
        detection.coin = Sound(car);
        detection.PowerUp = Make("MagnetField", car.transform);
        PlayerCameraPositionScript view = car.AddComponent<PlayerCameraPositionScript>();
        view.initialcameraPosition = new Vector3(-4, -2, -8);
        view.initialAngle = new Vector3(10, 210, 0);
        view.finalCameraPosition = new Vector3(0, -3, 8);
        view.finalAngle = new Vector3(15, 0, 0);
        return car;
    }

    // a moving group of cars on two of the three lanes
    static Stuff Traffic(int no)
    {
        GameObject group = Box(Make("Traffic " + no, z: 250, tag: "Obstacle"), 3 * Lane, 60, true);
        group.AddComponent<Rigidbody>();
        group.AddComponent<moveObsticleScript>();
        // lane != 1 - no leaves one lane free per group: group 0 skips lane 1 (cars at x -20 and
        // 0), group 1 skips lane 0, group 2 skips lane -1.
        foreach (int lane in new[] { -1, 0, 1 }.Where(lane => lane != 1 - no))
        {
            Box(Make("Car", group.transform, lane * Lane, tag: "Car"), 2, 4, false).AddComponent<AiCoinDetectionScript>();
        }
        Box(Make("ObsPooler", group.transform, z: 10, tag: "ObsPooler"), 3 * Lane, 2, true);
        return group.AddComponent<Obstacle>();
    }

    // three coins, a magnet and a power-up down the middle lane
    static Stuff Coins(int no)
    {
        // With the group at z 30, the coins stand at world z 30, 40 and 50, the magnet at 60, the
        // power-up at 70 and the pooler at 80, all in the middle lane.
        GameObject group = Make("Coins " + no, z: 30);
        for (int i = 0; i < 3; i++)
        {
            GameObject coin = Collectable("coin", group, 0, 10 * i);
            coin.AddComponent<CoinPullScript>();
            // The puller is 2 * Lane + 10 = 50 wide, reaching 25 to each side and so past the
            // neighbouring lane centres at x ±20.
            Box(Make("CoinPuller", coin.transform, tag: "CoinPuller"), 2 * Lane + 10, 30, true);
        }
        Collectable("magnet", group, 0, 30);
        Collectable("powerUp", group, 0, 40);
        Box(Make("CollPooler", group.transform, z: 50, tag: "CollPooler"), 3 * Lane, 2, true);
        return group.AddComponent<Collectables>();
    }

    static GameObject Collectable(string tag, GameObject group, float x, float z)
    {
        GameObject item = Box(Make(tag, group.transform, x, z, tag), 2, 2, true);
        // The first child of each collectable, so GetChild(0) on a coin returns it.
        Make("Look", item.transform);
        return item;
    }

    public static void Test()
    {
        GameObject car = Make("WheelCar");
        car.AddComponent<Rigidbody>();
        CarController control = car.AddComponent<CarController>();
        control.maxMotorTorque = 1;
        control.maxSteeringAngle = 30;
        // Front axle first: Describe and the tests read axleInfos[0] for steering and axleInfos[1]
        // for motor torque.
        control.axleInfos = new List<AxleInfo> { Axle(car, 1.5f, true), Axle(car, -1.5f, false) };
        GameObject test = Make("TestCar", x: 10);
        test.AddComponent<Rigidbody>();
        test.AddComponent<CarControllerTestScript>();
    }

    /// <summary>
    /// The front axle steers and the rear one drives; wheels sit at x ±1, while the Look transforms
    /// stay at the car's origin.
    /// </summary>
    static AxleInfo Axle(GameObject car, float z, bool front) => new AxleInfo
    {
        steering = front,
        motor = !front,
        leftWheel = Make("LeftWheel", car.transform, -1, z).AddComponent<WheelCollider>(),
        rightWheel = Make("RightWheel", car.transform, 1, z).AddComponent<WheelCollider>(),
        leftWheelTrans = Make("LeftWheelLook", car.transform).transform,
        rightWheelTrans = Make("RightWheelLook", car.transform).transform,
    };

    // one command from the player: a button (a GameButtonController method, with its number),
    // "swipe left|right|up|down", "key left|right", "axis NAME VALUE", "toggle sound|music", "wait SECONDS"
    public static void Command(string line)
    {
        // Repeated spaces are dropped; an empty line leaves no words, so words[0] throws
        // IndexOutOfRangeException, which Program prints as an error.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Null in TestScene, so there only wait, swipe, key and axis commands work.
        GameButtonController ui = Object.FindObjectOfType<GameButtonController>();
        switch (words[0])
        {
            case "wait":
                // Invariant culture makes "1.5" parse the same under any locale; the early return
                // skips the frame at the end.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "swipe":
                // Every swipe starts at (500, 500) and ends 200 pixels away in its direction; any
                // other word throws FormatException before the touches change.
                Vector2 end = words[1] == "left" ? new Vector2(300, 500) : words[1] == "right" ? new Vector2(700, 500)
                    : words[1] == "up" ? new Vector2(500, 700) : words[1] == "down" ? new Vector2(500, 300) : throw new FormatException();
                Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(500, 500) } };
                // The Began touch gets a frame of its own, so the Ended touch is seen in the frame
                // at the end of Command.
                Engine.Frame();
                Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = end } };
                break;
            case "key":
                Input.keysReleased.Add(words[1]);
                break;
            case "axis":
                // The value stays set for later commands until something replaces it.
                Input.axes[words[1]] = float.Parse(words[2], CultureInfo.InvariantCulture);
                break;
            case "toggle":
                Toggle toggle = words[1] == "sound" ? ui.soundOff : ui.musicoff;
                toggle.isOn = !toggle.isOn;
                break;
            default:
                // Looked up by exact public name, and the remaining words become int arguments, so
                // "BuyMagnets 5" calls BuyMagnets(5); DoNotWrapExceptions lets the method's own
                // exception reach Program unwrapped instead of as a TargetInvocationException.
                MethodInfo button = typeof(GameButtonController).GetMethod(words[0]) ?? throw new MissingMethodException(words[0]);
                button.Invoke(ui, BindingFlags.DoNotWrapExceptions, null, words.Skip(1).Select(w => (object)int.Parse(w)).ToArray(), null);
                break;
        }
        Engine.Frame();
    }

    // what the player sees: the panels and texts showing, the chosen car, the road
    public static string Describe()
    {
        StringBuilder s = new StringBuilder($"-- {SceneManager.GetActiveScene().name} at {Time.time:F2} s\n");
        GameButtonController ui = Object.FindObjectOfType<GameButtonController>();
        CitySceneManager city = Object.FindObjectOfType<CitySceneManager>();
        if (ui != null && city != null)
        {
            // activeInHierarchy leaves out objects whose panel is hidden; player is skipped since
            // it holds the car.
            s.Append("showing: ").AppendJoin(", ", uiFields.Where(f => f.GetValue(ui) is GameObject o && o != ui.player && o.activeInHierarchy).Select(f => f.Name)).Append('\n');
            foreach (FieldInfo f in uiFields.Where(f => f.GetValue(ui) is Component c && c.gameObject.activeInHierarchy))
            {
                // Only Text and Toggle give a value; other components, such as Image or
                // AudioSource, give null and add nothing.
                object shown = f.GetValue(ui) is Text text ? text.text : f.GetValue(ui) is Toggle toggle ? toggle.isOn : null;
                s.Append(shown == null ? "" : $"{f.Name}: {shown}\n");
            }
            s.Append(ui.IAPMenu.activeSelf ? $"store scrolled to {ui.IAPScrollGameObject.GetComponent<Scrollbar>().value}\n" : "");
            CarControllerScript car = ui.player.GetComponent<CarControllerScript>();
            Vector3 at = car.transform.position;
            // Lane is x / Lane rounded, so x 20 shows lane 1 and x 12, partway across, also shows
            // 1; the swatch index is -1 when none is active.
            s.Append($"{car.gameObject.name} (swatch {Array.FindIndex(ui.colorSwatch, o => o.activeSelf)}): lane {Math.Round(at.x / Lane)}, at {at}, speed {car.GetComponent<Rigidbody>().velocity.z:F1}, ");
            // Cast to Color32 so channels print as 0 to 255, the form the tests compare against.
            s.Append($"colour {(Color32)car.body.GetComponent<Renderer>().materials[0].color}{(car.GetComponent<BlockDetectionScript>().PowerUp.activeSelf ? ", magnet on" : "")}");
            s.Append($"{(car.powerUpAudio.isPlaying ? ", power-up on" : "")}\n");
            s.Append($"road: blocks at {At(city.blocks)}; traffic at {At(city.obstacles)}; coins at {At(city.collectables)}; bend {Shader.GetGlobalVector("_BendAmount").x:F2}\n");
            s.Append($"camera at {city.cameraFollow.transform.position}; sound {(ui.buttomTap.mute ? "off" : "on")}, music {(city.music.mute ? "off" : "on")}\n");
        }
        // Each block prints only when its scene's objects exist, so one Describe serves both
        // scenes.
        CarController wheelCar = Object.FindObjectOfType<CarController>();
        if (wheelCar != null)
        {
            AxleInfo front = wheelCar.axleInfos[0];
            s.Append($"{wheelCar.gameObject.name} at {wheelCar.transform.position}: steer {front.leftWheel.steerAngle:F1}, front wheels turned {front.leftWheelTrans.eulerAngles.y:F1}, ");
            s.Append($"motor torque {wheelCar.axleInfos[1].leftWheel.motorTorque:F0}\n");
        }
        CarControllerTestScript testCar = Object.FindObjectOfType<CarControllerTestScript>();
        if (testCar != null)
        {
            s.Append($"{testCar.gameObject.name} at {testCar.transform.position}, speed {testCar.acceleration:F0}\n");
        }
        return s.ToString();
    }

    /// <summary>
    /// For items without a Rigidbody, ?. gives null and null &gt; 0 is false, so only traffic can
    /// show as moving; blocks at the start print "100 200 300".
    /// </summary>
    static string At(Stuff[] pool) => string.Join(" ", pool.Where(p => p.gameObject.activeSelf)
        .Select(p => p.transform.position.z.ToString("F0") + (p.GetComponent<Rigidbody>()?.velocity.z > 0 ? " (moving)" : "")));
}
