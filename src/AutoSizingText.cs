/*
 * Fits text inside the fixed Bounds box by shrinking a uniform scale, and copies the same text and
 * scale to an optional shadow mesh. It also draws the box when the object is selected.
 */
using UnityEngine;

public class AutoSizingText : MonoBehaviour 
{
	public tk2dTextMesh TextMesh;
	public Bounds		Bounds;
	public tk2dTextMesh	ShadowTextMesh;
	
	#region Public Methods
	public void SetText( string text )
	{
		Bounds estBounds	= TextMesh.GetEstimatedMeshBoundsForString( text );
		
		float scaleX	= 1;
		if( estBounds.size.x > Bounds.size.x )
		{
			scaleX	= Bounds.size.x / estBounds.size.x;
		}
		
		float scaleY	= 1;
		if( estBounds.size.y > Bounds.size.y )
		{
			scaleY	= Bounds.size.y / estBounds.size.y;
		}
		
		// Each axis only ever shrinks, and the smaller factor wins to keep proportions. Text
		// estimated at 8x2 in a 4x4 box gives 0.5 and 1, so the scale is 0.5. Text that fits stays
		// at 1.
		float scaleFactor = Mathf.Min( scaleX, scaleY );
		
		Vector3 scale	= new Vector3( scaleFactor, scaleFactor, scaleFactor );
		
		TextMesh.scale	= scale;
		TextMesh.text	= text;
		
		if( ShadowTextMesh != null ) 
		{
			ShadowTextMesh.scale	= scale;
			ShadowTextMesh.text		= text;
		}
	}
	#endregion
	
	#region Unity Hooks
	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube( transform.position + Bounds.center, Bounds.size );
	}
	#endregion
}
