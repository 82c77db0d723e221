using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class AnimateInFadeText : AnimateInBase
{
	protected tk2dTextMesh theText;
	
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

	#region AnimateInBase overrides
	public override void AnimateIn( SceneLayer.OnCompleteDel onComplete )
	{
		base.AnimateIn( onComplete );
		
		// The target alpha is whatever the text has now, so a text mesh left at zero alpha would
		// stay invisible.
		Color c	= theText.color;
		
		// From sets the text's alpha to zero, then tweens linearly back to this colour after
		// InDelay, and the end calls the base OnComplete.
		TweenParms parms	= new TweenParms()
								.Prop( "color", new PlugColor( new Color( c.r, c.g, c.b, 0 ) ) )
								.Delay( InDelay )
								.Ease( EaseType.Linear )
								.OnComplete( OnComplete );
		
		HOTween.From( theText, InDuration, parms );
	}
	#endregion
}
