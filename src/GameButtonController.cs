/*
 * Runs the game's menus and in-run HUD. It turns swipes and button presses into static events that
 * other scripts handle, and it counts the current run's coins, distance, magnets and power-ups.
 * OnEnable subscribes to pickup, game-over, scene, purchase and ad events, and OnDisable removes
 * those subscriptions. Lasting totals, records, item stock and the replay flag are kept in
 * PlayerPrefs: Start loads them, and game over and purchases write them back. ReplayScene and
 * LoadMainMenu start a fade that Update finishes with an async scene load, and after a replay the
 * run restarts a few frames into the new scene without the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class GameButtonController : MonoBehaviour
{

    public AudioSource buttomTap;
    /// <summary>
    /// Each static event below is raised only after a null check, because invoking an event that
    /// has no subscribers throws a NullReferenceException.
    /// </summary>
    public delegate void ActionStartGamePlay();
    public static event ActionStartGamePlay OnActionStartGamePlay;

    public delegate void ActionRestartGamePlay();
    public static event ActionRestartGamePlay OnActionRestartGamePlay;

    public delegate void ActionToggelSound();
    public static event ActionToggelSound OnActionToggelSound;

    public delegate void ActionToggelMusic();
    public static event ActionToggelMusic OnActionToggelMusic;

    public delegate void ActionCarBought();
    public static event ActionCarBought OnActionCarBought;

    public delegate void ActionByCoins(int amount);
    public static event ActionByCoins OnActionByCoins;

    public delegate void ActionMovePlayer(bool toRight);
    public static event ActionMovePlayer OnActionMovePlayer;

    public delegate void ActionCarColor(Color32 carColor);
    public static event ActionCarColor OnActionCarColor;

    public delegate void ActionMagnetEffect();
    public static event ActionMagnetEffect OnActionMagnetEffect;

    public delegate void ActionpowerUpEffect();
    public static event ActionpowerUpEffect OnActionpowerUpEffect;

    public delegate void ActionNewHighScore(int score);
    public static event ActionNewHighScore OnActionNewHighScore;

    public GameObject Menu, GamePlay, GamePause, Settings, BuyCar , BuyCarVideo, Notification;
    public GameObject GeneralNotification, Loading;
    public Text GeneralNotificationText;
    /// <summary>
    /// Text that ShowGeneralNotification copies into GeneralNotificationText, so it must be set
    /// before that call.
    /// </summary>
    private string NotificationText;
    /// <summary>
    /// True while a car-unlock video has been requested but no reward has arrived yet;
    /// AdsVideoReady, gotAdsCoins and erorloadingAds each read or clear it.
    /// </summary>
    private bool showVideoAds;
    /// <summary>
    /// coins counts only the current run, while totalCoins is the saved bank that game over adds to
    /// and purchases spend from.
    /// </summary>
    int coins, totalCoins;

    #region UI

    public Text TotalCointText, StoreTotalCointText, carCost; 
    public Text CointText;
    public Text distanceText, CointTextGameOver, distanceTextGameOver, magnetText, powerUpText;
    public GameObject GameOverScreen;

    #endregion UI

    /// <summary>
    /// A negative x means no swipe is pending; Update sets x to -1 after each finished swipe so
    /// that one release can't be counted twice.
    /// </summary>
    private Vector2 touchOrigin = -Vector2.one;

    #region player

    public GameObject player;
    
    float lastPlayerPosition;
    float currentPlayerPosition;
    /// <summary>
    /// distance is counted in 50-unit steps of the player's z position, not in world units.
    /// </summary>
    int distance, totalDistance, heighestDistance, higestCoins;

    bool beginPlay;

    int noOfPowerUp, noOfMagnet;

    int CurrentCarNo;
    /// <summary>
    /// Coin prices indexed by car number, as passed to CitySceneManager_OnActionPlayerLocked; index
    /// 1 is never read because that car is unlocked by video.
    /// </summary>
    public int[] CarCost;

    /// <summary>
    /// replay copies the saved "replay" flag when the scene reports a replay; while it is 1, Update
    /// counts frames in calledcounter to time the automatic restart.
    /// </summary>
    int replay;
    int calledcounter;

    public GameObject[] colorSwatch;
    #endregion

    #region FadeScreen
    public GameObject FadeImage;
    public Image img;
    public float fadeSpeed = 1.5f;
    /// <summary>
    /// fadeToBlack starts the fade in Update, startLoading ensures the scene load starts only once,
    /// and sceneName is the scene that load will open.
    /// </summary>
    private bool fadeToBlack;
    bool startLoading;
    string sceneName;
    #endregion

    #region highscores
    public GameObject highScore, highScoreCoin;
    #endregion

    #region Settings

    public Toggle soundOff,musicoff;

    /// <summary>
    /// While set, the next toggle callback is absorbed so that optionSelected can set the toggles
    /// without raising a sound or music change.
    /// </summary>
    bool soundInit, musicInit;

    #endregion

    #region IAP
    public GameObject IAPMenu, IAPScrollGameObject;
    Scrollbar IAPScroll;
    #endregion
    GoogleAdsManager adsManager;
    
    /// <summary>
    /// The events are static and outlive scene loads, so OnDisable must remove every handler added
    /// here; otherwise a reload would leave calls going to a destroyed controller.
    /// </summary>
    private void OnEnable()
    {
        BlockDetectionScript.OnActionCoinCollected += CoinsCollectd;
        BlockDetectionScript.OnActionMagnetCollected += magnetCollected;
        BlockDetectionScript.OnActionPowerCollected += powerUpCollected;
        CarControllerScript.OnActionGameOver += GameOver;
        CitySceneManager.OnActionReplayScene += OnReplay;
        CitySceneManager.OnActionPlayerLocked += CitySceneManager_OnActionPlayerLocked;
        CitySceneManager.OnActionStartGamePlay += StartGamePlay;
        IAPManagerScript.OnActionGotCoins += gotCoins;
        GoogleAdsManager.OnActionGotCoins += gotAdsCoins;
        GoogleAdsManager.OnActionVideoLoaded += AdsVideoReady;
    }
    private void OnDisable()
    {
        BlockDetectionScript.OnActionCoinCollected -= CoinsCollectd;
        BlockDetectionScript.OnActionMagnetCollected -= magnetCollected;
        BlockDetectionScript.OnActionPowerCollected -= powerUpCollected;
        CarControllerScript.OnActionGameOver -= GameOver;
        CitySceneManager.OnActionReplayScene -= OnReplay;
        CitySceneManager.OnActionPlayerLocked -= CitySceneManager_OnActionPlayerLocked;
        CitySceneManager.OnActionStartGamePlay -= StartGamePlay;
        IAPManagerScript.OnActionGotCoins -= gotCoins;
        GoogleAdsManager.OnActionGotCoins -= gotAdsCoins;
        GoogleAdsManager.OnActionVideoLoaded -= AdsVideoReady;
    }
    void Start()
    {

        #region ads
        // Load the saved counters, using zero on a first launch before any key exists.
        noOfMagnet = PlayerPrefs.GetInt("NoOfMagnet", 0);
        noOfPowerUp = PlayerPrefs.GetInt("NoOfPowerUp", 0);

        totalCoins = PlayerPrefs.GetInt("totalCoins",0);
        totalDistance = PlayerPrefs.GetInt("totalDistance", 0);
        heighestDistance = PlayerPrefs.GetInt("heighestDistance", 0);
        higestCoins = PlayerPrefs.GetInt("higestCoins", 0);

        // Show only the main menu; every other panel starts hidden.
        GamePause.SetActive(false);
        GameOverScreen.SetActive(false);
        GamePlay.SetActive(false);
        highScore.SetActive(false);
        highScoreCoin.SetActive(false);
        BuyCar.SetActive(false);
        BuyCarVideo.SetActive(false);
        Menu.SetActive(true);
        IAPMenu.SetActive(false);

        TotalCointText.text = totalCoins.ToString();

        distance = 0;

        FadeImage.SetActive(false);

        Settings.SetActive(false);

        Notification.SetActive(false);
        GeneralNotification.SetActive(false);
        Loading.SetActive(false);


        // Needs an object tagged Names.AdsManager in the scene; without one, FindGameObjectWithTag
        // returns null and this line throws.
        adsManager = GameObject.FindGameObjectWithTag(Names.AdsManager).GetComponent<GoogleAdsManager>();
        #endregion ads

        // StopTime may have left time frozen at game over, so time is restarted here, because
        // timeScale is not reset when a scene loads.
        if (Time.timeScale ==0)
        {
            Time.timeScale = 1;
        }


        // A one-time hint: the "Notification" key is set to 1 before the message is shown, so it
        // appears at most once per install.
        if (totalCoins > 1000)
        {
            if (PlayerPrefs.GetInt("Notification",0) == 0)
            {
                PlayerPrefs.SetInt("Notification", 1);
                NotificationText = " you have coins to buy cars ";
                ShowGeneralNotification();
            }
        }
    }

    private void LateUpdate()
    {
        if(beginPlay)
        {
            // Distance only grows once the player is more than 50 units past the last mark, and
            // the mark then moves to the current position. For example, last = 0 and current = 51
            // gives distance 1 and a new mark at 51.
            currentPlayerPosition = player.transform.position.z;

            if (currentPlayerPosition - lastPlayerPosition > 50)
            {
                lastPlayerPosition = currentPlayerPosition;
                distance++;
                distanceText.text = distance.ToString();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        int horizontal = 0;  //Used to store the horizontal move direction.
        int vertical = 0;   //Used to store the vertical move direction.

        #region PhoneTouches
        //Check if Input has registered more than zero touches
        if (Input.touchCount > 0)
        {
            //Store the first touch detected.
            Touch myTouch = Input.touches[0];

            //Check if the phase of that touch equals Began
            if (myTouch.phase == TouchPhase.Began)
            {
                //If so, set touchOrigin to the position of that touch
                touchOrigin = myTouch.position;
            }

            //If the touch phase is not Began, and instead is equal to Ended and the x of touchOrigin is greater or equal to zero:
            else if (myTouch.phase == TouchPhase.Ended && touchOrigin.x >= 0)
            {
                //Set touchEnd to equal the position of this touch
                Vector2 touchEnd = myTouch.position;

                //Calculate the difference between the beginning and end of the touch on the x axis.
                float x = touchEnd.x - touchOrigin.x;

                //Calculate the difference between the beginning and end of the touch on the y axis.
                float y = touchEnd.y - touchOrigin.y;

                //Set touchOrigin.x to -1 so that our else if statement will evaluate false and not repeat immediately.
                touchOrigin.x = -1;

                //Check if the control took place in pixels on where it took place 
                if (Mathf.Abs(x) > 50 || Mathf.Abs(y) > 50)
                {
                    //If the difference in x is greater than the difference in y, the control took place on the x axis.
                    if (Mathf.Abs(x) > Mathf.Abs(y))
                        //If x is greater than zero, set horizontal to 1, otherwise set it to -1
                        horizontal = x > 0 ? 1 : -1;
                    else
                        //If y is greater than zero, set vertical to 1, otherwise set it to -1
                        vertical = y > 0 ? 1 : -1;
                }
            }
        }
        #endregion PhoneTouches
      

        
        //Check if we have a non-zero value for horizontal or vertical
        if (horizontal != 0 || vertical != 0)
        {
            // Only the horizontal part takes effect; AttemptMove ignores vertical, so up and down
            // swipes do nothing. For example, a swipe from (100,200) to (180,210) gives x = 80 and
            // y = 10, so horizontal = 1 and the player moves right.
            AttemptMove(horizontal, vertical);
        }


        // Replay start sequence: on the second counted frame the saved car color is sent, and on
        // the fourth the run starts, which lets listeners in the freshly loaded scene get ready
        // first.
        if (replay == 1)
        {
            if (calledcounter == 1)
            {
                if (OnActionCarColor != null)
                {
                    // The color is rebuilt from float keys "r", "g", "b", "a" cast to bytes; a key
                    // that was never saved reads as 0, which makes that channel 0, alpha included.
                    OnActionCarColor(new Color32((byte)PlayerPrefs.GetFloat("r", 0), (byte)PlayerPrefs.GetFloat("g", 0), (byte)PlayerPrefs.GetFloat("b", 0), (byte)PlayerPrefs.GetFloat("a", 0)));
                }
            }
            else if (calledcounter == 3)
            {
                if (OnActionStartGamePlay != null)
                {
                    OnActionStartGamePlay();
                }
            }

            calledcounter++;
        }

        

        if (fadeToBlack == true)
        {
            // This lerps a fraction fadeSpeed * deltaTime of the remaining distance each frame, so
            // the fade eases in and needs time to be running. With 1.5 at 60 fps, alpha reaches
            // 0.95 after about 118 frames, roughly two seconds.
            img.color = Color.Lerp(img.color, Color.black, fadeSpeed * Time.deltaTime);
            if (img.color.a >= 0.95f)
            {
                // Without this guard, every frame above the threshold would start another load.
                if (startLoading == false)
                {
                    StartCoroutine(LoadYourAsyncScene(sceneName));
                    startLoading = true;

                }
            }
        }
    }

    

    /// <summary>
    /// Maps a direction sign to the move event: positive sends true (right), negative sends false
    /// (left), and zero sends nothing.
    /// </summary>
    void AttemptMove(int horizontalmov, int verticalmov)
    {
        if (horizontalmov > 0)
        {
            if (OnActionMovePlayer != null)
            {
                OnActionMovePlayer(true);
            }
        }
        else if (horizontalmov < 0)
        {
            if (OnActionMovePlayer != null)
            {
                OnActionMovePlayer(false);
            }
        }

    }


    #region inputs
    public void MoveRight()
    {
        // Hides any open purchase panel before raising the same move event a swipe would.
        if (BuyCarVideo.activeSelf == true)
        {
            BuyCarVideo.SetActive(false);

        }
        if (BuyCar.activeSelf)
        {
            BuyCar.SetActive(false);
        }
        AttemptMove(1, 0);
    }
    public void MoveLeft()
    {
        if (BuyCarVideo.activeSelf == true)
        {
            BuyCarVideo.SetActive(false);

        }
        if (BuyCar.activeSelf)
        {
            BuyCar.SetActive(false);
        }
        AttemptMove(-1, 0);
    }

    public void tapedOnScreen()
    {
        // Only raises the start request; beginPlay turns true when CitySceneManager raises its own
        // start event and StartGamePlay runs.
        if (beginPlay == false)
        {
            if (OnActionStartGamePlay != null)
            {
                OnActionStartGamePlay();
            }
            buttomTap.Play();
            
        }
    }


    #endregion

    void GameOver()
    {
        // certian bug where Gameobject has already been deleted
        if (this != null)
        {
            PlayerPrefs.SetInt("NoOfMagnet", noOfMagnet);
            PlayerPrefs.SetInt("NoOfPowerUp", noOfPowerUp);

            // Adds the run to the lifetime totals, then updates each record only when this run
            // beats it, and shows the matching badge.
            totalCoins = totalCoins + coins;
            totalDistance = totalDistance + distance;

            if (heighestDistance < distance)
            {
                heighestDistance = distance;
                highScore.SetActive(true);
                PlayerPrefs.SetInt("heighestDistance", heighestDistance);
                if (OnActionNewHighScore != null)
                {
                    OnActionNewHighScore(heighestDistance);
                }
            }

            if (higestCoins < coins)
            {
                higestCoins = coins;
                highScoreCoin.SetActive(true);
                PlayerPrefs.SetInt("higestCoins", higestCoins);
            }

            PlayerPrefs.SetInt("totalCoins", totalCoins);
            PlayerPrefs.SetInt("totalDistance", totalDistance);
            GamePlay.SetActive(false);
            GameOverScreen.SetActive(true);
            CointTextGameOver.text = coins.ToString();
            distanceTextGameOver.text = distance.ToString();
            // Writes everything to disk before time may be frozen and an interstitial ad shown.
            PlayerPrefs.Save();

            StartCoroutine(StopTime());


        }
    }
    public void CoinsCollectd()
    {
        // certian bug where Gameobject has already been deleted
        if (this != null)
        {
            coins++;
            CointText.text = coins.ToString();
        }
    }

    /// <summary>
    /// Returns the run distance in 50-unit steps, the same value shown on screen.
    /// </summary>
    public int getDistance()
    {
        return distance;
    }

    public int getCoins()
    {
        return coins;
    }


    #region SwitchColor

    public void ChangeCarColorBlue()
    {
        if (OnActionCarColor != null)
        {
            // Each color button sends a fixed opaque RGBA value to OnActionCarColor listeners and
            // plays the tap sound, whether or not anyone is listening.
            OnActionCarColor(new Color32(6, 0, 188, 255));
        }
        buttomTap.Play();
    }

    public void ChangeCarColorRed()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(178, 0, 0, 255));
        }
        buttomTap.Play();
    }

    public void ChangeCarColorWhite()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(180, 180, 180, 255));
        }
        buttomTap.Play();
    }

    public void ChangeCarColorYellow()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(210, 143, 0, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorRedishBlack()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(39, 0, 0, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorBlack()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(17, 17, 17, 255));
        }
        buttomTap.Play();
    }

    public void ChangeCarColorPink()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(198, 98, 214, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorMustnagRed()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(144, 0, 0, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorMustnagCyan()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(2, 163, 143, 255));
        }
        buttomTap.Play();

    }


    public void ChangeCarColorMustnagGreen()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(0, 15, 2, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorMustnagBlack()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(13, 13, 13, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorMustnagBlue()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(0, 4, 86, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorOccur()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(212, 118, 0, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorMuciYellow()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(219, 177, 0, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorOrange()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(210, 117, 0, 255));
        }
        buttomTap.Play();

    }

    public void ChangeCarColorLightGreen()
    {
        if (OnActionCarColor != null)
        {
            OnActionCarColor(new Color32(104, 186, 12, 255));
        }
        buttomTap.Play();

    }

    #endregion SwitchColor

    public void StartGamePlay()
    {
        // Sets both positions to the current z, so distance counts from where the run starts and
        // not from where an earlier run ended.
        lastPlayerPosition = currentPlayerPosition = player.transform.position.z;
        beginPlay = true;
        Menu.SetActive(false);
        GamePlay.SetActive(true);
        CointText.text = coins.ToString();

        magnetText.text = noOfMagnet.ToString();
        powerUpText.text = noOfPowerUp.ToString();
        // Clears the replay flag, so a later scene load that reads it gets 0 unless ReplayScene
        // sets it again.
        PlayerPrefs.SetInt("replay",0);
    }

    public void ReplayScene()
    {
        // Time must be running because the fade advances with Time.deltaTime and the freeze from a
        // game over would stall it.
        Time.timeScale = 1;
        // Saved so that the reloaded scene's OnReplay reads 1 and Update runs the automatic
        // restart.
        PlayerPrefs.SetInt("replay", 1);
        FadeImage.SetActive(true);
        fadeToBlack = true;
        startLoading = false;
        // Starts from transparent so the lerp toward black always begins at alpha 0.
        img.color = Color.clear;
        // Reloads the active scene; LoadMainMenu follows the same steps but targets
        // Names.IntroScene and leaves the replay flag unchanged.
        sceneName = SceneManager.GetActiveScene().name;
        if (OnActionRestartGamePlay != null)
        {
            OnActionRestartGamePlay();
        }
        buttomTap.Play();
    }

    public void LoadMainMenu()
    {
        Time.timeScale = 1;
        FadeImage.SetActive(true);
        fadeToBlack = true;
        startLoading = false;
        img.color = Color.clear;
        sceneName = Names.IntroScene;
        if (OnActionRestartGamePlay != null)
        {
            OnActionRestartGamePlay();
        }
        buttomTap.Play();
    }

    public void GamePaused()
    {
        GamePause.SetActive(true);
        // Freezing timeScale stops scaled movement and coroutines; Continue restores it to 1.
        Time.timeScale = 0;
        buttomTap.Play();
    }

    public void Continue()
    {
        Time.timeScale = 1;
        GamePause.SetActive(false);
        buttomTap.Play();
    }

    public void MagnetEffect()
    {
        // A magnet is used only when one is in stock; with zero stock, only the tap sound plays.
        if (noOfMagnet > 0)
        {
            noOfMagnet--;
            magnetText.text = noOfMagnet.ToString();
            if (OnActionMagnetEffect != null)
            {
                OnActionMagnetEffect();
            }
        }
        buttomTap.Play();
    }

    public void PowerUp()
    {
        if (noOfPowerUp > 0)
        {
            noOfPowerUp--;
            powerUpText.text = noOfPowerUp.ToString();
            if (OnActionpowerUpEffect != null)
            {
                OnActionpowerUpEffect();
            }
        }
        buttomTap.Play();
    }


    public void magnetCollected()
    {
        // certian bug where Gameobject has already been deleted
        if (this != null)
        {
            noOfMagnet++;
            magnetText.text = noOfMagnet.ToString();
           
        }
    }

    public void powerUpCollected()
    {
        // certian bug where Gameobject has already been deleted
        if (this != null)
        {
            noOfPowerUp++;
            powerUpText.text = noOfPowerUp.ToString();
           
        }
    }

    public void optionSelected()
    {
        Settings.SetActive(true);
        int sound = PlayerPrefs.GetInt("GameplayMusic", 1);
        int music = PlayerPrefs.GetInt("GameplaySound", 1);
        // Both flags are raised before the toggles are set and cleared afterwards; toggelSound and
        // toggelMusic absorb any callback caused by this assignment, so opening the panel doesn't
        // flip a setting.
        soundInit = true;
        musicInit = true;
        if (music == 1)
        {
            soundOff.isOn = false;
            soundInit = false;
        }
        else
        {
            soundOff.isOn = true;
            soundInit = false;
        }

        if (sound == 1)
        {
            musicoff.isOn = false;
            musicInit = false;
        }
        else
        {
            musicoff.isOn = true;
            musicInit = false;
        }
        buttomTap.Play();
    }

    public void settingsBack()
    {
        Settings.SetActive(false);
        buttomTap.Play();
    }

    public void toggelSound()
    {
        // The event goes out only when the flag is clear, and the flag is cleared after every
        // call, so only the one call made while optionSelected sets up the toggle is absorbed.
        if (soundInit == false && OnActionToggelSound != null)
        {
            OnActionToggelSound();
        }
        soundInit = false;
    }

    public void toggelMusic()
    {
        if (musicInit == false && OnActionToggelMusic != null)
        {
            OnActionToggelMusic();
        }
        musicInit = false;
    }


    void OnReplay()
    {
        // certian bug where Gameobject has already been deleted
        if (this != null)
        {
            // Copies the saved flag into the field that Update checks for the automatic restart.
            replay = PlayerPrefs.GetInt("replay",0);
          
        }
    }

    IEnumerator LoadYourAsyncScene(string sceneName)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    public void changeColorSwatch(int carNo)
    {
        // Turns on only the swatch at index carNo; a number outside the array hides them all.
        for (int i = 0; i < colorSwatch.Length; i++)
        {
            
            if (i == carNo)
            {
                colorSwatch[i].SetActive(true);
            }
            else
            {
                colorSwatch[i].SetActive(false);
            }
        }
    }

   IEnumerator StopTime()
    {
        // This half-second wait is in scaled time, so the game-over screen appears before time is
        // frozen.
        yield return new WaitForSeconds(.5f);
        // a replay or menu already chosen needs time running for its fade
        if (fadeToBlack == false)
        {
            Time.timeScale = 0;
        }
        // The interstitial is requested even when a fade is running.
        adsManager.ShowInterstitial();
    }

    private void CitySceneManager_OnActionPlayerLocked(int carNo)
    {
        // Car 1 is unlocked by watching a video; every other car shows its coin price from
        // CarCost. The number is saved for buyCar.
        if (carNo == 1)
        {
            BuyCarVideo.SetActive(true);
            carCost.text = "Watch Video";
        }
        else
        {
            BuyCar.SetActive(true);
            carCost.text = CarCost[carNo].ToString();
        }
        CurrentCarNo = carNo;
        

    }

    public void buyCar()
    {
        if (CurrentCarNo == 1)
        {
            // Shows the video at once if it is ready; otherwise the flag lets AdsVideoReady show
            // it when loading finishes, and erorloadingAds reports an error if no reward arrives
            // within five seconds.
            showVideoAds = true;
            Loading.SetActive(true);
            if (adsManager.rewardVideoReady)
            {
                adsManager.ShowRewardBasedVideo();
            }
            StartCoroutine(erorloadingAds());
            
        }
        else
        {

            int cost = CarCost[CurrentCarNo];

            // If the player can't afford the car, the notification opens, and from there BuyCoins
            // can open the store.
            if (cost > totalCoins)
            {
                Notification.SetActive(true);
            }
            else
            {
                totalCoins = totalCoins - cost;
                TotalCointText.text = totalCoins.ToString();
                PlayerPrefs.SetInt("totalCoins", totalCoins);
                PlayerPrefs.Save();
                BuyCar.SetActive(false);
                if (OnActionCarBought != null)
                {
                    OnActionCarBought();
                }
            }

        }
    }

    public void AdsVideoReady()
    {
        // Both checks are needed: the video loaded and a video unlock is waiting. Clearing the
        // flag keeps one request from showing the video twice.
        if (adsManager.rewardVideoReady && showVideoAds)
        {
            adsManager.ShowRewardBasedVideo();
            showVideoAds = false;
        }

    }

    /// <summary>
    /// The coin amount is ignored; any reward unlocks the video car. Clearing showVideoAds also
    /// stops the pending timeout from showing its error.
    /// </summary>
    public void gotAdsCoins(int coins)
    {
        showVideoAds = false;
        BuyCarVideo.SetActive(false);
        Loading.SetActive(false);
        if (OnActionCarBought != null)
        {
            OnActionCarBought();
        }
    }

    public void NotificationBack()
    {
        Notification.SetActive(false);
    }

    public void GeneralNotificationBack()
    {
        GeneralNotification.SetActive(false);
    }

    public void ShowGeneralNotification()
    {
        GeneralNotification.SetActive(true);
        GeneralNotificationText.text = NotificationText;
    }

    public void BuyCoins()
    {
        openStoreMenu();
        Notification.SetActive(false);
    }

    #region IAP

    public void openStoreMenu()
    {
        IAPMenu.SetActive(true);
        StoreTotalCointText.text = totalCoins.ToString();
        // Caches the store Scrollbar here, and ScrollLeftIAP and ScrollRightIAP use it.
        IAPScroll = IAPScrollGameObject.GetComponent<Scrollbar>();
        TotalCointText.text = totalCoins.ToString();
    }

    public void BackStoreMenu()
    {
        IAPMenu.SetActive(false);
        TotalCointText.text = totalCoins.ToString();
    }

    public void ScrollLeftIAP()
    {
        // Moves a quarter of the bar per press; the check only stops further steps once the value
        // has reached an end.
        if (IAPScroll.value > 0)
        {
            IAPScroll.value = IAPScroll.value - .25f;
        }
    }


    public void ScrollRightIAP()
    {
        if (IAPScroll.value < 1)
        {
            IAPScroll.value = IAPScroll.value + .25f;
        }
    }


    public void BuyMagnets(int no)
    {
        // Only two packs exist: 5 magnets for 300 coins and 10 for 500. Any other number, or too
        // few coins, changes nothing, but the current values are still written back.
        if (no == 5)
        {
            if (totalCoins >= 300)
            {
                totalCoins = totalCoins - 300;
                noOfMagnet = noOfMagnet + 5;
            }
           
        }
        else if (no == 10)
        {
            if (totalCoins >= 500)
            {
                totalCoins = totalCoins - 500;
                noOfMagnet = noOfMagnet + 10;
            }
        }
        StoreTotalCointText.text = totalCoins.ToString();
        PlayerPrefs.SetInt("NoOfMagnet", noOfMagnet);
        PlayerPrefs.SetInt("totalCoins", totalCoins);
    }
    public void BuyPowerUp(int no)
    {
        // Power-up packs cost more than magnet packs: 5 for 500 coins and 10 for 800.
        if (no == 5)
        {
            if (totalCoins >= 500)
            {
                totalCoins = totalCoins - 500;
                noOfPowerUp = noOfPowerUp + 5;
            }

        }
        else if (no == 10)
        {
            if (totalCoins >= 800)
            {
                totalCoins = totalCoins - 800;
                noOfPowerUp = noOfPowerUp + 10;
            }
        }
        StoreTotalCointText.text = totalCoins.ToString();
        PlayerPrefs.SetInt("NoOfPowerUp", noOfPowerUp);
        PlayerPrefs.SetInt("totalCoins", totalCoins);
    }

    public void buyCoins(int no)
    {
        // Only sends the request; the coins arrive later through
        // IAPManagerScript.OnActionGotCoins, which calls gotCoins.
        if (OnActionByCoins != null)
        {
            OnActionByCoins(no);
        }
            
    }

    public void gotCoins(int amount)
    {
        // Only the store's coin text updates here; the menu total is refreshed when BackStoreMenu
        // closes the store.
        totalCoins = totalCoins + amount;
        StoreTotalCointText.text = totalCoins.ToString();
        PlayerPrefs.SetInt("totalCoins", totalCoins);
    }



    #endregion IAP

    IEnumerator erorloadingAds()
    {
        yield return new WaitForSeconds(5);

        // If the flag is still set, neither the video nor its reward arrived in time. Clearing it
        // here also stops a video that loads later from being shown by AdsVideoReady.
        if(showVideoAds == true)
        {
            NotificationText = "Something went wrong please try later";
            showVideoAds = false;
            ShowGeneralNotification();
            Loading.SetActive(false);
        }
    }
}
