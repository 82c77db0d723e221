/*
 * Slides the object in. HOTween.From places its localPosition at TargetPosition, offset from the
 * current one when Relative is set, and tweens it back with an EaseOutBack overshoot. The tween's
 * end calls OnComplete.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class AnimateInLocalPositionBack : AnimateInLocalPosition
{
	public float Overshoot = 1;
	
	#region AnimateInBase overrides
	public override void AnimateIn( SceneLayer.OnCompleteDel onComplete )
	{
		base.AnimateIn( onComplete );
		
		TweenParms parms	= new TweenParms()
								.Prop( "localPosition", new PlugVector3( TargetPosition, Relative ) )
								.Delay( InDelay )
								.Ease( EaseType.EaseOutBack, Overshoot )
								.OnComplete( OnComplete );
		
		HOTween.From( transform, InDuration, parms );
	}
	#endregion
}
