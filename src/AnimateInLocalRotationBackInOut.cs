/*
 * Rotates the object in about Z. HOTween.From starts localEulerAngles at TargetRotationZ, offset
 * from the current angle when Relative is set, and returns it with EaseInOutBack using Overshoot.
 * The tween's end calls OnComplete.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Plugins;

public class AnimateInLocalRotationBackInOut : AnimateInLocalRotation
{
	public float Overshoot = 1;
	
	#region AnimateInBase overrides
	public override void AnimateIn( SceneLayer.OnCompleteDel onComplete )
	{
		base.AnimateIn( onComplete );
		
		TweenParms parms	= new TweenParms()
								.Prop( "localEulerAngles", new PlugVector3Z( TargetRotationZ, Relative ) )
								.Delay( InDelay )
								.Ease( EaseType.EaseInOutBack, Overshoot )
								.OnComplete( OnComplete );
		
		HOTween.From( transform, InDuration, parms );
	}
	#endregion
}
