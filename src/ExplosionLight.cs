using UnityEngine;
using System.Collections;

//This class is responsible for fading out explosion lights
public class ExplosionLight : MonoBehaviour
{
    //How long the fade lasts
    public float LightDuration = 0.2f;
    //Specific explosion light intensity
    public float LightIntensity = 2f;

    IEnumerator Start()
    {
        // t rises by deltaTime / LightDuration each frame, so intensity falls linearly from
        // LightIntensity to 0 over LightDuration seconds.
        float div = 1f / LightDuration;
        float t = 0f;
        while (t < 1f)
        {
            t = Mathf.MoveTowards(t, 1f, Time.deltaTime * div);
            GetComponent<Light>().intensity = Mathf.Lerp(LightIntensity, 0f, t);
            yield return null;
        }
        GetComponent<Light>().enabled = false;
    }
}
