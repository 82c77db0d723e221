/*
 * Shrinks the object out. HOTween.To scales localScale to zero after OutDelay with an EaseInBack
 * wind-up set by Overshoot, then calls OnComplete, leaving the object at zero scale.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class AnimateOutLocalScaleBack : AnimateOutBase
{
	public float Overshoot = 1;
	
	#region AnimateOutBase overrides
	public override void AnimateOut( SceneLayer.OnCompleteDel onComplete )
	{
		base.AnimateOut( onComplete );
		
		TweenParms parms	= new TweenParms()
								.Prop( "localScale", new PlugVector3( Vector3.zero ) )
								.Delay( OutDelay )
								.Ease( EaseType.EaseInBack, Overshoot )
								.OnComplete( OnComplete );
		
		HOTween.To( transform, OutDuration, parms );
	}
	#endregion
}
