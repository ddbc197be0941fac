/*
 * Resolves the action's target GameObject and its Animator, then calls InterruptMatchTarget with
 * the completeMatch flag. The action always finishes in the same frame it enters. If there is no
 * target or no Animator, it does nothing and still finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Animator)]
	[Tooltip("Interrupts the automatic target matching. CompleteMatch will make the gameobject match the target completely at the next frame.")]
	public class AnimatorInterruptMatchTarget : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Animator))]
		[Tooltip("The target. An Animator component and a PlayMakerAnimatorProxy component are required")]
		public FsmOwnerDefault gameObject;

		[Tooltip("Will make the gameobject match the target completely at the next frame")]
		public FsmBool completeMatch;

		public override void Reset()
		{
			gameObject = null;
			// completeMatch defaults to true, so an unconfigured action snaps the object fully
			// onto the match target.
			completeMatch = true;
		}

		public override void OnEnter()
		{
			GameObject ownerDefaultTarget = Fsm.GetOwnerDefaultTarget(gameObject);
			if (ownerDefaultTarget)
			{
				Animator animator = ownerDefaultTarget.GetComponent<Animator>();
				if (animator)
				{
					animator.InterruptMatchTarget(completeMatch.Value);
				}
			}
			Finish();
		}
	}
}
