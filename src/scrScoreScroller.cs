/*
 * Each frame eases the displayed value toward the target set by SetScore and writes prefix,
 * formatted value and suffix to lblScore.
 */
using UnityEngine;

public class scrScoreScroller : MonoBehaviour
{
	public UILabel lblScore;

	public string prefix;
	public string suffix;
	
	protected float scoreTarget;
	protected float scoreCurrent;
	public float incrementSpeed = 5.0f;
	
	
	void Start()
	{
		scoreTarget = 0;
		scoreCurrent = 0;
	}
	
	void Update ()
	{
		if(scoreTarget != 0)
		{
			// With deltaTime 0.02 and speed 5, t is 0.1, and SmoothStep turns that into about 2.8%
			// of the remaining gap per frame. A target of 0 snaps the display to 0 at once.
			scoreCurrent = Mathf.SmoothStep(scoreCurrent, scoreTarget, Time.deltaTime * incrementSpeed);
		}
		else
		{
			scoreCurrent = 0;
		}
		
		// Rounding up lets the display reach the target even while the eased value is still just
		// below it.
		lblScore.text = prefix + FormatScore(Mathf.CeilToInt(scoreCurrent)) + suffix;
	}
	
	public void SetScore(int score)
	{
		scoreTarget = score;
	}
	
	// return a string formatted score
	private string FormatScore(int score)
	{
		if(score == 0)
			return "0";
			
		string retscore = string.Empty;
			
		// Same grouping as scrScoreKeeper.FormatScore: 1234005 becomes "1,234,005".
		for(; score > 0; score /= 1000)
		{
			int digitGroup = score % 1000;
			
			if(score < 1000)
			{
				retscore = digitGroup + retscore;
			}
			else if(digitGroup < 10)
			{
				retscore = ",00" + digitGroup + retscore;
			}
			else if(digitGroup < 100)
			{
				retscore = ",0" + digitGroup + retscore;
			}
			else
			{
				retscore = "," + digitGroup + retscore;
			}
		}
		return retscore;
	}
}
