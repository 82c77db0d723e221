/*
 * Animates a shown integer toward a target. SetNumber records the target, the gap from the current
 * value, and a time window of ScrollSpeed seconds per unit of gap. Update then interpolates across
 * that window each frame and rounds the result into CurrentNumber.
 */
using UnityEngine;

public class AccumulatingNumberText : NumberText 
{
	public float ScrollSpeed;
	
	protected int	targetNumber;
	
	protected float	startSeconds;
	protected float	targetSeconds;
	
	protected int 	distanceToTween;
	
	protected bool	hasSetCurrentNumber		= false;
	
	#region Unity Hooks
	private void Update()
	{
		if( IsSleeping() == false || hasSetCurrentNumber == false )
		{
			hasSetCurrentNumber	= true;
			// Example: going from 10 to 20 with ScrollSpeed 0.05 gives a 0.5 s window, and 0.25 s
			// in, the lerp gives 15. Mathf.Lerp clamps its fraction, so later frames land exactly
			// on the target.
			float currentNumber = Mathf.Lerp( targetNumber - distanceToTween, targetNumber, ( Time.timeSinceLevelLoad - startSeconds ) / ( targetSeconds - startSeconds ) );
			CurrentNumber		= Mathf.RoundToInt( currentNumber );
		}
	}
	#endregion

	#region NumberTextBehaviour overrides
	public override void SetNumber( int number, bool animated = true )
	{
		if( targetNumber != number )
		{
			targetNumber	= number;
			
			if( animated )
			{
				distanceToTween	= targetNumber - CurrentNumber;
				startSeconds	= Time.timeSinceLevelLoad;
				targetSeconds	= startSeconds + ScrollSpeed * Mathf.Abs( distanceToTween );
			}
			else
			{
				distanceToTween	= 0;
				startSeconds	= 0;
				targetSeconds	= 0;
				hasSetCurrentNumber	= true;
				CurrentNumber		= Mathf.RoundToInt( number );
			}
		}
	}
	#endregion
	
	#region Public Methods
	public bool IsSleeping()
	{
		return targetNumber == CurrentNumber;
	}
	#endregion
}
