/*
 * Turns an Escape key release into a back-button press for this object. It casts a ray along +Z
 * from the camera's depth at this object's position.
 */
using UnityEngine;

public class BackButtonClickSimulator : MonoBehaviour 
{
	public delegate void VoidEvent();
	
	public VoidEvent OnBackButtonPress;
	
	#region Unity Hooks
	private void Update()
	{
		if( Input.GetKeyUp( KeyCode.Escape ) )
		{
			Vector3 pos		= transform.position;
			pos.z			= Camera.main.transform.position.z;
		
			Ray ray			= new Ray( pos, new Vector3( 0, 0, 1 ) );
			RaycastHit hit;
		
			bool hitResult	= Physics.Raycast( ray, out hit );
		
			// OnBackButtonPress fires only when this object's own collider is the first thing hit
			// and the scene blocker's collider is off. Otherwise it logs why nothing happened.
			if( hitResult && OnBackButtonPress != null )
			{
				if( hit.collider == collider )
				{
					if( SceneManager.Instance.Blocker.collider.enabled == false )
					{
						OnBackButtonPress();
					}
				}
				else
				{
					//Do nothing, this is for the overlay layer	
				}
			}
			else
			{
				if( hitResult == false )
				{
					Debug.LogError("It didn't hit anything, this is bad");	
				}
				
				if( OnBackButtonPress == null )
				{
					Debug.LogWarning(" or the OnBackPress was null, this is bad." );	
				}
			}
		}
	}
	#endregion
}
