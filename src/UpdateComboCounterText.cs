/*
 * Shows the shared combo count as an "N COMBO" label, polled every 0.1 seconds by a coroutine. The
 * shown number climbs toward the real count in halving steps, sliding in from the left on each
 * step. A count left unchanged for about two seconds is zeroed here, which fades the label out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UpdateComboCounterText : MonoBehaviour {
	/// <summary>
	/// Unchanged polls allowed before the reset, about two seconds at 0.1 seconds each.
	/// </summary>
	private const int RESET_INTERVAL = 20;

	public Text txt;
	private int oldNumber, resetCounter, oldCounter;
	private RectTransform rect;

	private Tweener tween, tweenFade;

	private void Awake () {
		this.rect = this.GetComponent<RectTransform> ();
	}

	private void OnEnable () {
		this.resetCounter = 0;
		StartCoroutine (this.UpdateLabel ());
	}

	private void Animate () {
		if (this.rect == null) {
			return;
		}

		if (this.tween != null) {
			this.tween.Restart ();
		} else {
			// Kept alive so later steps restart it; it starts 50 units left of the current anchor.
			this.tween = this.rect.DOAnchorPos (new Vector2 (-50, 0), 0.4f).From (true).SetEase (Ease.OutExpo).SetAutoKill (false);
		}
	}

	private IEnumerator UpdateLabel () {
		while (this.enabled) {
			int comboCounter = PlayingDataManager.Instance.comboCounter;
			if (this.oldNumber == -1) {
				this.oldNumber = comboCounter;
				this.oldCounter = comboCounter;
			}

			if (this.oldCounter == comboCounter) {
				if (this.resetCounter >= RESET_INTERVAL) {
					this.resetCounter = 0;
					PlayingDataManager.Instance.comboCounter = 0;
					this.oldCounter = comboCounter;
					comboCounter = PlayingDataManager.Instance.comboCounter;
				} else {
					this.resetCounter ++;
				}
			} else {
				this.resetCounter = 0;
				this.oldCounter = comboCounter;
			}

			if (comboCounter <= 0) {
				if (this.tweenFade != null) {
					this.tweenFade.Play ();
				} else {
					this.tweenFade = this.txt.DOFade (0, 0.5f).SetAutoKill (false);
				}
			} else {
				if (this.tweenFade != null) {
					if (this.tweenFade.IsComplete () || this.tweenFade.IsPlaying ()) {
						// Reappearing restarts the count-up from zero.
						this.tweenFade.Rewind ();
						this.oldNumber = 0;
					}
				}

				if (this.oldNumber != comboCounter) {
					Animate ();

					// Truncated halving: going from 0 toward 10, the label shows 5, 7, 8, 9, then
					// 10 once the step truncates to 0.
					int add = (int)((comboCounter - this.oldNumber)* 0.5f);

					if (add == 0) {
						this.oldNumber = comboCounter;
					} else {
						this.oldNumber += add;
					}
				}
			}

			this.txt.text = "<size=50>" + this.oldNumber.ToString () + "</size> COMBO";

			yield return new WaitForSeconds (0.1f);
		}
	}
}
