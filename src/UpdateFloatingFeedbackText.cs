/*
 * Shows a floating kill or miss label that slides upward, either on demand through Animate or from
 * a coroutine that polls the zombie score every 0.1 seconds. Animate builds one tween on its first
 * call and restarts that same tween on later calls.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class UpdateFloatingFeedbackText : MonoBehaviour {
	public Text txt;

	//Declaring class of type Tween 
	private Tweener tween;

	private int oldNumber;

	void Awake ()
	{
	
		rect = GetComponent<RectTransform>();

	}

	void OnEnable ()
	{
	}

	public void Animate(bool hitTrueMissFalse = false)
	{

		if (rect == null) {
			return;
		}

		if (hitTrueMissFalse == true) {
			
			txt.text = "+1 KILL";
			txt.color = Color.red;

		} else {
			
			txt.text = "-1 MISS";
			txt.color = Color.blue;

		}

		if (tween != null) {
			
			tween.Restart ();

		} else {
			
			// Moves the anchor 300 units up from where it starts, over one second;
			// SetAutoKill(false) keeps the tween alive so Restart can reuse it.
			tween = rect.DOAnchorPos (new Vector2 (0, 300)
			          , 1)
				.SetRelative()
				.SetEase (Ease.Linear)
				.SetAutoKill(false);
			
		}


	}
		



	private RectTransform rect;

	IEnumerator UpdateLabel ()
	{
		while (enabled) {

			int zombieScore = PlayingDataManager.Instance.zombieScore;
			if (oldNumber == -1)
				oldNumber = zombieScore;

			int direction = 0;
			if (oldNumber < zombieScore) {
				direction = 1;	
			} else if (oldNumber > zombieScore) {
				direction = -1;
			}

			if (oldNumber != zombieScore) {

				txt.enabled = true;

				Animate (false);
				// Closes half the gap per poll, truncated toward zero: going from 0 to 5 the label
				// steps through 2, 3 and 4, then add is 0 and it snaps to 5.
				int add = (int)((zombieScore - oldNumber) * 0.5F);
				if ((zombieScore - oldNumber) > 0) {
					
					txt.color = new Color (1, 0, 0);

				}
				if ((zombieScore - oldNumber) < 0) {
					
					txt.color = new Color (0, 0, 1);

				}


				if (add == 0) {
					
					oldNumber = zombieScore;

				} else {
					oldNumber += add;
				}

			} else {
				// check to see if tween is done, 
				if (tween != null) {
					if (tween.IsComplete () == true || tween.IsPlaying () == false) {
						txt.enabled = false;
					}
				}
				if (tween == null) {
					txt.enabled = false;
				}
			}

			if (direction == 1) {
				
				txt.text = "+1 KILL";

			}

			if (direction == -1) {
				
				txt.text = "-1 MISS";

			}
			yield return new WaitForSeconds (0.1F);
		}	
	}
}
