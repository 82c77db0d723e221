/*
 * Shows a number in a text mesh and, when animated, scales the transform up to Overshoot and back
 * to one. When Fade is on, each new number makes the text fully opaque, and Update counts idle
 * time so the text fades out after FadeAfterSeconds. An instance with a FadeMaster skips its own
 * timer and fades out whenever the master raises OnFade, which DoFadeOut and FadeImmediate both
 * raise.
 */
#region Using Statements
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
#endregion

public class BouncyNumberText : NumberText
{
	#region delegate

	public delegate void FadeEvent();
	#endregion

	#region Fields

	public FadeEvent OnFade;

	public float BounceDuration;
	public float Overshoot;
	
	public bool Fade;
	public float FadeAfterSeconds;
	public float FadeDuration;
	
	public BouncyNumberText FadeMaster;
	
	#endregion
	
	#region Private Fields

	protected float sleepTime;
	protected bool isFaded = true;
	
	#endregion
	
	#region Public Methods
	
	public override void SetNumber(int number, bool animated = true)
	{
		if (animated)
		{
			// Force update if we're in the middle of an animation
			HOTween.Complete(transform);
			// The first Complete finishes the overshoot tween, whose OnComplete starts the return
			// tween; the second finishes that return so scale is back at one before a new bounce.
			HOTween.Complete(transform);
		}

		CurrentNumber = number;
		// Restarts the idle countdown so the fade-out is timed from this change.
		sleepTime = 0;
		
		DoFadeIn();
		
		if (animated)
		{
			TweenParms overshootParms = new TweenParms()
				.Prop("localScale", new PlugVector3(Vector3.one * Overshoot))
				.Ease(EaseType.EaseOutSine)
				.OnComplete(delegate()
				{
					TweenParms bounceParms = new TweenParms()
						.Prop("localScale", new PlugVector3(Vector3.one))
						.Ease(EaseType.EaseInSine);
					
					HOTween.To(transform, BounceDuration / 2f, bounceParms);
				});
			
			// Each half takes half of BounceDuration; e.g. 0.4 gives 0.2 s out to Overshoot and
			// 0.2 s back to one.
			HOTween.To(transform, BounceDuration / 2f, overshootParms);
		}
	}
	
	#endregion
	
	#region Methods
	
	protected virtual void OnEnable()
	{
		if (FadeMaster != null)
		{
			// Hooked while enabled and unhooked in OnDisable, so a disabled instance does not
			// follow its master's fades.
			FadeMaster.OnFade += DoFadeOut;
		}
	}
	
	protected virtual void OnDisable()
	{
		if (FadeMaster != null)
		{
			FadeMaster.OnFade -= DoFadeOut;
		}
	}
	
	private void Update()
	{
		// Instances with a FadeMaster never time out on their own.
		if (Fade && !isFaded && FadeMaster == null)
		{
			sleepTime += Time.deltaTime;
			if (sleepTime >= FadeAfterSeconds)
			{
				DoFadeOut();
				sleepTime = 0;
			}
		}
	}
	
	private void DoFadeIn()
	{
		if (Fade)
		{
			// Finishes any fade-out tween on the mesh first so it cannot overwrite the alpha set
			// below.
			HOTween.Complete(TextMesh);
			isFaded = false;
			Color fadeInTarget = TextMesh.color;
			fadeInTarget.a = 1;
			TextMesh.color = fadeInTarget;
		}
	}
	
	protected void DoFadeOut()
	{
		if (Fade)
		{
			Color fadeOutTarget = TextMesh.color;
			fadeOutTarget.a = 0;
			TweenParms parms = new TweenParms()
				.Prop("color", new PlugColor(fadeOutTarget))
				.Ease(EaseType.Linear);
			
			HOTween.To(TextMesh, FadeDuration, parms);
			// Marked faded while the tween still runs, which stops Update from counting.
			isFaded = true;
			
			if (OnFade != null)
			{
				OnFade();
			}
		}
	}
	
	public void FadeImmediate()
	{
		Color fadeOutTarget = TextMesh.color;
		fadeOutTarget.a = 0;
		TextMesh.color = fadeOutTarget;
		isFaded = true;
		
		if (OnFade != null)
		{
			OnFade();
		}
	}
	
	#endregion
}
