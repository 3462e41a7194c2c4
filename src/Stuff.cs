using UnityEngine;

public class Stuff : MonoBehaviour
{
    // back to the pool: CitySceneManager takes inactive ones again
    public void LeftGamePlay()
    {
        gameObject.SetActive(false);
    }
}
