/*
 * Holds a game's score together with its best combo, player name and date, and orders scores for
 * the high-score tables. Points come in through ApplyScore or Add, and Add caps the total at
 * int.MaxValue instead of overflowing.
 */
using System;
using UnityEngine;

public class Score : IComparable<Score>, IComparable
{
	public int Value;
	public int topComboScore;
	public int topComboMultiplier;
	public string Name;
	public DateTime Date;

	/// <summary>
	/// Returns 5 times (blockNum - MinimumRun + 1), never less than 5; with MinimumRun 3, blockNum
	/// 5 gives 15 and blockNum 2 gives 5.
	/// </summary>
	public static int ScoreForBlock(int blockNum, BlockManager manager)
	{
		blockNum -= manager.MinimumRun;
		blockNum++;
		
		if(blockNum <= 0)
		{
			blockNum = 1; 
		}
		return blockNum * 5;
	}
	
	public int Add(int amount)
	{
		try 
		{
			// checked makes the addition throw on overflow, so the catch can clamp the score to
			// int.MaxValue.
			Value = checked(amount + Value);
		}
		catch (OverflowException)
		{
			Debug.Log("Overflow caught. Capping score to max value...");
			Value = int.MaxValue;
		}
		
		return Value;
	}
	
	public override string ToString()
	{
		string ret = null; 
		if(Value > 0)
		{
			ret = Value.ToString();
		}
		else
		{
			ret = Value.ToString();
		}
		return ret;
	}
	
	// returns actual increase for alert
	public int ApplyScore(int comboCount, int accumulatingScore)
	{
		// The combo is recorded only when its product beats the stored one; for example, combo 3
		// with score 40 replaces a stored 2 with 50, since 120 > 100.
		if(comboCount * accumulatingScore > topComboMultiplier * topComboScore)
		{
			topComboMultiplier = comboCount;
			topComboScore = accumulatingScore;
		}
		
		int increase = accumulatingScore * comboCount;
		 	
		Add(increase);
		
		return increase;
	}

	#region IComparable<Score> Members
	public int CompareTo(object obj)
	{
		if(obj == null)
		{
			return 1; //same as other comparison logic below
		}
		Score other = obj as Score;

		if (other == null)
		{
			throw new ArgumentException("A Score object is required for comparison.", "obj");
		}

		return CompareTo(other);
	}

	/// <summary>
	/// Orders by Value, then by topComboScore times topComboMultiplier, then by Date, with the
	/// earlier date ranking higher; Name is ignored, and a null other counts as smaller.
	/// </summary>
	public int CompareTo(Score other)
	{
		if(object.ReferenceEquals(other, null))
		{
			return 1; //null considered smaller
		}
		
		//compare value
		if(Value > other.Value)
		{
			return 1; 
		}
		if(Value < other.Value)
		{
			return -1; 
		}

		//compare combo score
		int combo = topComboScore * topComboMultiplier;
		int otherCombo = other.topComboScore * other.topComboMultiplier;
		if(combo > otherCombo)
		{
			return 1; 
		}
		if(combo < otherCombo)
		{
			return -1; 
		}
		
		//compare date (older ones considered greater)
		if(Date > other.Date)
		{
			return -1;
		}
		if(Date < other.Date)
		{
			return 1;
		}
		return 0; //we considered the same
	}

	public static int Compare(Score left, Score right)
	{
		// Unlike CompareTo, this static form accepts a null left operand and ranks it below any
		// score.
		if (object.ReferenceEquals(left, right))
		{
			return 0;
		}

		// Null considered smaller
		if (object.ReferenceEquals(left, null))
		{
			return -1;
		}

		return left.CompareTo(right);
	}

	public override bool Equals(object obj)
	{
		Score other = obj as Score;

		if (object.ReferenceEquals(other, null))
		{
			return false;
		}

		return CompareTo(other) == 0;
	}

	/// <summary>
	/// The hash uses only Value and Date, which both take part in the equality comparison, so equal
	/// scores share a hash.
	/// </summary>
	public override int GetHashCode()
	{
		return Value + (int)Date.ToBinary();
	}

	public static bool operator ==(Score left, Score right)
	{
		if (object.ReferenceEquals(left, null))
		{
			return object.ReferenceEquals(right, null);
		}
		return left.Equals(right);
	}

	public static bool operator !=(Score left, Score right)
	{
		return !(left == right);
	}

	public static bool operator <(Score left, Score right)
	{
		return Compare(left, right) < 0;
	}

	public static bool operator >(Score left, Score right)
	{
		return Compare(left, right) > 0;
	}
	#endregion
}
