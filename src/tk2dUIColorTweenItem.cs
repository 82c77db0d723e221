/*
 * Tints the sprite on this object toward onDownColor when the tk2dUIItem is pressed and back to
 * the color captured in Awake when it is let go, instantly when tweenDuration is zero or less, or
 * else over tweenDuration by a coroutine. ButtonDown and ButtonUp only set the start and target
 * colors; a running coroutine reads them each frame, so just one tween runs at a time. With
 * canButtonBeHeldDown off, no up or release handler is hooked and each finished tween chains a
 * tween back to the up color.
 */
using System.Collections;
using UnityEngine;

public class tk2dUIColorTweenItem : MonoBehaviour
{
	#region Fields
	
	public Color onDownColor = Color.white;
	public float tweenDuration = .05f;
	public tk2dUIItem uiItem;
	public bool UseOnReleaseInsteadOfOnUp
	{
		get
		{
			return useOnReleaseInsteadOfOnUp;
		}
	}
	public bool canButtonBeHeldDown = true;
	
	#endregion
	
	#region Methods
	
	private void Awake ()
	{
		theSprite = GetComponent<tk2dBaseSprite>();
		
		if (theSprite == null)
		{
			Debug.LogError("The sprite is null");
		}
		
		onUpColor = theSprite.color;
	}

    private void OnEnable ()
	{
        if (uiItem)
		{
            uiItem.OnDown += ButtonDown;
            if (canButtonBeHeldDown)
			{
				// The flag chooses which event ends a press; change it only while disabled, since
				// OnDisable unhooks whichever event the flag names at that time.
				if (useOnReleaseInsteadOfOnUp)
				{
					uiItem.OnRelease += ButtonUp;
				}
				else
				{
            		uiItem.OnUp += ButtonUp;
				}
			}
        }
		
		// Clears tween state left by a coroutine that stopped when the object was deactivated; a
		// stale in-progress flag would block every later tween.
		internalTweenInProgress = false;
		tweenTimeElapsed = 0f;
		theSprite.color = onUpColor;
    }
    
	private void OnDisable ()
	{
        if (uiItem)
		{
            uiItem.OnDown -= ButtonDown;
            if (canButtonBeHeldDown)
			{
				if (useOnReleaseInsteadOfOnUp)
				{
					uiItem.OnRelease -= ButtonUp;
				}
				else
				{
            	    uiItem.OnUp -= ButtonUp;
				}
			}
        }
    }

    private void ButtonDown ()
	{
		if (tweenDuration <= 0f)
		{
			theSprite.color = onDownColor;
		}
		else
		{
			// Each press fades from the up color, not from wherever a running tween had reached.
			theSprite.color = onUpColor;
			tweenTargetColor = onDownColor;
			tweenStartingColor = theSprite.color;
			if (!internalTweenInProgress)
			{
				StartCoroutine(ColorTween());
				internalTweenInProgress = true;
			}
		}
    }
	
    private void ButtonUp ()
	{
		if (tweenDuration <= 0f)
		{
			theSprite.color = onUpColor;
		}
		else
		{
			tweenTargetColor = onUpColor;
			tweenStartingColor = theSprite.color;
			// A running tween takes the new colors without resetting its elapsed time; e.g. at
			// 0.03 of 0.05 s it continues at 60% between the current color and the new target.
			if (!internalTweenInProgress)
			{
				StartCoroutine(ColorTween());
				internalTweenInProgress = true;
			}
		}
    }
	
	private IEnumerator ColorTween()
	{
		tweenTimeElapsed = 0;
		
		while (tweenTimeElapsed < tweenDuration)
		{
			theSprite.color = Color.Lerp(tweenStartingColor, tweenTargetColor, tweenTimeElapsed / tweenDuration);
			
			yield return null;
			
			// Uses tk2dUITime.deltaTime as the time step.
			tweenTimeElapsed += tk2dUITime.deltaTime;
		}
		
		theSprite.color = tweenTargetColor;
		
		internalTweenInProgress = false;
		
		// Without a hold, a press plays the down tween and then an up tween of the same length, 2
		// × tweenDuration in all.
		if (!canButtonBeHeldDown)
		{
			if (tweenDuration <= 0f)
			{
				theSprite.color = onUpColor;
			}
			else
			{
				tweenTargetColor = onUpColor;
				tweenStartingColor = theSprite.color;
				StartCoroutine(ColorTween());
				internalTweenInProgress = true;
			}
		}
	}
	
	public void InternalSetUseOnReleaseInsteadOfOnUp(bool state)
	{
		useOnReleaseInsteadOfOnUp = state;
	}
	
	#endregion
	
	#region Private Fields
	
	private Color onUpColor;
	[SerializeField] private bool useOnReleaseInsteadOfOnUp;
	private bool internalTweenInProgress;
	private float tweenTimeElapsed;
	private tk2dBaseSprite theSprite;
	private Color tweenTargetColor = Color.white;
	private Color tweenStartingColor = Color.white;
	
	#endregion
}
