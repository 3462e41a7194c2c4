/*
 * Runs the city scene's menu and road: it chooses and shows one of the cars, decides whether a tap
 * starts a run or reports a locked car, keeps purchases and sound settings in PlayerPrefs, and
 * brings pooled road pieces back ahead of the car. It listens to static events of
 * GameButtonController and BlockDetectionScript between OnEnable and OnDisable, and raises its own
 * static events for start, replay and locked car. Awake shows the saved car before Start applies
 * the sound settings and raises the replay event. The started flag, set by an allowed tap, blocks
 * any later car change.
 */
using UnityEngine;

public class CitySceneManager : MonoBehaviour
{
    public delegate void ActionStartGamePlay();
    public static event ActionStartGamePlay OnActionStartGamePlay;

    public delegate void ActionReplayScene();
    public static event ActionReplayScene OnActionReplayScene;

    public delegate void ActionPlayerLocked(int carNo);
    public static event ActionPlayerLocked OnActionPlayerLocked;

    public GameObject[] cars;
    public GameButtonController buttonController;
    public CameraFollowScript cameraFollow;

    public Stuff[] blocks, obstacles, collectables;
    public float blockLength = 100f;

    public AudioSource music;
    public AudioSource[] sounds;

    int carNo;
    bool started;

    private void OnEnable()
    {
        GameButtonController.OnActionStartGamePlay += TappedOnScreen;
        GameButtonController.OnActionMovePlayer += ChooseCar;
        GameButtonController.OnActionCarBought += CarBought;
        GameButtonController.OnActionToggelSound += ToggleSound;
        GameButtonController.OnActionToggelMusic += ToggleMusic;
        BlockDetectionScript.OnActionSpawnBlock += SpawnBlock;
    }

    private void OnDisable()
    {
        GameButtonController.OnActionStartGamePlay -= TappedOnScreen;
        GameButtonController.OnActionMovePlayer -= ChooseCar;
        GameButtonController.OnActionCarBought -= CarBought;
        GameButtonController.OnActionToggelSound -= ToggleSound;
        GameButtonController.OnActionToggelMusic -= ToggleMusic;
        BlockDetectionScript.OnActionSpawnBlock -= SpawnBlock;
    }

    private void Awake()
    {
        // ChooseCar clamps before saving, so the stored number stays within cars while their count
        // stays the same.
        carNo = PlayerPrefs.GetInt("CarNo", 0);
        for (int i = 0; i < cars.Length; i++)
        {
            cars[i].SetActive(false);
        }
        ShowCar();
    }

    void Start()
    {
        ApplySound();
        if (OnActionReplayScene != null)
        {
            OnActionReplayScene();
        }
    }

    void ShowCar()
    {
        GameObject car = cars[carNo];
        // Only z is reset, to 0, so a car shown again starts on the start line in its own lane.
        car.transform.position = new Vector3(car.transform.position.x, car.transform.position.y, 0);
        car.SetActive(true);
        car.GetComponent<CarControllerScript>().callOnEnable();
        buttonController.player = car;
        cameraFollow.player = car;
        buttonController.changeColorSwatch(carNo);
    }

    void ChooseCar(bool toRight)
    {
        // Clamped first: at car 2, moving right gives 3, clamped to 2, equal to carNo, so nothing
        // changes and nothing is saved.
        int next = Mathf.Clamp(toRight ? carNo + 1 : carNo - 1, 0, cars.Length - 1);
        if (started || next == carNo)
        {
            return;
        }
        cars[carNo].GetComponent<CarControllerScript>().callOnDisable();
        cars[carNo].SetActive(false);
        carNo = next;
        PlayerPrefs.SetInt("CarNo", carNo);
        ShowCar();
    }

    void TappedOnScreen()
    {
        // Car 0 is always free; any other car needs "CarBought" plus its number set to 1.
        if (carNo == 0 || PlayerPrefs.GetInt("CarBought" + carNo, 0) == 1)
        {
            started = true;
            if (OnActionStartGamePlay != null)
            {
                OnActionStartGamePlay();
            }
        }
        else if (OnActionPlayerLocked != null)
        {
            OnActionPlayerLocked(carNo);
        }
    }

    void CarBought()
    {
        // Marks the car shown now; Save writes it at once rather than waiting.
        PlayerPrefs.SetInt("CarBought" + carNo, 1);
        PlayerPrefs.Save();
    }

    void SpawnBlock()
    {
        // Starting at 0 means that with no active block the next one goes to z 100. With active
        // blocks at 200 and 300, the new block goes to 400, traffic to 350 and coins to 300.
        float farthest = 0;
        foreach (Stuff block in blocks)
        {
            if (block.gameObject.activeSelf)
            {
                farthest = Mathf.Max(farthest, block.transform.position.z);
            }
        }
        float z = farthest + blockLength;
        TakeFromPool(blocks, z);
        TakeFromPool(obstacles, z - blockLength / 2);
        TakeFromPool(collectables, z - blockLength);
    }

    void TakeFromPool(Stuff[] pool, float z)
    {
        // Takes the first inactive item; with all active, nothing is placed.
        foreach (Stuff item in pool)
        {
            if (!item.gameObject.activeSelf)
            {
                item.transform.position = new Vector3(item.transform.position.x, item.transform.position.y, z);
                item.gameObject.SetActive(true);
                return;
            }
        }
    }

    void ToggleSound()
    {
        // 1 - value swaps 1 and 0; the default 1 means on.
        PlayerPrefs.SetInt("GameplaySound", 1 - PlayerPrefs.GetInt("GameplaySound", 1));
        ApplySound();
    }

    void ToggleMusic()
    {
        PlayerPrefs.SetInt("GameplayMusic", 1 - PlayerPrefs.GetInt("GameplayMusic", 1));
        ApplySound();
    }

    void ApplySound()
    {
        bool soundOff = PlayerPrefs.GetInt("GameplaySound", 1) == 0;
        foreach (AudioSource sound in sounds)
        {
            sound.mute = soundOff;
        }
        music.mute = PlayerPrefs.GetInt("GameplayMusic", 1) == 0;
    }
}
