using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the scene's raycasters, which panels turn off while they animate.
/// </summary>
public class CanvasTracker : MonoBehaviour
{
    private static CanvasTracker instance_;
    public static CanvasTracker Instance
    {
        get { return instance_; }
    }

    public GraphicRaycaster[] graphicRaycasters;

    void Awake()
    {
        instance_ = this;
    }
}
