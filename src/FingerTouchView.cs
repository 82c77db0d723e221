/*
 * Animates a tk2d finger sprite: Awake makes it transparent, Show and Hide tween its alpha with
 * HOTween, Touch and Release swap its scale, and both kinds of move turn a path into a coroutine
 * through StartMove. StartMove first stops every coroutine on the component, so a new move
 * replaces one still running instead of competing with it.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

/// <summary>
/// The tutorial's finger. It fades in and out, shows a press, and moves to points given relative
/// to CartesianOrigin, either straight or around that origin; each move says how long it takes.
/// </summary>
public class FingerTouchView : MonoBehaviour
{
	public float FadeInOutDuration = 0.5f;
	public float Speed = 3f;
	public float TouchScale = 0.8f;
	
	protected Vector3 cartesianOrigin;
	protected tk2dBaseSprite sprite;
	
	public delegate void MoveDel(Vector3 newPosition);
	protected delegate Vector3 PathDel(float t);
	
	public Vector3 CartesianOrigin
	{
		set { cartesianOrigin = value; }
	}
	
	#region Unity Hooks
	protected void Awake()
	{
		// Hidden until Show.
		sprite = GetComponent<tk2dBaseSprite>();
		Color c = sprite.color;
		c.a = 0;
		sprite.color = c;
	}
	#endregion
	
	#region Public Methods
	public void Show()
	{
		FadeTo(1);
	}
	
	public void Hide()
	{
		FadeTo(0);
	}
	
	public void Touch()
	{
		transform.localScale = Vector3.one * TouchScale;
	}
	
	public void Release()
	{
		transform.localScale = Vector3.one;
	}
	
	public float Move(Vector2 target)
	{
		Vector3 start = transform.position;
		Vector3 end = WorldTarget(target);
		return StartMove(Vector2.Distance(start, end) / Speed, t => start + (end - start) * t, null);
	}
	
	/// <summary>
	/// Moves along the arc around CartesianOrigin, the shorter way round, calling onMove with each
	/// new world position.
	/// </summary>
	public float MovePolar(Vector2 target, MoveDel onMove)
	{
		float z = transform.position.z;
		Vector2 from = PolarCoordinates.CartesianToPolar(transform.position, cartesianOrigin);
		Vector2 to = PolarCoordinates.CartesianToPolar(WorldTarget(target), cartesianOrigin);
		// Wraps the angle change into [-π, π] so the arc goes the short way round. For example,
		// going from 0.1 to 6.2 rad gives 6.1, which becomes about -0.18.
		float turn = to.y - from.y;
		if (turn > Mathf.PI)
		{
			turn -= 2f * Mathf.PI;
		}
		else if (turn < -Mathf.PI)
		{
			turn += 2f * Mathf.PI;
		}
		// The length is the arc at the mean radius plus the radial change. For example, radii 2
		// and 4 over a quarter turn give π/2·3 + 2 ≈ 6.71, which is about 2.24 s at Speed 3.
		float length = Mathf.Abs(turn) * (from.x + to.x) / 2f + Mathf.Abs(to.x - from.x);
		return StartMove(length / Speed, t => {
			Vector3 point = PolarCoordinates.PolarToCartesian(new Vector2(from.x + (to.x - from.x) * t, from.y + turn * t), cartesianOrigin);
			point.z = z;
			return point;
		}, onMove);
	}
	#endregion
	
	#region Protected Methods
	protected Vector3 WorldTarget(Vector2 target)
	{
		Vector3 end = cartesianOrigin + (Vector3)target;
		end.z = transform.position.z;
		return end;
	}
	
	protected void FadeTo(float alpha)
	{
		// Kills any earlier fade first, so a Hide called in the middle of a Show does not run
		// alongside the older tween.
		HOTween.Kill(sprite);
		Color c = sprite.color;
		c.a = alpha;
		HOTween.To(sprite, FadeInOutDuration, new TweenParms().Prop("color", new PlugColor(c)).Ease(EaseType.Linear));
	}
	
	protected float StartMove(float duration, PathDel path, MoveDel onMove)
	{
		StopAllCoroutines();
		StartCoroutine(MoveCoroutine(duration, path, onMove));
		return duration;
	}
	
	protected IEnumerator MoveCoroutine(float duration, PathDel path, MoveDel onMove)
	{
		float elapsed = 0;
		do
		{
			if (duration > 0)
			{
				yield return null;
				elapsed += Time.deltaTime;
			}
			// With zero duration nothing waits: the end point is set within the same call and the
			// loop exits, since 0 is not below 0. Mathf.Min keeps the last step exactly on the end
			// point.
			transform.position = path(duration > 0 ? Mathf.Min(1, elapsed / duration) : 1);
			if (onMove != null)
			{
				onMove(transform.position);
			}
		}
		while (elapsed < duration);
	}
	#endregion
}
