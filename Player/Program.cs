// The start program: `dotnet run --project Player -- <seconds>` boots the app and runs frames for that long.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
		string root = Path.Combine(Path.GetTempPath(), "app-player");
		Boot.Setup(root);
		Boot.CreateStartScene();
		EngineHost.RunSeconds(seconds);
		Debug.Log("[Boot] scene after " + seconds + " s: " + Application.loadedLevelName);
		Boot.Server.Dispose();
		return 0;
	}
}
