using UnityEngine;
using DG.Tweening;

/// <summary>
/// Shows basic tweens usage
/// </summary>
public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        // The first two steps take 1 second each, so Duration() returns 2 and the X move spans the
        // whole sequence. Four yoyo loops end back at the start pose.
        Sequence mySequence = DOTween.Sequence();

        // Add a movement tween at the beginning
        mySequence.Append(target.DOMoveY(2, 1));

        // Join() makes the tween to synchronise with the one before it
        // (so it will start at the same time as it and animate together)
        mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));

        // Append a scale tween
        mySequence.Append(target.DOScaleY(0.2f, 1));

        // Insert a relative movement tween that starts when the sequence is at the 0 second mark
        mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative());

        // Sequences can have loops too
        mySequence.SetLoops(4, LoopType.Yoyo);
    }
}
