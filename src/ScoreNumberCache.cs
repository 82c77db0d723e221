/*
 * Pools floating score numbers that pop up at a position, drift and fade. Initialize prebuilds one
 * inactive number for each entry in DefaultScores, taking values from the small list when small
 * numbers are chosen. GetScoreNumber hands out a pooled number with a matching value or builds a
 * new one. ReleaseScoreNumber puts a number back into a free slot, or destroys it when no slot is
 * free. ShowScore drives three HOTween tweens, and the fade's completion releases the number.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class ScoreNumberCache : MonoBehaviour
{
	public SmallScoreNumber ScoreNumber;
	public int[] DefaultScores;
	public int[] DefaultSmallScores;
	public float scaleInTime;
	public float scaleInBackOvershoot;
	public float fadeTime;
	public float fadeDelay;
	public Vector3 translateDistance;
	public float translateDelay;
	
	protected SmallScoreNumber[] scoreNumberCache;
	protected bool useSmall;
	
	public void Initialize(bool shouldUseSmall)
	{
		useSmall = shouldUseSmall;
		// Slots are sized by DefaultScores, so DefaultSmallScores needs at least as many entries
		// when small numbers are used.
		scoreNumberCache = new SmallScoreNumber[DefaultScores.Length];
		
		for (int i = 0; i < DefaultScores.Length; i++)
		{
			if (shouldUseSmall)
			{
				scoreNumberCache[i] = CreateMesh(DefaultSmallScores[i]);
			}
			else
			{
				scoreNumberCache[i] = CreateMesh(DefaultScores[i]);
			}
		}
	}
	
	protected SmallScoreNumber CreateMesh(int score)
	{
		var scoreNumber = Instantiate(ScoreNumber) as SmallScoreNumber;
		scoreNumber.Initialize(useSmall, score);
		scoreNumber.transform.parent = this.transform;
		scoreNumber.gameObject.SetActive(false);
		return scoreNumber;
	}
	
	public SmallScoreNumber GetScoreNumber(int score)
	{
		SmallScoreNumber scoreNumber = null;
		
		// Loop around to reclaim older ones
		for (int i = 0; i < scoreNumberCache.Length; i++)
		{
			if (scoreNumberCache[i] != null && scoreNumberCache[i].ScoreValue == score)
			{
				scoreNumber = scoreNumberCache[i];
				// Emptying the slot marks the number as checked out until it is released.
				scoreNumberCache[i] = null;
				break;
			}
		}
		
		if (scoreNumber == null)
		{
			scoreNumber = CreateMesh(score);
			
			Debug.LogWarning("The ScoreNumber cache didn't have anything to give!");
		}
		
		// Resets the colour to white, since an earlier fade left the sprite transparent.
		scoreNumber.BaseSprite.color = Color.white;
		
		scoreNumber.gameObject.SetActive(true);
		
		return scoreNumber;
	}
	
	public void ReleaseScoreNumber(SmallScoreNumber scoreNumber)
	{
		bool released = false;
		
		for (int i = 0; i < scoreNumberCache.Length; i++)
		{
			if (scoreNumberCache[i] == null)
			{
				scoreNumberCache[i] = scoreNumber;
				released = true;
				break;
			}
		}
		
		scoreNumber.gameObject.SetActive(false);
		
		if (!released)
		{
			Destroy(scoreNumber.gameObject);
			
			Debug.LogWarning("The ScoreNumber cache is too small!");
		}
	}
	
	public void ShowScore(int score, Vector3 pos)
	{
		var scoreNumber = GetScoreNumber(score);
		scoreNumber.transform.position = pos;
		// The scale starts at zero and eases out to one with overshoot.
		scoreNumber.transform.localScale = Vector3.zero;
		
		Color baseColor = scoreNumber.BaseSprite.color;
					
		TweenParms parms = new TweenParms().Prop("localScale", new PlugVector3(Vector3.one)).Ease(EaseType.EaseOutBack, scaleInBackOvershoot);
		HOTween.To(scoreNumber.transform, scaleInTime, parms);
		
		// The drift is relative to the current local position and reuses fadeTime as its duration.
		parms = new TweenParms().Prop("localPosition", new PlugVector3(translateDistance, true)).Ease(EaseType.EaseInQuad).Delay(translateDelay);
		HOTween.To(scoreNumber.transform, fadeTime, parms);
		
		parms = new TweenParms().Prop("color", new PlugColor(new Color(baseColor.r, baseColor.g, baseColor.b, 0))).Ease(EaseType.Linear).Delay(fadeDelay).OnComplete(delegate() {
			// The tweens are killed first so that none still running can touch the number after it
			// returns to the pool.
			HOTween.Kill(scoreNumber.transform);
			HOTween.Kill(scoreNumber.BaseSprite);
			ReleaseScoreNumber(scoreNumber);
		});
		HOTween.To(scoreNumber.BaseSprite, fadeTime, parms);
	}
}
