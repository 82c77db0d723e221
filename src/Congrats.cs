/*
 * Keeps the number of rings passed to Initialize on this component.
 */
using UnityEngine;

public class Congrats : MonoBehaviour
{
	protected int numRings;
	
	public void Initialize(int numRings)
	{
		this.numRings = numRings;
	}
}
