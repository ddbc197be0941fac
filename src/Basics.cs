using UnityEngine;
using DG.Tweening;

/// <summary>
/// Shows basic tweens usage
/// </summary>
public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    /// <summary>
    /// Both cubes run the same endless yoyo move, one through a shortcut and one through
    /// DOTween.To. SetRelative makes (-2, 2, 0) an offset from each start position.
    /// </summary>
    void Start()
    {
        // Init DOTween with recommended options

        DOTween.Init(recycleAllByDefault: false, useSafeMode: true,
                     logBehaviour: LogBehaviour.ErrorsOnly);

        // There are two ways of accessing all the DOTween methods:

        // 1 USING Shortcut EXTENSION METHODS (preferred)
        // like transform.DOMove(...), rigidbody.DORotate(...), image.DOFade(...) and others.
        // For these to work the namespace DG.Tweening must be included at the top of the script
        // (as’s it’s been done here with "using DG.Tweening;")

        cubeA.DOMove(new Vector3(-2, 2, 0), 1)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo);

        // 2 USING DOTween.To
        // In this case you have to specify a getter and a setter for the tween to update
        // (done here with lambdas).

        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1)
               .SetRelative()
               .SetLoops(-1, LoopType.Yoyo);
    }
}
