/*
 * Checks scoreHandler scoring: with combo at 22, a positive Score call gives 230 and a negative
 * one with true zeroes score and combo.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScoreTests
{
	[Fact]
	public void GoldStarScoresByTheComboMultiplierAndRedBreaksTheCombo()
	{
		Engine.Reset();
		scoreHandler sh = new GameObject("score").AddComponent<scoreHandler>();
		sh.scorePerSecond = 0f;
		Engine.Frame();
		sh.combo = 22;
		sh.Score(100, false);
		// 230 is 100 times 2.3, and highestCombo of 23 shows the combo rose to 23 first.
		Assert.Equal(230f, sh.score, 3);
		sh.Score(-100, true);
		Assert.Equal(0f, sh.score, 3);
		Assert.Equal(0f, sh.combo);
		Assert.Equal(23f, sh.highestCombo);
	}
}
