// Master's waves, bullets and banners, through the example's arena and the stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The tests share the stand-in's static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests share one static scene, so each test builds a fresh arena with Begin and reads events
/// as Arena.Run yields them, frame by frame.
/// </summary>
public class MasterTests {
	
	// The 22 spawn slots in Master's order, and the way each fires.
	static readonly string[] Slots = new[] {"Bottom", "Top", "Left", "Right"}.SelectMany((side, s) => Enumerable.Range(0, new[] {6, 7, 4, 5}[s]).Select(i => side + i)).ToArray();
	
	/// <summary>
	/// Gives the unit direction expected for a slot in Slots: slots 0–5 (Bottom) go toward +Z, 6–12
	/// (Top) toward −Z, 13–16 (Left) toward +X, and 17–21 (Right) toward −X.
	/// </summary>
	static Vector3 Direction(int slot) {
		return slot < 6 ? new Vector3(0, 0, 1) : slot < 13 ? new Vector3(0, 0, -1) : slot < 17 ? new Vector3(1, 0, 0) : new Vector3(-1, 0, 0);
	}
	
	/// <summary>
	/// Gives the position of a named spawn point. For example, Side puts "Bottom0" at x = 4·0 −
	/// 2·(6 − 1) = −10 on z = −15.
	/// </summary>
	static Vector3 At(string point) {
		return GameObject.Find(point).transform.position;
	}
	
	/// <summary>
	/// Gives the length of the velocity. For example, (0, 0, 12) gives 12, and (5, 0, 5) gives 5√2
	/// ≈ 7.07.
	/// </summary>
	static float Speed(GameObject bullet) {
		Vector3 v = bullet.rigidbody.velocity;
		return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
	}
	
	/// <summary>
	/// Stores the active flag as it was when the event was yielded. The same banner object is
	/// yielded both when shown and when hidden, and its flag changes afterwards.
	/// </summary>
	record Happened(float time, GameObject thing, bool active) {
		public bool Bullet { get { return thing.rigidbody != null; } }
	}
	
	/// <summary>
	/// Select runs lazily inside Run's frame loop, so the Time.time read here is the time of the
	/// frame that yielded the event. ToList drains every frame for the given seconds.
	/// </summary>
	static List<Happened> Play(Master master, float seconds) {
		return Arena.Run(master, seconds).Select(thing => new Happened(Time.time, thing, thing.active)).ToList();
	}
	
	/// <summary>
	/// Network.isServer is static, so each test sets its own role before laying the scene. Start is
	/// then set the same way Main sets it.
	/// </summary>
	static Master Begin(bool server) {
		Network.isServer = server;
		Master master = Arena.Lay();
		master.start = true;
		return master;
	}
	
	/// <summary>
	/// Returns the time of the nth showing, counted from 0. ElementAt throws when there are fewer
	/// showings, which fails the test.
	/// </summary>
	static float Shown(List<Happened> events, string banner, int nth = 0) {
		return events.Where(e => e.thing.name == banner && e.active).ElementAt(nth).time;
	}
	
	static float Hidden(List<Happened> events, string banner, int nth = 0) {
		return events.Where(e => e.thing.name == banner && !e.active).ElementAt(nth).time;
	}
	
	[Fact]
	public void AsServerTheWavesRunAndTheFirstBulletLeavesTheBottom() {
		Happened first = Play(Begin(true), 10).First(e => e.Bullet);
		Assert.Equal("NormalBullet(Clone)", first.thing.name);
		Assert.Contains(first.thing.transform.position, Slots.Take(5).Select(At));
		Assert.Equal(new Vector3(0, 0, 12), first.thing.rigidbody.velocity);
	}
	
	[Fact]
	public void AsClientMasterSpawnsNothingButShowsTheCountdown() {
		Master master = Begin(false);
		Assert.Empty(Play(master, 10));
		Assert.False(master.enabled);
		
		// NetworkView.RPC calls RenderButtons on this object's scripts at once in this process,
		// which starts the countdown even though Master is disabled.
		master.networkView.RPC("RenderButtons", RPCMode.All, true, string.Empty);
		List<Happened> events = Play(master, 5);
		float three = Shown(events, "numThree");
		Assert.Equal(three + 1, Shown(events, "numTwo"), 0.02f);
		Assert.Equal(three + 2, Shown(events, "numOne"), 0.02f);
		Assert.Equal(three + 3, Shown(events, "go"), 0.02f);
		Assert.Equal(three + 3.5f, Hidden(events, "go"), 0.02f);
		Assert.DoesNotContain(events, e => e.Bullet);
	}
	
