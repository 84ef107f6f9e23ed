/*
 * Xunit tests of the ball's moves on plain blocks: rolling, climbing, turning, falling and jumping
 * gaps, each on a level written and played through the Level base.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Level {

	[Fact]
	public void RollingTurningClimbingAndRollingOverAnEdge() {
		Write("roll", 0, Floor(-1, 3).Append((3, 1, 0, 0)).ToArray());
		PlayPersonal("roll");
		Up();
		Check(1, 1, 0);
		Up(2);
		Check(2, 1, 0);
		// Two steps on, the ball is on the block at (3,1,0)'s side, its up now -x.
		Assert.Equal(new Vector3(-1, 0, 0), Ball.SnapVector3(Ball.transform.up));
		Up();
		Check(3, 2, 0);
		Assert.Equal(Vector3.up, Ball.SnapVector3(Ball.transform.up));
		Do("key RightArrow", "wait 20");
		Assert.Equal(new Vector3(0, 0, -1), Ball.SnapVector3(Ball.transform.right));
		Do("key DownArrow", "wait 30");
		Assert.Equal(new Vector3(0, 0, 1), Ball.SnapVector3(Ball.transform.right));
		// With Inverted set to 1 and the level restarted, RightArrow turns the ball the other way:
		// +z instead of -z.
		PlayerPrefs.SetInt("Inverted", 1);
		Do("tap MENU", "tap RESTART", "tap YES", "wait 150", "key RightArrow", "wait 20");
		Assert.Equal(new Vector3(0, 0, 1), Ball.SnapVector3(Ball.transform.right));
	}

	[Fact]
	public void FallingLandsOnABlockBelowOrLosesTheLevel() {
		Write("fall", 0, Floor(-1, 1).Append((2, -3, 0, 0)).ToArray());
		PlayPersonal("fall");
		Do("key Space", "key UpArrow", "wait 80");
		Check(2, -2, 0);
		Assert.Equal(-1, Ball.mode);
		// Facing the other way, the jump goes off the floor with nothing below; uiMode is still 0
		// after 200 frames and becomes 4 sixty frames later.
		Do("tap MENU", "tap RESTART", "tap YES", "wait 150", "key DownArrow", "wait 30", "key Space", "key UpArrow", "wait 200");
		Assert.Equal(0, Menu.uiMode);
		Do("wait 60");
		Assert.Equal(4, Menu.uiMode);
		Assert.True(Shows("You fell!"));
	}

	[Fact]
	public void JumpingOverAGapInPlaceOrRefused() {
		Write("jump", 0, Floor(-1, 1).Concat(Floor(3, 5)).Append((5, 2, 0, 0)).Append((6, 1, 0, 0)).ToArray());
		PlayPersonal("jump");
		Do("key Space");
		Assert.Equal(3, Ball.mode);
		Do("wait 80");
		Assert.Equal(-1, Ball.mode);
		Up();
		Do("key Space", "key UpArrow", "wait 60");
		Check(3, 1, 0);
		Up();
		Do("key Space", "key UpArrow", "wait 60");
		Check(4, 1, 0);
		Up();
		Do("key Space", "key UpArrow");
		// The jump from x 4 is refused: the ball goes into mode 8 and stays at (5,1,0).
		Assert.Equal(8, Ball.mode);
		Check(5, 1, 0);
	}
}
