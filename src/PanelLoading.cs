/*
 * A loading panel that shows or hides itself and spins its image 800 degrees per second while
 * active, scaled by frame time.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelLoading : MonoBehaviour
{
    public Image img;

    public void ShowUp()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        img.transform.Rotate(img.transform.forward, -800 * Time.deltaTime);
    }
}
