/*
 * Draws one ring as an annular mesh plus a highlight mesh. Both span the same radii but have their
 * own slot ranges and colours. Shape and colour come from delegates the owner must assign before
 * Initialize, which builds the meshes at once. FixedUpdate polls the delegates, eases the radii
 * toward their targets, copies the slot values and marks the view dirty; Update then rebuilds both
 * meshes at most once per frame. RingCollider reuses GetVerticies, so the collider matches the
 * drawn ring.
 */
using UnityEngine;

public class RingView : MonoBehaviour 
{
    public heightDel startHeight;
    public heightDel endHeight;
    public slotDel slots;
    public colourDel colour;
    public colourDel highlightColour;

    public MeshRenderer highlightRing;

	protected BlockManager _manager;
	
	/// <summary>
	/// The radii currently drawn; the targets come from the startHeight and endHeight delegates
	/// each fixed step.
	/// </summary>
	protected float currentStartHeight;
	protected float currentEndHeight;
	
	protected float targetStartHeight;
	protected float targetEndHeight;
	
	/// <summary>
	/// Slot positions kept as floats and rounded to whole columns when the meshes are built.
	/// </summary>
	protected float currentStartSlot;
	protected float currentEndSlot;
	
	protected float targetStartSlot;
	protected float targetEndSlot;

    protected float currentHighlightStartSlot;
    protected float currentHighlightEndSlot;

    protected float targetHighlightStartSlot;
    protected float targetHighlightEndSlot;
	
	/// <summary>
	/// Set in FixedUpdate and cleared after Update rebuilds, so several fixed steps in one frame
	/// cause only one rebuild.
	/// </summary>
	protected bool isDirty;
	
	public void Initialize( BlockManager manager )
	{	
		_manager = manager;
		
		// The ring starts as a band from radius 0 to 1, then eases toward its targets.
		currentStartHeight = 0f;
		currentEndHeight = 1f;
		
		gameObject.AddComponent<MeshFilter>();
        highlightRing.gameObject.AddComponent<MeshFilter>();
		
		UpdateMeshes();
	}
	
	void FixedUpdate()
	{
		targetEndHeight = endHeight();
		targetStartHeight = startHeight();

        slots(out targetStartSlot, out targetEndSlot, out targetHighlightStartSlot, out targetHighlightEndSlot);
		
		if( !IsSleeping() )
		{
			//Get the current min and max heights
			currentStartHeight = Mathf.Lerp(currentStartHeight, targetStartHeight, _manager.ringLerpSpeed);
			if( (Mathf.Abs(currentStartHeight - targetStartHeight) < _manager.snapThreshold ) )
			{
				currentStartHeight = targetStartHeight;
			}
			
			currentEndHeight = Mathf.Lerp(currentEndHeight, targetEndHeight, _manager.ringLerpSpeed);
			if( (Mathf.Abs(currentEndHeight - targetEndHeight) < _manager.snapThreshold) )
			{
				currentEndHeight = targetEndHeight;
			}

			//snap the slots directly since they'll never be continuious. for now.
            currentStartSlot = targetStartSlot;
            currentEndSlot = targetEndSlot;

            currentHighlightStartSlot = targetHighlightStartSlot;
            currentHighlightEndSlot = targetHighlightEndSlot;

			// Set on every non-sleeping step, even when the change is too small to see.
			isDirty = true;
		}
	}
	
	void Update () 
	{
		if (isDirty)
		{
			UpdateMeshes();
			isDirty = false;
		}	
	}
	
	protected void UpdateMeshes ()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter> ();
		
		//snap roundings
		int startSlot = Mathf.RoundToInt(currentStartSlot);
		int endSlot = Mathf.RoundToInt(currentEndSlot);
		
		UpdateMesh(meshFilter, currentStartHeight, currentEndHeight, startSlot, endSlot, colour());

        meshFilter = highlightRing.gameObject.GetComponent<MeshFilter>();
		
		//snap roundings
		startSlot = Mathf.RoundToInt(currentHighlightStartSlot);
        endSlot = Mathf.RoundToInt(currentHighlightEndSlot);

