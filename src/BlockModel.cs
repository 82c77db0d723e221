using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

/// <summary>
/// One block of a BlockManager's board. It stands in the middle of its slot, facing the board's
/// centre, and eases around and across the rings to each new slot. A new block comes out from the
/// centre. When its run clears it pops, shows its points and shrinks away.
/// </summary>
public class BlockModel : MonoBehaviour
{
	#region Protected Fields
	protected BlockManager manager;
	protected int colourIndex;
	protected bool placed;
	protected bool destroying;
	protected float currentColumn;
	protected float currentRing;
	protected float targetColumn;
	protected float targetRing;
	#endregion
	
	public bool Destroyed { get; protected set; }
	
	#region Public Methods
	public void Initialize(BlockManager manager, int colourIndex)
	{
		this.manager = manager;
		this.colourIndex = colourIndex;
		GetComponent<tk2dBaseSprite>().color = manager.colours[colourIndex];
	}
	
	public int GetColour()
	{
		return colourIndex;
	}
	
	public void MovePosition(float column, int ring, bool ease)
	{
		targetColumn = column;
		targetRing = ring;
		if (!placed)
		{
			// Ring coordinate of radius zero, the board's centre.
			placed = true;
			currentColumn = column;
			currentRing = -manager.baseHeight / manager.blockHeight - 0.5f;
		}
		if (!ease)
		{
			currentColumn = column;
			currentRing = ring;
		}
		UpdatePlace();
	}
	
	/// <summary>
	/// A block being destroyed never sleeps, so the board does not settle until it is removed.
	/// </summary>
	public bool IsSleeping()
	{
		return placed && !destroying && currentColumn == targetColumn && currentRing == targetRing;
	}
	
	public void Destory(int score, float delay)
	{
		Destroyed = true;
		destroying = true;
		StartCoroutine(DestroyCoroutine(score, delay));
	}
	#endregion
	
	#region Unity Hooks
	protected void Update()
	{
		if (placed)
		{
			currentColumn = Approach(currentColumn, targetColumn);
			currentRing = Approach(currentRing, targetRing);
			UpdatePlace();
		}
	}
	#endregion
	
	#region Protected Methods
	protected float Approach(float current, float target)
	{
		current = Mathf.Lerp(current, target, manager.lerpSpeed);
		return Mathf.Abs(current - target) < manager.snapThreshold ? target : current;
	}
	
	protected void UpdatePlace()
	{
		float angle = (currentColumn + 0.5f) / manager.NumColumns * Mathf.PI * 2f;
		float radius = manager.baseHeight + (currentRing + 0.5f) * manager.blockHeight;
		transform.localPosition = PolarCoordinates.PolarToCartesian(new Vector2(radius, angle), Vector2.zero);
		transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle * Mathf.Rad2Deg - 90f));
		if (!destroying)
		{
			transform.localScale = new Vector3(manager.blockScale.x, manager.blockScale.y, 1);
		}
	}
	
	protected IEnumerator DestroyCoroutine(int score, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		manager.ScoreNumberCacheComponent.ShowScore(score, transform.position);
		TweenParms parms = new TweenParms()
			.Prop("localScale", new PlugVector3(transform.localScale * manager.DestoryOvershoot))
			.Ease(EaseType.EaseOutBack);
		HOTween.To(transform, manager.DestoryInTime, parms);
		yield return new WaitForSeconds(manager.DestoryInTime);
		
		parms = new TweenParms()
			.Prop("localScale", new PlugVector3(Vector3.zero))
			.Ease(EaseType.EaseInBack);
		HOTween.To(transform, manager.DestoryOutTime, parms);
		yield return new WaitForSeconds(manager.DestoryOutTime);
		
		manager.RemoveBlockView(this);
		Destroy(gameObject);
	}
	#endregion
}
