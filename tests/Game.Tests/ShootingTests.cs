using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static System.FormattableString;
using BT = BonusHandler.BONUS_TYPE;

public class ShootingTests : Play
{
	static Cannon C => Cannon.Instance;
	static SplineElement Head => Spline.Instance.SplineElements.Last.Value;
	static List<SplineElement> Path => Spline.Instance.SplineElements.ToList();
	static int Popped => Memory.Instance.BubblesDestroyed;

	static T[] Live<T>() where T : Component =>
		Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();

	static int[] Queue() =>
		C.bullet_previews_ig.Select(r => TextureLoader.Instance.textures_colors.IndexOf(r.color)).ToArray();

	/// <summary>The p_count balls at the head of p_path are gone, the others stay.</summary>
	static void HeadGone(List<SplineElement> p_path, int p_count)
	{
		List<SplineElement> now = Path;
		Assert.Equal(p_path.Count - p_count, p_path.Count(now.Contains));
		Assert.All(p_path.Skip(p_path.Count - p_count), e => Assert.DoesNotContain(e, now));
	}

	static void Until(System.Func<bool> p_done)
	{
		for (int i = 0; i < 300 && !p_done(); i++)
			Engine.Frame();
	}

	void Fire(float p_x) => Type(Invariant($"press {p_x} 0"), "release");

	/// <summary>Fires spare shots past the path until colour p_color is loaded.</summary>
	void Load(int p_color)
	{
		for (int i = 0; i < 12 && Queue()[0] != p_color; i++)
			Type("press 3.3 0", "release", "wait 0.3");
		Assert.Equal(p_color, Queue()[0]);
	}

	/// <summary>Level 0 after p_wait seconds: the balls come down the left side, the head lowest.</summary>
	void Level0(float p_wait)
	{
		Scenes.StartGame(0);
		Type(Invariant($"wait {p_wait}"));
	}

	/// <summary>Aiming follows the touch outside the dead zone; release fires the loaded ball, the queue moves up; the cooldown holds.</summary>
	[Fact]
	public void AimsAndFiresOnRelease()
	{
		Scenes.StartGame(0);
		Type("press -2 0");
		Assert.Equal(-2f, C.transform.position.x, 3);
		int[] before = Queue();
		Type("press 3 5.8", "release");
		Assert.Equal(-2f, C.transform.position.x, 3);
		Bullet bullet = Assert.Single(Live<Bullet>());
		Assert.Equal(before[0], bullet.GetColor());
		Assert.Equal(before.Skip(1), Queue().Take(2));

		int[] after = Queue();
		Type("press 1 0", "release");
		Assert.Equal(1f, C.transform.position.x, 3);
		Assert.Single(Live<Bullet>());
		Assert.Equal(after, Queue());
		Type("wait 0.2");
		Assert.Equal(-2f, bullet.transform.position.x, 3);
		Assert.True(bullet.transform.position.y > -2f);
	}

	/// <summary>A shot ball joins the chain beside the ball it hits; one making three of a colour explodes the group, which scores and leaves.</summary>
	[Fact]
	public void InsertsAndExplodesThree()
	{
		Level0(6f);
		SplineElement head = Head;
		List<SplineElement> before = Path;
		Load(1);
		Fire(head.transform.position.x);
		Type("wait 1");
		SplineElement shot = new[] { head.FrontElement, head.BackElement }.Single(e => e != null && !before.Contains(e));
		Assert.Equal(1, shot.GetColor());
		Assert.Equal(0, Popped);

		Scenes.StartGame(1);
		Type("wait 6");
		List<SplineElement> run = Path.Skip(Path.Count - 3).ToList();
		Assert.All(run, e => Assert.Equal(2, e.GetColor()));
		Load(2);
		Fire(run[1].transform.position.x);
		Type("wait 3");
		Assert.All(run, e => Assert.DoesNotContain(e, Path));
		Assert.True(Popped >= 4);
		Assert.True(Score.Instance.TotalScore >= 40);
	}

