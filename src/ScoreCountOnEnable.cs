using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts its Text from variableStart up to variableEnd each time it is enabled.
/// </summary>
public class ScoreCountOnEnable : MonoBehaviour
{
    public int variableStart;
    public int variableEnd;
    public float duration = 1f;

    private Text txt;
    private float current;

    void Awake()
    {
        txt = GetComponent<Text>();
    }

    void OnEnable()
    {
        current = variableStart;
        txt.text = variableStart.ToString();
    }

    void Update()
    {
        float speed = Mathf.Abs(variableEnd - variableStart) / duration;
        current = Mathf.MoveTowards(current, variableEnd, speed * Time.deltaTime);
        txt.text = ((int)current).ToString();
    }
}
