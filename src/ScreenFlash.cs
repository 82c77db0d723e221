/*
 * Flashes the camera background to FlashColor and then eases it back to the colour captured in
 * Start.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class ScreenFlash : MonoBehaviour 
{
	public Color FlashColor;
	public float fadeTime;
	public float fadeDelay;
	protected Color normalColor;
	
	protected void Start()
	{
		normalColor = camera.backgroundColor;
	}
	
	[ContextMenu("Flash Screen")]
	public void FlashScreen()
	{
		// Killing earlier tweens lets a new flash restart over one that is still in progress.
		HOTween.Kill(camera);
		camera.backgroundColor = FlashColor;
		TweenParms parms = new TweenParms().Prop("backgroundColor", new PlugColor(normalColor)).Ease(EaseType.EaseInCubic).Delay(fadeDelay);
		HOTween.To(camera, fadeTime, parms);
	}
}
