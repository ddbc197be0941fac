/*
 * Wobbles the label under a Button around its z axis while the button is interactable. It turns
 * two degrees a frame and reverses direction once the tilt passes about 15 degrees either way.
 */
using UnityEngine;
using UnityEngine.UI;

public class Animate : MonoBehaviour
{
    private Button btn;
    private Text text;
    int direction = 1;

    void Awake()
    {
        this.btn = GetComponent<Button>();
        this.text = GetComponentInChildren<Text>();
    }

    void Update()
    {
	    if (this.btn.interactable == true)
        {
            // Euler angles wrap into 0 to 360, so 15 to 180 is a tilt past +15 and 180 to 345 is a
            // tilt past -15. For example, at z 16 the direction flips and the next turn of -2
            // brings it to 14.
            if (this.text.transform.eulerAngles.z >= 15 &&
                this.text.transform.eulerAngles.z < 180)
            {
                direction *= -1;
            }
            else if (this.text.transform.eulerAngles.z <= 345 &&
                this.text.transform.eulerAngles.z > 180)
            {
                direction *= -1;
            }

            this.text.transform.Rotate(text.transform.forward,
                1.0f * 2 * direction);
        }
    }
}
