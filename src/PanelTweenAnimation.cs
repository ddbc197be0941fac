/*
 * Plays show and hide animations for a UI panel with DOTween. Awake builds reusable scale, fade
 * and move tweens for an "in" phase and an "out" phase, then rewinds them so none play yet.
 * OnEnable, or Enable when the panel is already active, runs DoIn, which restarts the in tweens.
 * DoGameObjectDisable restarts the out tweens, and the panel deactivates itself once every enabled
 * out tween completes. Completion flags shared by the tween callbacks decide when OnCompleteIn and
 * OnCompleteOut fire. While tweens run, every GraphicRaycaster tracked by CanvasTracker is
 * disabled, and a completion callback turns them back on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelTweenAnimation : MonoBehaviour
{
	/// <summary>
	/// This constant id is set on every tween of every instance of this component. The
	/// playing-tween check in DoCompleteIn and DoCompleteOut therefore also sees tweens running on
	/// other panels.
	/// </summary>
	private const int PTA_TWEEN_ID = 3333333;

	[Header("In Tween")]
	public bool In;

	private CanvasGroup canvasGroup;

	private Vector3 scaleOriginal;

	private float fadeOriginal;

	private Vector3 moveOriginal;

	private Tweener fadeIn;

	private Tweener scaleIn;

	private Tweener moveIn;

	private Tweener moveOut;

	private Tweener fadeOut;

	private Tweener scaleOut;

	public bool useScaleIn;

	public Vector3 scaleInFromValue = Vector3.zero;

	public Vector3 scaleInToValue = Vector3.one;

	public float scaleInDelay;

	public float scaleInDuration = 0.5f;

	public Ease scaleInEasing = Ease.OutBack;

	public bool useFadeIn;

	public float fadeInToValue = 1f;

	public float fadeInFromValue;

	public float fadeInDelay;

	public float fadeInDuration = 0.5f;

	public Ease fadeInEasing = Ease.OutBack;

	public bool useMoveIn;

	public Vector3 moveInFromValue = Vector3.zero;

	public float moveInDelay;

	public float moveInDuration = 0.5f;

	public Ease moveInEasing = Ease.OutBounce;

	public UnityEvent OnCompleteIn;

	/// <summary>
	/// These are per-tween completion flags. OnComplete callbacks set them, DoIn and
	/// DoGameObjectDisable clear them, and the completion methods read them.
	/// </summary>
	private bool isFadeInComplete;

	private bool isScaleInComplete;

	private bool isMoveInComplete;

	[Header("Out Tween")]
	public bool Out;

	public bool useScaleOut;

	public Vector3 scaleOutToValue = Vector3.zero;

	public float scaleOutDelay;

	public float scaleOutDuration = 0.5f;

	public Ease scaleOutEasing = Ease.InBack;

	public bool useFadeOut;

	public float fadeOutToValue;

	public float fadeOutDelay;

	public float fadeOutDuration = 0.5f;

	public Ease fadeOutEasing = Ease.InBack;

	public bool useMoveOut;

	public Vector3 moveOutToValue = Vector3.zero;

	public float moveOutDelay;

	public float moveOutDuration = 0.5f;

	public Ease moveOutEasing = Ease.OutBounce;

	public UnityEvent OnCompleteOut;

	private bool isFadeOutComplete;

	private bool isScaleOutComplete;

	private bool isMoveOutComplete;

	private void DoCompleteIn()
	{
		// Raycasts come back only when no tween carrying PTA_TWEEN_ID is playing. In that case
		// TweensById returns null rather than an empty list.
		if (DOTween.TweensById(PTA_TWEEN_ID, true) == null)
		{
			EnableRaycast();
		}
		// A phase is complete only when every tween enabled for it has reported. For example, with
		// fade and scale on and only the fade done, allComplete stays false. Disabled tweens are
		// ignored.
		bool allComplete = true;
		if (useFadeIn && !isFadeInComplete)
		{
			allComplete = false;
		}
		if (useMoveIn && !isMoveInComplete)
		{
			allComplete = false;
		}
		if (useScaleIn && !isScaleInComplete)
		{
			allComplete = false;
		}
		if (allComplete && In)
		{
			OnCompleteIn.Invoke();
		}
	}

	private void DoCompleteOut()
	{
		if (DOTween.TweensById(PTA_TWEEN_ID, true) == null)
		{
			EnableRaycast();
		}
		bool allComplete = true;
		if (useFadeOut && !isFadeOutComplete)
		{
			allComplete = false;
		}
		if (useMoveOut && !isMoveOutComplete)
		{
			allComplete = false;
		}
		if (useScaleOut && !isScaleOutComplete)
		{
			allComplete = false;
		}
		if (allComplete && Out)
		{
			OnCompleteOut.Invoke();
			// The panel hides itself only after the last out tween finishes. A later activation
			// runs OnEnable and so DoIn.
			gameObject.SetActive(false);
		}
	}

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup == null)
		{
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}
		// These values are captured before any tween changes them. moveOriginal is the destination
		// of the move-in tween, while scale-in and fade-in use their own configured to-values.
		scaleOriginal = transform.localScale;
		fadeOriginal = canvasGroup.alpha;
		moveOriginal = transform.localPosition;
		if (Out)
		{
			if (useScaleOut)
			{
				transform.localScale = scaleOriginal;
				// Auto-kill is off so the tween survives completion and can be restarted on each
				// show or hide. The Rewind after it stops the tween from playing on its own.
				scaleOut = transform.DOScale(scaleOutToValue, scaleOutDuration).SetEase(scaleOutEasing).SetDelay(scaleOutDelay).SetAutoKill(false)
					.SetId(PTA_TWEEN_ID)
					.OnComplete(delegate
					{
						isScaleOutComplete = true;
						DoCompleteOut();
					});
				scaleOut.Rewind();
			}
			if (useFadeOut)
			{
				canvasGroup.alpha = fadeOriginal;
				fadeOut = canvasGroup.DOFade(fadeOutToValue, fadeOutDuration).SetEase(fadeOutEasing).SetDelay(fadeOutDelay).SetAutoKill(false)
					.SetId(PTA_TWEEN_ID)
					.OnComplete(delegate
					{
						isFadeOutComplete = true;
						DoCompleteOut();
					});
				fadeOut.Rewind();
			}
			if (useMoveOut)
			{
				transform.localPosition = moveOriginal;
				moveOut = transform.DOLocalMove(moveOutToValue, moveOutDuration).SetEase(moveOutEasing).SetDelay(moveOutDelay).SetAutoKill(false)
					.SetId(PTA_TWEEN_ID)
					.OnComplete(delegate
					{
						isMoveOutComplete = true;
						DoCompleteOut();
					});
				moveOut.Rewind();
			}
		}
		// Without In, no in tweens are built, so DoIn can only rewind the out tweens.
		if (!In)
		{
			return;
		}
		if (useScaleIn)
		{
			transform.localScale = scaleInFromValue;
			scaleIn = transform.DOScale(scaleInToValue, scaleInDuration).SetEase(scaleInEasing).SetDelay(scaleInDelay).SetAutoKill(false)
				.SetId(PTA_TWEEN_ID)
				.OnComplete(delegate
				{
					isScaleInComplete = true;
					DoCompleteIn();
				});
			scaleIn.Rewind();
		}
		if (useFadeIn)
		{
			canvasGroup.alpha = fadeInFromValue;
			fadeIn = canvasGroup.DOFade(fadeInToValue, fadeInDuration).SetEase(fadeInEasing).SetDelay(fadeInDelay).SetAutoKill(false)
				.SetId(PTA_TWEEN_ID)
				.OnComplete(delegate
				{
					isFadeInComplete = true;
					DoCompleteIn();
				});
			fadeIn.Rewind();
		}
		if (useMoveIn)
		{
			transform.localPosition = moveInFromValue;
			moveIn = transform.DOLocalMove(moveOriginal, moveInDuration).SetEase(moveInEasing).SetDelay(moveInDelay).SetAutoKill(false)
				.SetId(PTA_TWEEN_ID)
				.OnComplete(delegate
				{
					isMoveInComplete = true;
					DoCompleteIn();
				});
			moveIn.Rewind();
		}
	}

	private void DisableRaycast()
	{
		// All raycasters held by the CanvasTracker singleton are toggled, not only the ones on
		// this panel's canvas.
		GraphicRaycaster[] graphicRaycasters = CanvasTracker.Instance.graphicRaycasters;
		foreach (GraphicRaycaster graphicRaycaster in graphicRaycasters)
		{
			graphicRaycaster.enabled = false;
		}
	}

	private void EnableRaycast()
	{
		GraphicRaycaster[] graphicRaycasters = CanvasTracker.Instance.graphicRaycasters;
		foreach (GraphicRaycaster graphicRaycaster in graphicRaycasters)
		{
			graphicRaycaster.enabled = true;
		}
	}

	public void Enable()
	{
		// When the object is already active, SetActive(true) does not raise OnEnable, so DoIn is
		// called directly. Otherwise activation raises OnEnable, which calls DoIn.
		if (gameObject.activeSelf)
		{
			DoIn();
		}
		gameObject.SetActive(true);
	}

	public void DoGameObjectDisable()
	{
		isFadeInComplete = false;
		isScaleInComplete = false;
		isMoveInComplete = false;
		isFadeOutComplete = false;
		isScaleOutComplete = false;
		isMoveOutComplete = false;
		// With Out on but no out tweens enabled, the out event fires at once, and the object is
		// deactivated in the else branch below.
		if (Out && !useScaleOut && !useFadeOut && !useMoveOut)
		{
			OnCompleteOut.Invoke();
		}
		if (Out)
		{
			if (useScaleOut || useFadeOut || useMoveOut)
			{
				DisableRaycast();
				// In tweens are paused so they stop driving the same properties while the out
				// tweens restart.
				if (useFadeIn)
				{
					fadeIn.Pause();
				}
				if (useScaleIn)
				{
					scaleIn.Pause();
				}
				if (useMoveIn)
				{
					moveIn.Pause();
				}
				if (useFadeOut)
				{
					fadeOut.Restart();
				}
				if (useScaleOut)
				{
					scaleOut.Restart();
				}
				if (useMoveOut)
				{
					moveOut.Restart();
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void DoIn()
	{
		isFadeInComplete = false;
		isScaleInComplete = false;
		isMoveInComplete = false;
		isFadeOutComplete = false;
		isScaleOutComplete = false;
		isMoveOutComplete = false;
		if (In)
		{
			// Out tweens whose property also has an in tween are paused, leaving the value for the
			// restarted in tween to take over. Out tweens with no matching in tween are rewound to
			// restore their start value.
			if (useScaleIn || useFadeIn || useMoveIn)
			{
				DisableRaycast();
				if (useFadeOut)
				{
					if (useFadeIn)
					{
						fadeOut.Pause();
					}
					else
					{
						fadeOut.Rewind();
					}
				}
				if (useScaleOut)
				{
					if (useScaleIn)
					{
						scaleOut.Pause();
					}
					else
					{
						scaleOut.Rewind();
					}
				}
				if (useMoveOut)
				{
					// Move-out is paused here and then either paused again or rewound, depending
					// on useMoveIn.
					moveOut.Pause();
					if (useMoveIn)
					{
						moveOut.Pause();
					}
					else
					{
						moveOut.Rewind();
					}
				}
				if (useFadeIn)
				{
					fadeIn.Restart();
				}
				if (useScaleIn)
				{
					scaleIn.Restart();
				}
				if (useMoveIn)
				{
					moveIn.Restart();
				}
			}
			else
			{
				// In is set but animates nothing, so the out tweens are only reset, and
				// OnCompleteIn fires below.
				if (useFadeOut)
				{
					fadeOut.Rewind();
				}
				if (useScaleOut)
				{
					scaleOut.Rewind();
				}
				if (useMoveOut)
				{
					moveOut.Rewind();
				}
			}
		}
		else
		{
			if (useFadeOut)
			{
				fadeOut.Rewind();
			}
			if (useScaleOut)
			{
				scaleOut.Rewind();
			}
			if (useMoveOut)
			{
				moveOut.Rewind();
			}
		}
		// When there is nothing to animate, no callback would ever report completion, so the in
		// event is raised here directly.
		if (In && !useScaleIn && !useFadeIn && !useMoveIn)
		{
			OnCompleteIn.Invoke();
		}
	}

	private void OnEnable()
	{
		// This runs on every activation, including the first one after Awake, so the in tweens
		// replay each time the panel is shown.
		DoIn();
	}
}