        // The highlight reuses the ring's radii.
        UpdateMesh(meshFilter, currentStartHeight, currentEndHeight, startSlot, endSlot, highlightColour());
	}

    protected void UpdateMesh( MeshFilter meshFilter, float startHeight, float endHeight, int startSlot, int endSlot, Color32 theColour )
	{
		// Zero width or zero span leaves nothing to draw, so the renderer is hidden instead.
		if (startHeight == endHeight || startSlot == endSlot)
		{
			meshFilter.renderer.enabled = false;
			return;	
		}
		else
		{
			meshFilter.renderer.enabled = true;		
		}
		
		Mesh mesh = meshFilter.mesh;
		int previousVertCount = mesh.vertexCount;
		
		//Create our verticies by slot then height instead of height the slot so we can get our vertex colours working.
		//we'll have two verts for each slot.
		
		Vector3[] verticies = GetVerticies( _manager, startHeight, endHeight, startSlot, endSlot );
		// Clearing before a size change drops the old triangles, which could index past a shorter
		// vertex array.
		if (verticies.Length != previousVertCount) 
		{
			mesh.Clear ();
		}
		
		mesh.vertices = verticies;
		
		Color32[] verticieColours = new Color32[verticies.Length];
		for (int i = 0; i < verticieColours.Length; i++) 
		{
            verticieColours[i] = theColour;
		}
		mesh.colors32 = verticieColours;
		
		//this is supposed to be a mesh shaped like a ring
		if (mesh.vertexCount != previousVertCount) 
		{
			int triangleDivisor = endSlot - startSlot;
			if (triangleDivisor < 0) triangleDivisor *= -1;
			// A span of 3 gives 6 triangles and 18 indices over 8 vertices.
			int[] triangles = new int[triangleDivisor * 2 * 3];
			
			int vertIndex = 0;
			for(int i = 0; i < triangles.Length; i+=6)
			{
				triangles[i+0] = vertIndex+3;
				triangles[i+1] = vertIndex+1;
				triangles[i+2] = vertIndex+2;
				
				triangles[i+3] = vertIndex+1;
				triangles[i+4] = vertIndex+0;
				triangles[i+5] = vertIndex+2;
				
				vertIndex+=2;
			}
			
			mesh.triangles = triangles;	
			mesh.RecalculateNormals();
		}
		
		// Bounds are refreshed every time, because the radii move even when the topology does not.
		mesh.RecalculateBounds();	
	}
	
	public static Vector3[] GetVerticies( BlockManager manager, float currentStartHeight, float currentEndHeight, int startSlot, int endSlot )
	{
		// The span is taken as a magnitude, while slotID below always counts upward from
		// startSlot.
		int slotDifference = endSlot - startSlot;
		if (slotDifference < 0)
			slotDifference *= -1;

		int numSlots = slotDifference + 1;
		int numVerts = 2 * numSlots;
		
		Vector3[] verticies = new Vector3[numVerts];
		
		//Create our verticies by slot then height instead of height the slot so we can get our vertex colours working.
		//we'll have two verts for each slot.
		int slotID = startSlot;
		for( int i = 0; i < verticies.Length; i++ )
		{
			// Slot to angle: slot 2 of 8 columns is π/2; the float cast keeps this from being
			// integer division.
			float angle = (float)slotID / manager.NumColumns * Mathf.PI * 2f;
			// Even indices are inner points at currentStartHeight and odd ones outer points;
			// slotID advances after each pair.
			if( i%2 == 0 ) //handles the even case
			{
				verticies[i] = PolarCoordinates.PolarToCartesian( new Vector2(currentStartHeight, angle), Vector2.zero );
			}
			else //handles the odd case
			{
				verticies[i] = PolarCoordinates.PolarToCartesian( new Vector2(currentEndHeight, angle), Vector2.zero );
				
				slotID++;

			}
		}
		
		return verticies;
	}
	
	public bool IsSleeping()
	{
		// Only the radii and main slots are compared; the highlight slots are not.
		return currentStartHeight == targetStartHeight && currentEndHeight == targetEndHeight
			&& currentStartSlot == targetStartSlot && currentEndSlot == targetEndSlot;
	}

    public delegate float heightDel();
    public delegate void slotDel(out float startSlot, out float endSlot, out float highlightStartSlot, out float highlightEndSlot);
    public delegate Color32 colourDel();
}
