using UnityEngine;

namespace Game {
	/// <summary>The start: registers the scene builders, loads the first scene and takes typed commands.</summary>
	public static class Program {
		public static void Main(string[] args) {
			Scenes.Register();
			Engine.LoadScene(args.Length > 0 ? int.Parse(args[0]) : 0);
			Host.Run(System.Console.In, System.Console.Out);
		}
	}
}