	[Fact]
	public void BeginnerFiresLinesFasterThenSweepsEverySlotThenStartsMedium() {
		List<Happened> events = Play(Begin(true), 34);
		// Frames are 1/60 s apart starting from time 0, so the 0.02 tolerance allows just over one
		// frame.
		Assert.Equal(5, Shown(events, "numThree"), 0.02f);
		
		float medium = Shown(events, "waveOneComplete");
		List<GameObject> bullets = events.Where(e => e.Bullet && e.time < medium).Select(e => e.thing).ToList();
		Assert.Equal(78, bullets.Count);
		Assert.All(bullets, b => Assert.Equal("NormalBullet(Clone)", b.name));
		// Distinct keeps the order in which speeds first appear, so this also checks that 12, 15
		// and 16 appear in that order.
		Assert.Equal(new[] {12f, 15f, 16f}, bullets.Select(b => (float)Math.Round(Speed(b))).Distinct());
		
		// Phase4 walks the slots in order from slot 0, each firing its own way, and slot 0 follows slot 21.
		List<GameObject> sweep = bullets.Skip(53).ToList();
		// The 25 shots cover all 22 slots and then wrap: shot 22 is slot 0 again, and shot 24 is
		// slot 2.
		for (int shot = 0; shot < 25; shot++) {
			Assert.Equal(At(Slots[shot % 22]), sweep[shot].transform.position);
			Assert.Equal(Direction(shot % 22) * 16, sweep[shot].rigidbody.velocity);
		}
	}
	
	[Fact]
	public void MediumShowsItsBannerThenEndsWithThreeDiagonalVolleys() {
		// Console output is captured to look for Master's printed line. The finally block restores
		// the earlier writer even if Play throws.
		TextWriter output = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		List<Happened> events;
		try {
			events = Play(Begin(true), 97);
		}
		finally {
			Console.SetOut(output);
		}
		float banner = Shown(events, "waveOneComplete");
		Assert.Equal(banner + 3, Hidden(events, "waveOneComplete"), 0.02f);
		Assert.Equal(banner + 5, Shown(events, "numThree", 1), 0.02f);
		
		// Bullets in one volley share a frame time, so grouping by time gathers each volley, and
		// TakeLast keeps the latest three.
		List<IGrouping<float, Happened>> volleys = events.Where(e => e.Bullet && e.time > banner).GroupBy(e => e.time).TakeLast(3).ToList();
		Assert.All(volleys, volley => Assert.Equal(26, volley.Count()));
		// 5√2 is the length of a diagonal velocity with two parts of 5.
		Assert.All(volleys.SelectMany(v => v), e => Assert.Equal(5 * Math.Sqrt(2), Speed(e.thing), 0.01));
		Assert.Contains("JUMPING TO NEXT", printed.ToString());
	}
	
	[Fact]
	public void Beginner2EmitsFourSlowBulletsFromBottom0ThenStartsHard() {
		List<Happened> events = Play(Begin(true), 123);
		float banner = Shown(events, "waveTwoComplete");
		Assert.Equal(banner + 3, Hidden(events, "waveTwoComplete"), 0.02f);
		Assert.Equal(banner + 5, Shown(events, "numThree", 2), 0.02f);
		List<Happened> emitted = events.Where(e => e.thing.name == "EmitterBullet(Clone)").ToList();
		Assert.Equal(4, emitted.Count);
		Assert.All(emitted, e => Assert.Equal(At("Bottom0"), e.thing.transform.position));
		// The velocity is 15 · 0.01 = 0.15 toward +Z, which is the Bottom side's direction.
		Assert.All(emitted, e => Assert.Equal(new Vector3(0, 0, 15 * .01f), e.thing.rigidbody.velocity));
		for (int i = 1; i < 4; i++) Assert.Equal(4.4f, emitted[i].time - emitted[i - 1].time, 0.02f);
		Assert.True(Shown(events, "waveThreeComplete") > emitted[3].time);
	}
	
	[Fact]
	public void HardShowsItsBannerThenFiresBouncyBulletsAtSpeed30() {
		List<Happened> events = Play(Begin(true), 133);
		float banner = Shown(events, "waveThreeComplete");
		Assert.Equal(banner + 1.5f, Hidden(events, "waveThreeComplete"), 0.02f);
		
		// Phase1's 11 shots lean toward -X while moving toward +Z, each part between 0.3 and 1 of the speed.
		List<Happened> bouncy = events.Where(e => e.thing.name == "BouncyBullet(Clone)").ToList();
		Assert.Equal(11, bouncy.Count);
		// Negating x turns the lean toward −X into a positive range. The range 9 to 30 is 0.3 to 1
		// times the speed of 30.
		Assert.All(bouncy, e => Assert.InRange(-e.thing.rigidbody.velocity.x, 9, 30));
		Assert.All(bouncy, e => Assert.InRange(e.thing.rigidbody.velocity.z, 9, 30));
	}
}
