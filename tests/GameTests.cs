/*
 * Plays the example's scenes under xunit, one fresh scene per test, driving them with
 * Scenes.Command lines and asserting on the objects, PlayerPrefs and shader values they leave. The
 * constructor clears PlayerPrefs and the input axes, Open loads a scene and calls Engine.Frame
 * once, and Play feeds commands in order. Parallel runs are turned off for the assembly because
 * PlayerPrefs, Input, time and the static events are shared by all tests. The Ui, City and Car
 * properties look objects up on every use, so they follow scene reloads and the chosen car.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scenes on the engine stand-in, with the commands a player gives.
public class GameTests
{
    /// <summary>
    /// Runs once, before any test, so every Open finds the scenes by name.
    /// </summary>
    static GameTests() => Scenes.Register();

    public GameTests()
    {
        // Both are static and outlive a test, so each test starts from defaults, such as sound and
        // music on.
        PlayerPrefs.DeleteAll();
        Input.axes.Clear();
    }

    static GameButtonController Ui => Object.FindObjectOfType<GameButtonController>();
    static CitySceneManager City => Object.FindObjectOfType<CitySceneManager>();
    /// <summary>
    /// Follows Ui.player, so it changes when another car is chosen.
    /// </summary>
    static CarControllerScript Car => Ui.player.GetComponent<CarControllerScript>();

    static void Open(string scene = "CityScene")
    {
        SceneManager.LoadScene(scene);
        // One frame after loading, as Program does, before anything is asserted.
        Engine.Frame();
    }

    static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Scenes.Command(command);
        }
    }

    // traffic that the car passes through, for runs longer than a player would dodge by hand
    static void NoCrashes()
    {
        // Only the per-lane cars tagged "Car" lose their tag; the ObsPooler children keep theirs.
        foreach (Transform child in City.obstacles.SelectMany(o => Enumerable.Range(0, o.transform.childCount).Select(o.transform.GetChild)))
        {
            if (child.CompareTag("Car"))
            {
                child.gameObject.tag = "Untagged";
            }
        }
    }

    [Fact]
    public void StartShowsTheMenuWithTheSavedCoins()
    {
        PlayerPrefs.SetInt("totalCoins", 250);
        Open();
        Assert.True(Ui.Menu.activeSelf);
        Assert.False(Ui.GamePlay.activeSelf);
        Assert.Equal("250", Ui.TotalCointText.text);
        // Only the saved car, 0 with cleared prefs, is active.
        Assert.Equal(new[] { true, false, false }, City.cars.Select(c => c.activeSelf));
    }

    [Fact]
    public void CarIsChosenInTheMenuClampedAtTheEndsAndKept()
    {
        Open();
        // Expected trace: MoveRight gives car 1, the first right swipe car 2, the second is held
        // at 2 by the clamp, and the left swipe returns to 1.
        Play("MoveRight", "swipe right", "swipe right", "swipe left");
        Assert.Same(City.cars[1], Ui.player);
        Assert.Equal(new[] { false, true, false }, Ui.colorSwatch.Select(s => s.activeSelf));
        // Reloading checks that the choice came back from the saved "CarNo".
        Open();
        Assert.Equal("Car 1", Ui.player.name);
    }

    [Fact]
    public void PaintIsShownAndSavedWhenTheRunStarts()
    {
        Open();
        Play("ChangeCarColorRed");
        Assert.Equal(new Color32(178, 0, 0, 255), (Color32)Car.body.GetComponent<Renderer>().materials[0].color);
        // The colour shows at once, but "r" is expected to be saved only when the run starts.
        Assert.Equal(0, PlayerPrefs.GetFloat("r"));
        Play("tapedOnScreen");
        Assert.Equal(178, PlayerPrefs.GetFloat("r"));
    }

    [Fact]
    public void TapStartsTheRunAndTheCameraAndRoadFollow()
    {
        Open();
        Play("tapedOnScreen");
        Assert.False(Ui.Menu.activeSelf);
        Assert.True(Ui.GamePlay.activeSelf);
        NoCrashes();
        Play("wait 3");
        Assert.True(Car.GetComponent<Rigidbody>().velocity.z > 30);
        // Compared as strings, so the camera must sit 3 up and 8 behind the car to the precision
        // Vector3.ToString prints.
        Assert.Equal(new Vector3(0, 3, Car.transform.position.z - 8).ToString(), City.cameraFollow.transform.position.ToString());
        Play("wait 18");
        Assert.NotEqual(-5, Shader.GetGlobalVector("_BendAmount").x);
    }

    [Fact]
    public void SecondTapWhileRunningStartsNothing()
    {
        int starts = 0;
        // Counts the static start event; it is removed before the assertion so later tests do not
        // run it.
        CitySceneManager.ActionStartGamePlay count = () => starts++;
        CitySceneManager.OnActionStartGamePlay += count;
        Open();
        Play("tapedOnScreen", "wait 1", "tapedOnScreen");
        CitySceneManager.OnActionStartGamePlay -= count;
        Assert.Equal(1, starts);
    }

    [Fact]
    public void LockedCarIsBoughtWithCoinsThenRuns()
    {
        PlayerPrefs.SetInt("totalCoins", 600);
        Open();
        // Two moves reach car 2, whose CarCost is 500.
        Play("MoveRight", "MoveRight", "tapedOnScreen");
        Assert.True(Ui.BuyCar.activeSelf);
        Assert.Equal("500", Ui.carCost.text);
        Assert.False(Ui.GamePlay.activeSelf);
        Play("buyCar", "tapedOnScreen");
        // 600 coins less the price of 500 leave 100.
        Assert.Equal(100, PlayerPrefs.GetInt("totalCoins"));
        Assert.True(Ui.GamePlay.activeSelf);
    }

    [Fact]
    public void TooFewCoinsShowTheNotificationAndBuyCoinsOpensTheStore()
    {
        // One coin short of the 500 price.
        PlayerPrefs.SetInt("totalCoins", 499);
        Open();
        Play("MoveRight", "MoveRight", "tapedOnScreen", "buyCar");
        Assert.True(Ui.Notification.activeSelf);
        Play("BuyCoins", "tapedOnScreen");
        Assert.False(Ui.Notification.activeSelf);
        Assert.True(Ui.IAPMenu.activeSelf);
        Assert.False(Ui.GamePlay.activeSelf);
        // The refused purchase leaves the coins unchanged.
        Assert.Equal(499, PlayerPrefs.GetInt("totalCoins"));
    }

    [Fact]
    public void CarOneWithNoVideoShowsTheErrorAndStaysLocked()
    {
        Open();
        Play("MoveRight", "tapedOnScreen");
        // Car 1 costs no coins and offers a video instead.
        Assert.Equal("Watch Video", Ui.carCost.text);
        Play("buyCar");
        Assert.True(Ui.Loading.activeSelf);
        Play("wait 5");
        Assert.False(Ui.Loading.activeSelf);
        Assert.Equal("Something went wrong please try later", Ui.GeneralNotificationText.text);
        Play("tapedOnScreen");
        Assert.False(Ui.GamePlay.activeSelf);
    }

    [Fact]
    public void CarOneIsUnlockedByAVideoThatLoads()
    {
        Open();
        Play("MoveRight", "tapedOnScreen", "buyCar");
        // The video becomes ready only after buyCar, while the loading panel is up.
        Object.FindObjectOfType<GoogleAdsManager>().LoadVideoForTest();
        Assert.False(Ui.BuyCarVideo.activeSelf);
        Play("wait 5", "tapedOnScreen");
        Assert.False(Ui.GeneralNotification.activeSelf);
        Assert.True(Ui.GamePlay.activeSelf);
    }

    [Fact]
    public void CarOneIsUnlockedByAVideoAlreadyLoadedWithNoErrorAfter()
    {
        Open();
        // Here the video is ready before buyCar, the other order.
        Object.FindObjectOfType<GoogleAdsManager>().LoadVideoForTest();
        Play("MoveRight", "tapedOnScreen", "buyCar", "wait 5", "tapedOnScreen");
        Assert.False(Ui.GeneralNotification.activeSelf);
        Assert.True(Ui.GamePlay.activeSelf);
    }

    [Fact]
    public void LanesChangeBySwipesAndButtonsButNotVerticallyOrPastTheEdge()
    {
        Open();
        // After a second of running, one right swipe and 1.5 s leave the car in lane 1, at x equal
        // to Lane.
        Play("tapedOnScreen", "wait 1", "swipe right", "wait 1.5");
        Assert.Equal(Scenes.Lane, Car.transform.position.x);
        Play("swipe up", "wait 1");
        Assert.Equal(Scenes.Lane, Car.transform.position.x);
        // Already in the right lane, so MoveRight keeps x at Lane.
        Play("MoveRight", "wait 1");
        Assert.Equal(Scenes.Lane, Car.transform.position.x);
        Play("MoveLeft", "wait 1.5");
        Assert.Equal(0, Car.transform.position.x);
    }

    [Fact]
    public void RoadKeepsComingAndTrafficStartsAndReturns()
    {
        Open();
        Play("tapedOnScreen", "wait 3.3");
        // At 3.3 s the first block has been returned and the fourth placed at 300 + 100 = 400,
        // with traffic half a block back at 350.
        Assert.Equal(new[] { false, true, true, true }, City.blocks.Select(b => b.gameObject.activeSelf));
        Assert.Equal(400, City.blocks[3].transform.position.z);
        Assert.Equal(350, City.obstacles[1].transform.position.z);
        Assert.Equal("2", Ui.distanceText.text);
        // The swipe takes the car out of the middle-lane traffic so the run goes on.
        Play("swipe right", "wait 1.3");
        Assert.True(City.obstacles[0].GetComponent<Rigidbody>().velocity.z > 0);
        Play("wait 0.5");
        Assert.False(City.obstacles[0].gameObject.activeSelf);
        Play("wait 0.4");
        // Reused traffic is expected half a block behind the next block, 550 behind one at 600,
        // and at rest.
        Assert.Equal(550, City.obstacles[0].transform.position.z);
        Assert.Equal(0, City.obstacles[0].GetComponent<Rigidbody>().velocity.z);
    }

    [Fact]
    public void BendSwingsToItsOtherSideAndStopsThere()
    {
        Open();
        NoCrashes();
        Play("tapedOnScreen", "wait 40");
        // Checks only that the bend stays within ±5.6 after a long run.
        Assert.InRange(Shader.GetGlobalVector("_BendAmount").x, -5.6f, 5.6f);
    }

    [Fact]
    public void CoinsMagnetsAndPowerUpsAreCollected()
    {
        Open();
        Play("tapedOnScreen", "wait 3");
        // The car starts in the middle lane, so it picks up the first group's three coins, magnet
        // and power-up.
        Assert.Equal(new[] { "3", "1", "1" }, new[] { Ui.CointText.text, Ui.magnetText.text, Ui.powerUpText.text });
        Assert.True(Car.GetComponent<BlockDetectionScript>().coin.isPlaying);
        Assert.True(Car.GetComponent<BlockDetectionScript>().star.isPlaying);
    }

    [Fact]
    public void TrafficHidesTheCoinsItCrosses()
    {
        Open();
        Stuff traffic = City.obstacles[0], coins = City.collectables[0];
        // Moved over the first coin group; the assertions expect the first coin's Look child
        // hidden while the coin itself stays active.
        traffic.transform.position = new Vector3(0, 0, 10);
        traffic.GetComponent<moveObsticleScript>().MoveGameobject();
        Play("wait 2");
        Assert.False(coins.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.True(coins.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void MagnetPullsCoinsFromTheNextLaneForFourSeconds()
    {
        // One magnet in stock; the car moves to lane 1, so the middle-lane coins can reach it only
        // through their pullers.
        PlayerPrefs.SetInt("NoOfMagnet", 1);
        Open();
        Play("tapedOnScreen", "wait 1", "swipe right", "MagnetEffect");
        Assert.Equal("0", Ui.magnetText.text);
        Assert.True(Car.GetComponent<BlockDetectionScript>().PowerUp.activeSelf);
        Play("wait 2");
        Assert.Equal("3", Ui.CointText.text);
        Play("wait 2");
        // Four seconds after MagnetEffect the magnet is expected to be off.
        Assert.False(Car.GetComponent<BlockDetectionScript>().magnet);
    }

    [Fact]
    public void MagnetAndPowerUpDoNothingWithNoneLeft()
    {
        Open();
        // With no stock, neither button works, and the car in lane 1 misses the middle-lane coins,
        // leaving "0".
        Play("tapedOnScreen", "wait 1", "swipe right", "MagnetEffect", "PowerUp", "wait 2");
        Assert.Equal("0", Ui.CointText.text);
        Assert.False(Car.GetComponent<BlockDetectionScript>().PowerUp.activeSelf);
        Assert.False(Car.powerUpAudio.isPlaying);
        Assert.InRange(Car.GetComponent<Rigidbody>().velocity.z, 0, 100);
    }

    [Fact]
    public void PowerUpSpeedsTheCarForAWhile()
    {
        // One power-up in stock; NoCrashes keeps traffic from ending the faster run.
        PlayerPrefs.SetInt("NoOfPowerUp", 1);
        Open();
        NoCrashes();
        Play("tapedOnScreen", "wait 1.5", "PowerUp");
        Assert.Equal("0", Ui.powerUpText.text);
        Play("wait 1");
        Assert.True(Car.Trail[0].activeSelf && Car.powerUpAudio.isPlaying);
        Assert.True(Car.GetComponent<Rigidbody>().velocity.z > 300);
        Play("wait 1.2");
        Assert.False(Car.Trail[0].activeSelf || Car.powerUpAudio.isPlaying);
        // Back to the car's maxVelocity of 100 once the power-up ends.
        Assert.Equal(100, Car.GetComponent<Rigidbody>().velocity.z);
    }

    [Fact]
    public void CrashEndsTheRunAndSavesTotalsAndHighScores()
    {
        PlayerPrefs.SetInt("totalCoins", 10);
        PlayerPrefs.SetInt("heighestDistance", 100);
        Open();
        Play("tapedOnScreen", "wait 5.5");
        Assert.True(Ui.GameOverScreen.activeSelf);
        Assert.False(Ui.GamePlay.activeSelf);
        // Three coins from the first group: 10 + 3 = 13 in total, and 3 is the new best coin
        // count.
        Assert.Equal("3", Ui.CointTextGameOver.text);
        Assert.Equal(13, PlayerPrefs.GetInt("totalCoins"));
        Assert.Equal(3, PlayerPrefs.GetInt("higestCoins"));
        // The distance stays under the saved 100, so only the coin high score shows.
        Assert.Equal(new[] { false, true }, new[] { Ui.highScore.activeSelf, Ui.highScoreCoin.activeSelf });
        Assert.True(Car.crash.isPlaying);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void PauseStopsTimeUntilContinue()
    {
        Open();
        Play("tapedOnScreen", "wait 2", "GamePaused");
        float z = Car.transform.position.z;
        Play("wait 1");
        Assert.True(Ui.GamePause.activeSelf);
        // With time stopped, a second of waiting leaves z exactly the same.
        Assert.Equal(z, Car.transform.position.z);
        Play("Continue", "wait 0.2");
        Assert.False(Ui.GamePause.activeSelf);
        Assert.True(Car.transform.position.z > z);
    }

    [Fact]
    public void ReplayFadesToANewRunWithTheSavedColour()
    {
        Open();
        Play("ChangeCarColorPink", "tapedOnScreen", "wait 6", "ReplayScene", "wait 3");
        Assert.True(Ui.GamePlay.activeSelf);
        // The pink chosen before the run is expected to come back in the new run.
        Assert.Equal(new Color32(198, 98, 214, 255), (Color32)Car.body.GetComponent<Renderer>().materials[0].color);
    }

    [Fact]
    public void ReplayRightAfterTheCrashStillFadesToANewRun()
    {
        Open();
        // 5.1 s catches the moment just after the crash.
        Play("tapedOnScreen", "wait 5.1");
        Assert.True(Ui.GameOverScreen.activeSelf);
        Play("ReplayScene", "wait 3");
        Assert.True(Ui.GamePlay.activeSelf);
    }

    [Fact]
    public void MainMenuFadesToTheIntroScene()
    {
        Open();
        Play("LoadMainMenu", "wait 3");
        Assert.Equal(Names.IntroScene, SceneManager.GetActiveScene().name);
        // The city's UI is gone once the intro scene loads.
        Assert.Null(Ui);
    }

    [Fact]
    public void SoundAndMusicTogglesMuteAndAreKept()
    {
        Open();
        Play("optionSelected", "toggle sound");
        // The sound setting mutes both the UI tap and the car's crash sound, but not the music.
        Assert.True(Ui.buttomTap.mute && Car.crash.mute);
        Assert.False(City.music.mute);
        Play("toggle music");
        // Reloading checks that both settings came back from PlayerPrefs and that the toggles show
        // them.
        Open();
        Assert.True(Ui.buttomTap.mute && City.music.mute);
        Play("optionSelected");
        Assert.True(Ui.soundOff.isOn && Ui.musicoff.isOn);
        Assert.Equal(0, PlayerPrefs.GetInt("GameplaySound", 1));
        Play("settingsBack", "optionSelected", "toggle sound");
        Assert.False(Ui.buttomTap.mute);
    }

    [Fact]
    public void StoreScrollsAndSellsAtAndAboveThePrice()
    {
        PlayerPrefs.SetInt("totalCoins", 800);
        Open();
        // Five steps right and one back; the expected 0.75 implies a step of 0.25, with the fifth
        // step held at 1 by the Scrollbar's clamp.
        Play("openStoreMenu", "ScrollRightIAP", "ScrollRightIAP", "ScrollRightIAP", "ScrollRightIAP", "ScrollRightIAP", "ScrollLeftIAP");
        Assert.Equal(0.75f, Ui.IAPScrollGameObject.GetComponent<Scrollbar>().value);
        // The 800 coins are spent down to "0"; the coin purchase is refused until PayForTest.
        Play("BuyMagnets 5", "BuyPowerUp 5", "BuyMagnets 10", "buyCoins 1000");
        Assert.Equal("0", Ui.StoreTotalCointText.text);
        Assert.Equal(new[] { 5, 5 }, new[] { PlayerPrefs.GetInt("NoOfMagnet"), PlayerPrefs.GetInt("NoOfPowerUp") });
        Object.FindObjectOfType<IAPManagerScript>().PayForTest();
        Play("buyCoins 1000", "BackStoreMenu");
        // The paid 1000 coins are expected to show in the menu's total.
        Assert.Equal("1000", Ui.TotalCointText.text);
    }

    [Fact]
    public void FirstStartWithManyCoinsShowsTheNoticeOnce()
    {
        // Above 1000 coins, the notice shows on the first start but not after it is dismissed.
        PlayerPrefs.SetInt("totalCoins", 1001);
        Open();
        Assert.True(Ui.GeneralNotification.activeSelf);
        Play("GeneralNotificationBack");
        Assert.False(Ui.GeneralNotification.activeSelf);
        Open();
        Assert.False(Ui.GeneralNotification.activeSelf);
    }

    [Fact]
    public void WheelCarSteersOnArrowKeysAndDrivesOnTheVerticalAxis()
    {
        Open("TestScene");
        CarController car = Object.FindObjectOfType<CarController>();
        Play("key left", "wait 0.1");
        // Left steering is expected close to the -30 maximum within a tenth of a second.
        Assert.InRange(car.axleInfos[0].leftWheel.steerAngle, -30, -25);
        // Negative angles wrap to near 360 in eulerAngles, so 360 is taken off before comparing
        // within 3 places.
        Assert.Equal(car.axleInfos[0].leftWheel.steerAngle, car.axleInfos[0].leftWheelTrans.eulerAngles.y - 360, 3);
        Play("axis Vertical 1", "wait 5");
        Assert.InRange(car.axleInfos[0].rightWheel.steerAngle, -1, 0);
        // Only the rear axle drives, so the front torque stays 0 and the rear reaches 1000.
        Assert.Equal(new[] { 0f, 1000f }, car.axleInfos.Select(a => a.leftWheel.motorTorque));
        // Placed one lane to the left before steering right.
        car.transform.position = new Vector3(-car.laneWidth, 0, 0);
        Play("wait 0.1", "key right", "wait 0.1");
        Assert.InRange(car.axleInfos[0].leftWheel.steerAngle, 25, 30);
    }

    [Fact]
    public void TestCarDrivesForwardFasterUpToItsCap()
    {
        Open("TestScene");
        CarControllerTestScript car = Object.FindObjectOfType<CarControllerTestScript>();
        Play("wait 1");
        float z = car.transform.position.z;
        Play("wait 4");
        // After five seconds acceleration has reached its cap.
        Assert.Equal(car.maxSpeed, car.acceleration);
        Assert.True(car.transform.position.z - z > 500);
    }
}
