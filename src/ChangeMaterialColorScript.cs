/*
 * Recolors one material slot of the car body when a color-pick event arrives. It saves that color
 * to PlayerPrefs when gameplay starts. The player car script subscribes it through callOnEnable,
 * and Start must have cached the materials before either handler runs.
 */
using UnityEngine;

public class ChangeMaterialColorScript : MonoBehaviour
{
    // Start is called before the first frame update
    public int materialnumber;
    Material[] carMaterials;
    

    private void OnEnable()
    {
        
    }

    public void callOnEnable()
    {
        GameButtonController.OnActionCarColor += ChangeColor;
        CitySceneManager.OnActionStartGamePlay += BeginGamePlay;
    }

    public void callOnDisable()
    {
        GameButtonController.OnActionCarColor -= ChangeColor;
        CitySceneManager.OnActionStartGamePlay -= BeginGamePlay;
    }
    private void OnDisable()
    {
        GameButtonController.OnActionCarColor -= ChangeColor;
        CitySceneManager.OnActionStartGamePlay -= BeginGamePlay;
    }

    void Start()
    {

       // Renderer.materials returns per-renderer instances, so color changes affect only this car.
       carMaterials = GetComponent<Renderer>().materials;
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void ChangeColor(Color32 carColor)
    {
        if (this != null)
        {
        // Only a car whose root sits at z 0 reacts; other cars in the scene ignore the event.
        if (transform.root.position.z == 0)
            {
                carMaterials[materialnumber].color = carColor;
            }
        }
    }

    void BeginGamePlay()
    {
        if (this != null)
        {
            if (transform.root.position.z==0)
            {
                Color32 carColor = carMaterials[materialnumber].color;
                // Color32 channels are bytes, so the stored values run from 0 to 255, for example
                // 255 rather than 1.0.
                PlayerPrefs.SetFloat("r", carColor.r);
                PlayerPrefs.SetFloat("g", carColor.g);
                PlayerPrefs.SetFloat("b", carColor.b);
                PlayerPrefs.SetFloat("a", carColor.a);
            }
        }
            
    }
}
