/*
 * Base for slide-in effects, holding the start position as an offset or absolute value. When the
 * object is selected, it draws green and red one-unit axis lines at the world point that position
 * resolves to.
 */
using UnityEngine;

public abstract class AnimateInLocalPosition : AnimateInBase 
{
	public Vector3	TargetPosition	= new Vector3( 0, 6.4f, 0 );
	public bool		Relative		= true;
	
	#region Unity Hooks
	protected virtual void OnDrawGizmosSelected()
	{
		Vector3 worldPosition = Relative? transform.position + TargetPosition: TargetPosition;
		
		Gizmos.color = Color.green;
		Gizmos.DrawLine( worldPosition, worldPosition + Vector3.up );
		
		Gizmos.color = Color.red;
		Gizmos.DrawLine( worldPosition, worldPosition + Vector3.right );
	}
	#endregion
}
