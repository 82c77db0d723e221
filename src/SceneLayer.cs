using UnityEngine;

/// <summary>
/// Hosts one screen at a time and swaps screens by animating the old one out before the new one in.
/// </summary>
public class SceneLayer : MonoBehaviour 
{
	public InputBlocker BackSideBlocker;
	
	protected SceneScreen currentScreen;
	
	public delegate void OnCompleteDel();
	
	public void TransitionToScreen(SceneScreen screen, OnCompleteDel onComplete = null)
	{
		// Hide the screen to give us a blank slate
		if (screen != null)
		{
			screen.gameObject.SetActive(false);
		}
		
		// Hide things while we are transitioning
		SceneManager.Instance.Blocker.RequestScreenBlock();
		// Both blocks are taken before any animation; the main blocker is released only after the
		// new screen has animated in.
		BackSideBlocker.RequestScreenBlock();
		
		// First tell the current screen (if one) to animate out
		OnCompleteDel enterDel = delegate()
		{
			OnCompleteDel finishedDel = delegate() {
				if (onComplete != null)
				{
					onComplete();
				}
				// We're done hiding things now because it has animated in
				SceneManager.Instance.Blocker.CompleteScreenBlock();
			};
			
			// Assigned only after the old screen has left, so a null target leaves the layer
			// empty.
			currentScreen = screen;
			
			if (currentScreen != null)
			{
				screen.transform.parent = this.transform;
				screen.transform.localPosition = Vector3.zero;

				screen.gameObject.SetActive(true);
				screen.EnterScreen(finishedDel);	
			}
			else
			{
				// With no new screen nothing covers the back side, so that blocker is forced off
				// rather than released once.
				BackSideBlocker.ForceScreenUnblock();
				finishedDel();
			}
		};
		
		// The old screen destroys itself after calling back, so the new one must not enter before
		// that callback.
		if (currentScreen != null)
		{
			currentScreen.LeaveScreen(delegate()
			{
				enterDel();
			});
		}
		else
		{
			enterDel();
		}
	}
}