	/// <summary>A chain pulled back after a pop keeps its spacing, so the two pairs that meet pop as a run of four.</summary>
	[Fact]
	public void PulledBackRunOfFourPopsAsFour()
	{
		Level0(26f);
		List<SplineElement> path = Path;
		Assert.Equal(new[] { 2, 2, 0, 0, 2, 2 }, path.Skip(7).Take(6).Select(e => e.GetColor()));
		SplineElement shot = Spline.Instance.SpawnElement("Ball", path[10].Node, true);
		shot.SetColor(0);
		Assert.True(shot.CheckCombo());
		Type("wait 3");
		Assert.All(new[] { path[7], path[8], path[11], path[12] }, e => Assert.DoesNotContain(e, Path));
	}

	/// <summary>A fixed ball explodes under a shot of its colour and stands against another.</summary>
	[Fact]
	public void FixedBallsTakeTheirColourOnly()
	{
		Scenes.StartGame(3);
		List<FixedElement> fixedBalls = FixedBase.Instance.FixedElements.ToList();
		Assert.Equal(new[] { 1, 1 }, fixedBalls.Select(f => f.GetColor()));
		Load(2);
		Fire(fixedBalls[0].transform.position.x);
		Type("wait 1");
		Assert.Equal(2, FixedBase.Instance.FixedElements.Count);
		Assert.Contains("sfx_ingame_protectionlaser", Log.ToString());
		Assert.Empty(Live<Bullet>());

		Load(1);
		Fire(fixedBalls[1].transform.position.x);
		Type("wait 1");
		Assert.Equal(new[] { fixedBalls[0] }, FixedBase.Instance.FixedElements);
		Assert.Equal(100, Score.Instance.TotalScore);
	}

	/// <summary>A full gauge drops one pickup, blinking about its own scale; one the cannon misses falls past and is given back, one it catches loads its bonus.</summary>
	[Fact]
	public void FullGaugeDropsAPickupTheCannonCatches()
	{
		Level0(1f);
		Score.Instance.PushFlatScore(100, Vector3.zero);
		Type("wait 0.1");
		Assert.Empty(Live<BonusPickup>());
		BonusPickup pickup = Drop();
		Type(Invariant($"press {(pickup.transform.position.x > 0 ? -3 : 3)} 0"), "wait 5.5");
		Assert.True(pickup.Disposed);
		Assert.DoesNotContain("picked up", Log.ToString());

		BT type;
		do
		{
			pickup = Drop();
			type = pickup.Type;
			Type(Invariant($"press {pickup.transform.position.x} 0"), "wait 5");
			Assert.True(pickup.Disposed);
			Assert.Contains("picked up " + type, Log.ToString());
		}
		while (type == BT.TIME_STOP && BonusHandler.Instance.IsTimeSlowed);
		Assert.False(C.bullet_previews_ig[0].gameObject.activeSelf);
		Assert.True(C.bonus_previews_ui[0].gameObject.activeSelf);
	}

	BonusPickup Drop()
	{
		Score.Instance.PushFlatScore(1000, Vector3.zero);
		Type("wait 0.1");
		BonusPickup pickup = Assert.Single(Live<BonusPickup>());
		Assert.True(pickup.transform.position.y > 5f);
		float[] scales = Enumerable.Range(0, 15).Select(i => { Engine.Frame(); return pickup.transform.localScale.x; }).ToArray();
		Assert.All(scales, s => Assert.InRange(s, 0.9f, 1.1f));
		Assert.True(scales.Max() - scales.Min() > 0.05f);
		return pickup;
	}

	/// <summary>The bomb fires three shots; the one that hits clears the ball and two behind it.</summary>
	[Fact]
	public void BombFiresThreeAndClearsARange()
	{
		Level0(8f);
		List<SplineElement> path = Path;
		BonusHandler.Instance.PickUpBonus(BT.BOMB);
		Fire(Head.transform.position.x);
		Bullet[] bullets = Live<Bullet>();
		Assert.Equal(3, bullets.Length);
		Assert.All(bullets, b => Assert.Equal(BT.BOMB, b.BonusType));
		Assert.Equal(new[] { -1, 0, 1 }, bullets.Select(b => System.Math.Sign(System.Math.Round(b.Direction.x, 3))).OrderBy(s => s));
		Type("wait 1.5");
		Assert.Equal(3, Popped);
		HeadGone(path, 3);
	}

