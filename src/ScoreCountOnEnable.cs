using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts its Text from variableStart up to variableEnd each time it is enabled. With both equal
/// there is nothing to count, and the text is left as it is.
/// </summary>
public class ScoreCountOnEnable : MonoBehaviour
{
    public int variableStart;
    public int variableEnd;
    public float duration = 1f;

    private Text txt;
    private float current;
    private bool counting;

    void Awake()
    {
        txt = GetComponent<Text>();
    }

    void OnEnable()
    {
        counting = variableStart != variableEnd;
        current = variableStart;
        if (counting)
        {
            txt.text = variableStart.ToString();
        }
    }

    void Update()
    {
        if (!counting)
        {
            return;
        }
        float speed = Mathf.Abs(variableEnd - variableStart) / duration;
        current = Mathf.MoveTowards(current, variableEnd, speed * Time.deltaTime);
        txt.text = ((int)current).ToString();
        counting = current != variableEnd;
    }
}
