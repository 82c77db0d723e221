/*
 * Shows countdown and end-of-round messages on one tk2d sprite. Each Show call swaps the sprite
 * frame and pops it in from zero scale with EaseOutBack. For the final messages it also fades the
 * sprite out, then hides the renderer. The renderer starts hidden, and each call cancels the
 * previous call's tweens.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class TimeModeCountDown : MonoBehaviour 
{
	public float	OutOfMovesInDelay	= 0.5f;
	
	public float	scaleInTime;
	public float	scaleInBackOvershoot;
	
	public float	GoFadeTime;
	public float	GoFadeDelay;
	
	public float	TimeUpFadeTime;
	public float	TimeUpDelay;
	
	protected tk2dBaseSprite	baseSprite;
	
	#region Unity Hooks
	protected void Start()
	{
		baseSprite				= GetComponent<tk2dBaseSprite>();
		baseSprite.renderer.enabled	= false;
	}
	#endregion
	
	#region Animations
	internal void ShowCountdown( int secondsLeft )
	{
		// The values 3, 2 and 1 show their digit and stay on screen. Any other value, including 0
		// or a negative, shows the go sprite, which fades out.
		if( secondsLeft == 3 )
		{
			ShowSprite( "Countdown3", false, 0, 0, 0 );
		}
		else if( secondsLeft == 2 )
		{
			ShowSprite( "Countdown2", false, 0, 0, 0 );
		}
		else if( secondsLeft == 1 )
		{
			ShowSprite( "Countdown1", false, 0, 0, 0 );
		}
		else
		{
			ShowSprite( "CountdownGo", true, GoFadeTime, GoFadeDelay, 0 );
		}
	}
	
	internal void ShowTimeUp()
	{
		ShowSprite( "TimeUp", true, TimeUpFadeTime, TimeUpDelay, 0 );
	}
	
	internal void ShowFinished()
	{
		// Unlike the time-up message, this one waits OutOfMovesInDelay before scaling in, while
		// its fade uses the same time and delay.
		ShowSprite( "CountdownFinished", true, TimeUpFadeTime, TimeUpDelay, OutOfMovesInDelay );
	}
	
	protected void ShowSprite( string spriteName, bool fade, float fadeTime, float fadeDelay, float inDelay )
	{
		// Killing both the colour tween and the scale tween stops an older fade from hiding the
		// new sprite partway through.
		HOTween.Kill( baseSprite );
		HOTween.Kill( transform );
		
		baseSprite.SetSprite( spriteName );
		baseSprite.color				= Color.white;
		baseSprite.transform.localScale	= Vector3.zero;
		baseSprite.renderer.enabled		= true;
		
		TweenParms parms	= new TweenParms()
								.Prop( "localScale", new PlugVector3( Vector3.one ) )
								.Ease( EaseType.EaseOutBack, scaleInBackOvershoot )
								.Delay( inDelay );
		
		HOTween.To( transform, scaleInTime, parms );

		if( fade )
		{
			parms	= new TweenParms()
								.Prop( "color", new PlugColor( new Color( 1, 1, 1, 0 ) ) )
								.Ease( EaseType.Linear )
								.Delay( fadeDelay )
								.OnComplete( delegate() { baseSprite.renderer.enabled = false; } );
			
			HOTween.To( baseSprite, fadeTime, parms );
		}
	}
	#endregion
}