	/// <summary>The laser fires its bursts without a bullet; a burst explodes the first ball in its sight only, and nothing out of it.</summary>
	[Fact]
	public void LaserBurstsHitWhatIsInSight()
	{
		Level0(8f);
		BonusHandler.Instance.PickUpBonus(BT.LASER);
		Fire(0f);
		Type("wait 0.4", "press 1 0", "release");
		Assert.Empty(Live<Bullet>());
		Type("wait 0.8");
		Assert.Equal(3, Log.ToString().Split("lasershoot_short").Length - 1);
		Assert.DoesNotContain("laserexplose", Log.ToString());
		Assert.Equal(0, Popped);

		List<SplineElement> path = Path;
		BonusHandler.Instance.PickUpBonus(BT.LASER);
		Fire(Head.transform.position.x);
		Type("wait 0.1");
		Assert.True(path[^1].IsExploding);
		Assert.All(path.SkipLast(1), e => Assert.False(e.IsExploding));
		Assert.Contains("laserexplose", Log.ToString());
	}

	/// <summary>The colour missile sends one missile per ball of the colour it hits, and they explode them.</summary>
	[Fact]
	public void ColourMissileSeeksEveryBallOfTheColour()
	{
		Level0(8f);
		BonusHandler.Instance.PickUpBonus(BT.COLOR);
		Fire(Head.transform.position.x);
		List<SplineElement> targets = null;
		Until(() => { targets = Path.Where(e => e.GetColor() == 0).ToList(); Engine.Frame(); return Live<Heatseek>().Any(); });
		Assert.True(targets.Count >= 3);
		Assert.Equal(targets.Count, Live<Heatseek>().Length);
		Type("wait 0.1");
		Assert.All(Live<Heatseek>(), h => Assert.Equal(Vector3.one, h.transform.localScale));
		Type("wait 1.9");
		Assert.Empty(Live<Heatseek>());
		Assert.All(targets, t => Assert.DoesNotContain(t, Path));

		Scenes.StartGame(3);
		Type("wait 1.5");
		BonusHandler.Instance.PickUpBonus(BT.COLOR);
		Fire(FixedBase.Instance.FixedElements[0].transform.position.x);
		Until(() => { targets = Path.Where(e => e.GetColor() == 1).ToList(); Engine.Frame(); return Live<Heatseek>().Any(); });
		Assert.Equal(targets.Count + 2, Live<Heatseek>().Length);
		Type("wait 2");
		Assert.Empty(FixedBase.Instance.FixedElements);
	}

	/// <summary>Time stop slows the path for its duration, then it runs as before.</summary>
	[Fact]
	public void TimeStopSlowsThePathForItsDuration()
	{
		Level0(4f);
		float normal = Progress();
		BonusHandler.Instance.PickUpBonus(BT.TIME_STOP);
		Assert.True(BonusHandler.Instance.IsTimeSlowed);
		Assert.Equal(BonusTimeStop.time_stop_factor, BonusHandler.Instance.TimeRatio);
		Assert.InRange(Progress(), normal / 5f, normal / 3f);
		Fire(0f);
		Assert.Single(Live<Bullet>());
		Type("wait 6.8");
		Assert.True(BonusHandler.Instance.IsTimeSlowed);
		Type("wait 0.2");
		Assert.False(BonusHandler.Instance.IsTimeSlowed);
		Assert.Equal(1f, BonusHandler.Instance.TimeRatio);
		Assert.InRange(Progress(), normal * 0.8f, normal * 1.2f);
	}

	float Progress()
	{
		Vector3 start = Head.transform.position;
		Type("wait 1");
		return Vector3.Distance(start, Head.transform.position);
	}
}
