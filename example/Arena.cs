// The host's part, what Unity's scene and player would do: it lays out the arena, makes this
// process the server (with the argument "client", a client), sets start and runs the frames,
// printing each event with the game time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Arena {
	
	static readonly string[] Banners = {"numOne", "numTwo", "numThree", "go", "waveOneComplete", "waveTwoComplete", "waveThreeComplete"};
	
	public static void Main(string[] args) {
		float seconds = args.Length > 0 ? float.Parse(args[0]) : 180;
		Network.isServer = !(args.Length > 1 && args[1] == "client");
		Console.SetOut(new Timed());
		Master master = Lay();
		master.start = true;
		foreach (GameObject happened in Run(master, seconds)) {
			if (happened.rigidbody == null) Console.WriteLine(happened.name + (happened.active ? " shown" : " hidden"));
			else Console.WriteLine(happened.name + " at " + happened.transform.position + " velocity " + happened.rigidbody.velocity);
		}
	}
	
	/// <summary>
	/// Begins a new scene with the arena: the sides Bottom, Top, Left and Right with their spawn
	/// points, the bullet prefabs, the hidden banners and the Master object, whose fields are set to
	/// them as Unity's scene would set them.
	/// </summary>
	public static Master Lay() {
		Engine.NewScene();
		GameObject holder = new GameObject("Master");
		holder.AddComponent<NetworkView>();
		Master master = holder.AddComponent<Master>();
		master.Bottom = Side("Bottom", 6, x => new Vector3(x, 0, -15));
		master.Top = Side("Top", 7, x => new Vector3(x, 0, 15));
		master.Left = Side("Left", 4, z => new Vector3(-15, 0, z));
		master.Right = Side("Right", 5, z => new Vector3(15, 0, z));
		foreach (string name in new[] {"NormalBullet", "BouncyBullet", "LaserBullet", "EmitterBullet", "SeperatingBullet", "TronBullet"}) {
			GameObject prefab = new GameObject(name);
			prefab.AddComponent<Rigidbody>();
			typeof(Master).GetField(name).SetValue(master, prefab);
		}
		foreach (string name in Banners) {
			GameObject banner = new GameObject(name);
			banner.active = false;
			typeof(Master).GetField(name).SetValue(master, banner);
		}
		return master;
	}
	
	/// <summary>A side holding count spawn points named after it, spread evenly along it.</summary>
	static Transform Side(string name, int count, Func<float, Vector3> along) {
		Transform side = new GameObject(name).transform;
		for (int i = 0; i < count; i++) {
			Transform point = new GameObject(name + i).transform;
			point.parent = side;
			point.position = along(4 * i - 2 * (count - 1));
		}
		return side;
	}
	
	/// <summary>
	/// Runs frames at 60 a second for the game seconds given, and hands on each event as it
	/// happens: a banner shown or hidden, or a bullet spawned.
	/// </summary>
	public static IEnumerable<GameObject> Run(Master master, float seconds) {
		GameObject[] banners = Array.ConvertAll(Banners, name => (GameObject)typeof(Master).GetField(name).GetValue(master));
		List<GameObject> shown = new List<GameObject>();
		int known = Engine.objects.Count;
		for (int frame = 0; frame < seconds * 60; frame++) {
			Engine.Frame();
			foreach (GameObject banner in banners) {
				if (banner.active != shown.Contains(banner)) {
					if (banner.active) shown.Add(banner); else shown.Remove(banner);
					yield return banner;
				}
			}
			while (known < Engine.objects.Count) yield return Engine.objects[known++];
		}
	}
	
	/// <summary>Puts the game time before each line printed, Master's own among them.</summary>
	class Timed : TextWriter {
		readonly TextWriter	output	= Console.Out;
		public override Encoding Encoding { get { return output.Encoding; } }
		public override void WriteLine(string line) { output.WriteLine(Time.time.ToString("F2").PadLeft(7) + "  " + line); }
	}
}
