using UnityEngine;

/// <summary>
/// Counts block requests; its collider, which stops input behind it, is on while any is held.
/// </summary>
public class InputBlocker : MonoBehaviour
{
	protected int blockCount;
	
	protected void Awake()
	{
		collider.enabled = blockCount > 0;
	}
	
	public void RequestScreenBlock()
	{
		blockCount++;
		collider.enabled = true;
	}
	
	public void CompleteScreenBlock()
	{
		if (blockCount > 0)
		{
			blockCount--;
		}
		collider.enabled = blockCount > 0;
	}
	
	public void ForceScreenUnblock()
	{
		blockCount = 0;
		collider.enabled = false;
	}
}
