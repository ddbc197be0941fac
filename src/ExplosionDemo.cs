/*
 * OnGUI draws one button per Explosions prefab to choose the current one. Each left click raycasts
 * from the main camera and spawns the chosen prefab at the hit.
 */
using UnityEngine;

//This just instantiates particles at the hit point
public class ExplosionDemo : MonoBehaviour
{

    public GameObject[] Explosions;
    private GameObject currentExplosion = null;

    void OnGUI()
    {
        foreach (GameObject go in Explosions)
        {
            if (GUILayout.Button(go.name))
                currentExplosion = go;
        }
    }

    void Awake()
    {
        // Explosions must hold at least one entry, since the first one is the default.
        currentExplosion = Explosions[0];
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                // Spawns one unit out along the surface normal, using the prefab's own rotation.
                Instantiate(currentExplosion, hit.point + hit.normal, currentExplosion.transform.rotation);
            }
        }
    }
}
