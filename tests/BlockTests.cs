/*
 * Xunit tests that write small levels through the Level base, play them, and check what each kind
 * of block does to the ball, the score, the timer and the screen. Each test writes a level, opens
 * it with PlayPersonal and drives it with key and wait commands. It then reads positions through
 * GameObject.Find, fields of World, Menu and Ball, and the text of Screen. A second level in the
 * same test is opened after MENU, QUIT and YES have left the first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BlockTests : Level {
	/// <summary>
	/// Expects the object to exist; if Find gives null, reading its transform throws.
	/// </summary>
	Vector3 At(string name) => GameObject.Find(name).transform.position;

	[Fact]
	public void CoinsAndRabbitsScoreAndRabbitsAddTimeOnlyInTimedLevels() {
		// The second argument is 60 here and 0 in the untimed level below; the two extra blocks
		// sit one after the other ahead of the ball, so each Up reaches the next one.
		Write("timed", 60, Floor(-1, 3).Append((1, 1, 0, 5)).Append((2, 1, 0, 10)).ToArray());
		PlayPersonal("timed");
		Assert.Equal(1, World.collectableLength);
		Up();
		Assert.Null(GameObject.Find("Coin"));
		Assert.Equal(0, World.collectableCount);
		Assert.True(GameObject.Find("Sfx").GetComponent<AudioSource>().isPlaying);
		int left = Menu.timeLeft;
		Up();
		Assert.Null(GameObject.Find("Rabbit"));
		// The rabbit's pickup must leave exactly twelve Particles objects drawn, counted from the
		// "object NAME ..." lines of the screen text.
		Assert.Equal(12, Screen.Split('\n').Count(l => l.StartsWith("object Particles")));
		// Taking the rabbit must raise the time left by 1760 to 1800; the 40 leaves room for
		// frames that count down during the Up.
		Assert.InRange(Menu.timeLeft - left, 1800 - 40, 1800);
		Assert.True(Shows("Score: 150"));
		Write("untimed", 0, Floor(-1, 3).Append((1, 1, 0, 10)).Append((2, 1, 0, 3)).ToArray());
		// Two frames pass after YES before the next level is opened.
		Do("tap MENU", "tap QUIT", "tap YES", "wait 2");
		PlayPersonal("untimed");
		Up(2);
		// With 0 as the second argument the timer stays at 0 even after a rabbit is taken.
		Assert.Equal(0, Menu.timeLeft);
		// The screen text escapes line breaks as \n, so the two lines of the end screen are
		// matched as one string.
		Assert.Contains("Completed: 100%\\nTotal: 50", Screen);
	}

	[Fact]
	public void EnemiesPatrolStandStillWhenPausedAndCatchTheBall() {
		// Two rows of four blocks, at z 3 and z 6, give the walker and the corner walker their
		// ground; the hopper's block stands apart at x 3.
		Write("enemies", 0, Floor(-1, 3).Concat(Enumerable.Range(0, 4).Select(x => (x, 0, 3, 0))).Concat(Enumerable.Range(0, 4).Select(x => (x, 0, 6, 0)))
			.Append((0, 1, 3, 4)).Append((0, 1, 6, 12)).Append((3, 1, 0, 11)).ToArray());
		PlayPersonal("enemies");
		float[] walker = new float[60], corner = new float[60], hop = new float[60];
		// Samples every 10 frames over 600 frames, enough for each walker to reach the far end of
		// its row and head back.
		for (int i = 0; i < 60; i++) {
			Do("wait 10");
			(walker[i], corner[i], hop[i]) = (At("Walker").x, At("Corner walker").x, At("Hopper body").y);
		}
		// The walker must reach x of nearly 3, be below its peak at the last sample (so it has
		// turned), and never leave -0.1 to 3.1, the span of its four-block row.
		Assert.True(walker.Max() > 2.9f && walker.Last() < walker.Max() && walker.All(x => x > -0.1f && x < 3.1f));
		Assert.True(corner.Max() > 2.9f && corner.Last() < corner.Max() && corner.All(x => x > -0.1f && x < 3.1f));
		// The hopper's body must rise above 1.9 and drop below 1.2, while the Hopper object itself
		// stays at x 3.
		Assert.True(hop.Max() > 1.9f && hop.Min() < 1.2f && At("Hopper").x == 3);
		Do("tap MENU");
		// Taken after the menu opens, so the next 30 frames must leave this position exactly as it
		// is.
		Vector3 w = At("Walker");
		Do("wait 30");
		Assert.Equal(w, At("Walker"));
		Do("tap MENU");
		Up(2);
		// With the menu closed and two moves made, UpArrow sends the ball into an enemy's path
		// within 120 frames.
		Do("key UpArrow", "wait 120");
		Assert.False(Ball.enabled);
		Assert.True(Shows("Caught by an enemy!"));
	}

	[Fact]
	public void IceSlidesOnUntilItEndsAndTurnsUpAtABlockAhead() {
		// Two runs of one block type lie on either side of the start block: x 1 to 3 ends at a
		// plain block at x 4, and x -1 to -2 ends one step higher at (-3,1,0).
		Write("ice", 0, (0, 0, 0, 0), (1, 0, 0, 8), (2, 0, 0, 8), (3, 0, 0, 8), (4, 0, 0, 0), (-1, 0, 0, 8), (-2, 0, 0, 8), (-3, 1, 0, 0));
		PlayPersonal("ice");
		Do("key UpArrow", "wait 14");
		// Fourteen frames after the key the ball must be in mode 12 with its second audio source
		// playing.
		Assert.Equal(12, Ball.mode);
		Assert.True(Ball.audioSource[1].isPlaying);
		Do("wait 40");
		// The slide carries the ball over the whole run and up onto the plain block at x 4, where
		// it rests in mode -1 with that sound stopped.
		Check(4, 1, 0);
		Assert.Equal(-1, Ball.mode);
		Assert.False(Ball.audioSource[1].isPlaying);
		Do("key DownArrow", "wait 20");
		// Turning round and four single steps bring the ball back to the start and onto the other
		// run.
		for (int i = 0; i < 4; i++) Do("key UpArrow", "wait 11");
		Do("wait 30", "key UpArrow", "wait 30");
		// The block at (-3,1,0) stops the slide at (-2,1,0), and the ball turns up against it, its
		// up now +x.
		Check(-2, 1, 0);
		Assert.Equal(new Vector3(1, 0, 0), Ball.SnapVector3(Ball.transform.up));
	}

	[Fact]
	public void IceRollsOverAnEdgeWithNothingBesideAndSpaceJumpsWhileSliding() {
		Write("edge", 0, (0, 0, 0, 0), (1, 0, 0, 8), (2, 0, 0, 8));
		PlayPersonal("edge");
		Do("key UpArrow");
		// Polls one frame at a time, up to 80, until the ball reaches (3,0,0), so the check does
		// not depend on how long the slide takes.
		for (int i = 0; i < 80 && Ball.position != new Vector3(3, 0, 0); i++) Do("wait 1");
		Do("wait 20");
		Check(3, 0, 0);
		// With nothing beside the run's end, the ball rolls over the edge onto the end of the run,
		// its up now +x.
		Assert.Equal(new Vector3(1, 0, 0), Ball.SnapVector3(Ball.transform.up));
		Write("slidejump", 0, (0, 0, 0, 0), (1, 0, 0, 8), (2, 0, 0, 8), (3, 0, 0, 8), (4, 0, 0, 8));
		Do("tap MENU", "tap QUIT", "tap YES", "wait 2");
		PlayPersonal("slidejump");
		Do("key UpArrow", "wait 16");
		Assert.Equal(12, Ball.mode);
		// Space during the slide must switch mode 12 to 5 in that same command.
		Do("key Space");
		Assert.Equal(5, Ball.mode);
	}

	[Fact]
	public void ABreakableBlockCrumblesUnderTheBallWhichThenFalls() {
		Write("break", 0, (0, 0, 0, 0), (1, 0, 0, 7));
		PlayPersonal("break");
		// The block is taken before play, so it can still be checked through this reference once
		// it has crumbled.
		GameObject block = GameObject.FindGameObjectsWithTag("blockbreakable")[0];
		// Two moves ten frames apart bring the ball onto the block at x 1; two frames later it
		// must be at rest in mode -1.
		Do("key UpArrow", "wait 10", "key UpArrow", "wait 2");
		Assert.Equal(-1, Ball.mode);
		Do("wait 5");
		Assert.False(block.GetComponent<Renderer>().enabled);
		Assert.True(block.GetComponent<AudioSource>().isPlaying);
		// Five frames later the block is hidden, plays its sound, and four Piece objects are
		// drawn.
		Assert.Equal(4, Screen.Split('\n').Count(l => l.StartsWith("object Piece")));
		Do("wait 30");
		// Thirty frames after the crumble the ball has gone over to mode 9.
		Assert.Equal(9, Ball.mode);
	}

	[Fact]
	public void InvisibleBlocksShowNearTheBallAndBlocksNearTheCameraTurnSeeThrough() {
		Write("seen", 0, Floor(0, 3).Append((4, 0, 0, 9)).Append((5, 0, 0, 0)).Append((-2, 4, 0, 0)).ToArray());
		PlayPersonal("seen");
		// The block at x 4 is the only one with the tag object, and it starts hidden.
		Renderer invisible = GameObject.FindGameObjectsWithTag("object")[0].GetComponent<Renderer>();
		Assert.False(invisible.enabled);
		// Two block-tagged objects share (-2,4,0): a parentless one and a child copy.
		GameObject[] near = GameObject.FindGameObjectsWithTag("block").Where(g => g.transform.position == new Vector3(-2, 4, 0)).ToArray();
		Renderer block = near.Single(g => g.transform.parent == null).GetComponent<Renderer>(), copy = near.Single(g => g.transform.parent != null).GetComponent<Renderer>();
		// Near the camera the parentless block is hidden and the copy shows, with its alpha
		// strictly between 0.5 and 1.
		Assert.True(!block.enabled && copy.enabled && copy.material.color.a > 0.5f && copy.material.color.a < 1);
		Do("key DownArrow", "wait 30");
		// Once the camera has turned away, the two swap back.
		Assert.True(block.enabled && !copy.enabled);
		Do("key DownArrow", "wait 30");
		Up(3);
		// Three Up moves bring the ball near the hidden block, and it shows.
		Assert.True(invisible.enabled);
		Up(2);
		// The hidden block carries the ball like any other: it ends on the block at x 5.
		Check(5, 1, 0);
		Assert.Equal(-1, Ball.mode);
	}

	[Fact]
	public void UnthemedBlocksKeepTheirLookWhenTheThemeChanges() {
		Write("themes", 0, (0, 0, 0, 0), (1, 0, 0, 6));
		PlayPersonal("themes");
		World.LoadBlockTheme("Wood", true);
		Assert.Equal("Wood", GameObject.FindGameObjectsWithTag("block")[0].GetComponent<Renderer>().sharedMaterial.mainTexture.name);
		// The unthemed block's material has no texture after the change, while the plain block's
		// texture is named Wood.
		Assert.Null(GameObject.FindGameObjectsWithTag("blockunthemed")[0].GetComponent<Renderer>().sharedMaterial.mainTexture);
	}
}
