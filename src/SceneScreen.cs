/*
 * Base class for screens. It plays entry and exit animations on every AnimateInBase or
 * AnimateOutBase in its children and signals completion only after all of them finish. The two
 * counters track finished animators against the total. When leaving, the screen runs Cleanup,
 * calls the callback and then destroys its own GameObject.
 */
using UnityEngine;

public class SceneScreen : MonoBehaviour 
{
	protected int onCompleteTargetCount;
	protected int onCompleteCurrentCount; // This is the current count
	protected bool thisHasBeenDestroyed;
	
	[ContextMenu("Test AnimateIn")]
	public virtual void TestAnimateIn()
	{
		AnimateInBase[] animators = GetComponentsInChildren<AnimateInBase>();
		
		foreach (AnimateInBase animator in animators)
		{
			animator.AnimateIn(null);
		}
	}
	
	[ContextMenu("Test AnimateOut")]
	public virtual void TestAnimateOut()
	{
		AnimateOutBase[] animators = GetComponentsInChildren<AnimateOutBase>();
		
		foreach (AnimateOutBase animator in animators)
		{
			animator.AnimateOut(null);
		}
	}
	
	public virtual void EnterScreen(SceneLayer.OnCompleteDel onComplete)
	{
		onCompleteCurrentCount = 0;
		AnimateInBase[] animators = GetComponentsInChildren<AnimateInBase>();
		onCompleteTargetCount = animators.Length;
		// With no animators the callback fires at once, because no animation would ever finish to
		// raise the count.
		if (onCompleteTargetCount == 0)
		{
			onComplete();
		}
		else
		{
			foreach (AnimateInBase animator in animators)
			{
				animator.AnimateIn(delegate() { 
					onCompleteCurrentCount++;
					if (onCompleteCurrentCount == onCompleteTargetCount)
					{
						onComplete();
					}
				});
			}
		}
	}
	
	public virtual void LeaveScreen(SceneLayer.OnCompleteDel onComplete)
	{
		onCompleteCurrentCount = 0;
		AnimateOutBase[] animators = GetComponentsInChildren<AnimateOutBase>();
		onCompleteTargetCount = animators.Length;
		if (onCompleteTargetCount == 0)
		{
			Cleanup();
			thisHasBeenDestroyed = true;
			onComplete();
			Destroy(gameObject);
		}
		else
		{
			foreach (AnimateOutBase animator in animators)
			{
				animator.AnimateOut(delegate() { 
					// The flag keeps late callbacks that arrive after destruction from counting
					// again or calling onComplete a second time.
					if (!thisHasBeenDestroyed)
					{
						onCompleteCurrentCount++;
						if (onCompleteCurrentCount == onCompleteTargetCount)
						{
							Cleanup();
							thisHasBeenDestroyed = true;
							onComplete();
							Destroy(gameObject);
						}
					}
				});
			}
		}
	}
	
	/// <summary>
	/// Subclasses override this to release their resources before the GameObject is destroyed.
	/// </summary>
	protected virtual void Cleanup()
	{
		
	}
}
