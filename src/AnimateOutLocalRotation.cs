/*
 * Base for rotate-out effects holding a Z angle. When selected, it draws a one-unit line from the
 * object along up rotated to that angle, added to the current Z when Relative is set.
 */
using UnityEngine;

public abstract class AnimateOutLocalRotation : AnimateOutBase
{
	public float TargetRotationZ;
	public bool  Relative = true;
	
	#region Unity Hooks
	protected virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		
		float worldZRotation = Relative? transform.eulerAngles.z + TargetRotationZ: TargetRotationZ;
		Vector3 worldRotation = Quaternion.Euler( new Vector3( 0, 0, worldZRotation ) ) * Vector3.up;
		Gizmos.DrawLine( transform.position, transform.position + worldRotation );
	}
	#endregion
}
