/*
 * Moves an object between UpLocalPosition and NormalLocalPosition over Duration with quadratic
 * in-out easing, with no completion callback.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class AnimateInput : MonoBehaviour
{
	public float Duration;
	public Vector3 UpLocalPosition;
	public Vector3 NormalLocalPosition;
	
	#region Public Methods
	public void AnimateUp()
	{
		// Killing tweens on the transform first lets a call made mid-motion take over from the
		// current position instead of fighting the earlier tween.
		HOTween.Kill( transform );
		
		TweenParms parms	= new TweenParms()
								.Prop( "localPosition", new PlugVector3( UpLocalPosition ) )
								.Ease( EaseType.EaseInOutQuad );
		
		HOTween.To( transform, Duration, parms );
	}
	
	public void AnimateDown()
	{
		HOTween.Kill( transform );
		
		TweenParms parms	= new TweenParms()
								.Prop( "localPosition", new PlugVector3( NormalLocalPosition ) )
								.Ease( EaseType.EaseInOutQuad );
		
		HOTween.To( transform, Duration, parms );
	}
	#endregion
}
