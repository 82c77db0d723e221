/*
 * Slides the object out. HOTween.To moves its localPosition to TargetPosition, offset from the
 * current one when Relative is set, with an EaseInBack wind-up set by Overshoot. The tween's end
 * then calls OnComplete.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class AnimateOutLocalPositionBack : AnimateOutLocalPosition
{
	public float Overshoot = 1;
	
	#region AnimateOutBase overrides
	public override void AnimateOut( SceneLayer.OnCompleteDel onComplete )
	{
		base.AnimateOut( onComplete );
		
		TweenParms parms	= new TweenParms()
								.Prop( "localPosition", new PlugVector3( TargetPosition, Relative ) )
								.Delay( OutDelay )
								.Ease( EaseType.EaseInBack, Overshoot )
								.OnComplete( OnComplete );
		
		HOTween.To( transform, OutDuration, parms );
	}
	#endregion
}
