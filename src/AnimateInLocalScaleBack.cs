/*
 * Pops the object in from nothing. HOTween.From starts localScale at zero and grows it back to its
 * current scale with an EaseOutBack overshoot after InDelay. The tween's end then calls
 * OnComplete.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class AnimateInLocalScaleBack : AnimateInBase
{
	public float Overshoot = 1;
	
	#region AnimateInBase overrides
	public override void AnimateIn( SceneLayer.OnCompleteDel onComplete )
	{
		base.AnimateIn( onComplete );
		
		TweenParms parms	= new TweenParms()
								.Prop( "localScale", new PlugVector3( Vector3.zero ) )
								.Delay( InDelay )
								.Ease( EaseType.EaseOutBack, Overshoot )
								.OnComplete( OnComplete );
		
		HOTween.From( transform, InDuration, parms );
	}
	#endregion
}
