/*
 * Animator state behaviour that sets the first TrailRenderer under the animator's object to
 * EnableDuringAnim when the state is entered and to the opposite value when it exits.
 */
using UnityEngine;

public class TrailRenderAnim : StateMachineBehaviour
	{
		public bool EnableDuringAnim = true;

		private TrailRenderer _trailRenderer;

		override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
		{
			// Once found, the renderer is cached; until then, the lookup is retried on each entry
			// or exit.
			if( _trailRenderer == null && animator != null )
			{
				_trailRenderer = animator.GetComponentInChildren<TrailRenderer>();
			}
			if( _trailRenderer != null )
			{
				_trailRenderer.enabled = EnableDuringAnim;
			}
		}

		override public void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
		{
			if( _trailRenderer == null && animator != null )
			{
				_trailRenderer = animator.GetComponentInChildren<TrailRenderer>();
			}
			if( _trailRenderer != null )
			{
				_trailRenderer.enabled = !EnableDuringAnim;
			}
		}
	}
