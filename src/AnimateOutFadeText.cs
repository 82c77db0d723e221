/*
 * Fades a tk2d text mesh out. HOTween.To tweens its alpha linearly to zero, keeping RGB, over
 * OutDuration after OutDelay, then calls the base OnComplete. The text is left transparent rather
 * than hidden.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class AnimateOutFadeText : AnimateOutBase
{
	protected tk2dTextMesh	theText;
	
	#region Unity Hooks
	protected virtual void Awake()
	{
		theText = GetComponent<tk2dTextMesh>();
		
		if( theText == null )
		{
			Debug.LogError( "The sprite is null" );
		}
	}
	#endregion

	#region AnimateOutBase overrides
	public override void AnimateOut( SceneLayer.OnCompleteDel onComplete )
	{
		base.AnimateOut( onComplete );
		
		Color c	= theText.color;
		
		TweenParms parms	= new TweenParms()
								.Prop( "color", new PlugColor( new Color( c.r, c.g, c.b, 0 ) ) )
								.Delay( OutDelay )
								.Ease( EaseType.Linear )
								.OnComplete( OnComplete );
		
		HOTween.To( theText, OutDuration, parms );
	}
	#endregion
}
