/*
 * Starts a local Python HTTP server once per test process, on a free loopback port, serving a
 * temporary web folder seeded with the promo image, and routes every request there through
 * http_proxy. XDG_CONFIG_HOME points at the same folder; this must happen before PlayerPrefs is
 * first touched, because its path is fixed then. play runs the Player with Console captured, and
 * the server's output is gathered for said.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the stand-in host on a free port of 127.0.0.1, and the Player's own line handling
static class Host {
	public static readonly string promo;
	static readonly StringBuilder output_ = new StringBuilder();

	static Host() {
		string root = AppContext.BaseDirectory;
		while(!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
		string temp = Directory.CreateTempSubdirectory().FullName;
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", temp);
		promo = Path.Combine(temp, "www/mobile/ads/weightloss/pc/pcpaid.jpg");
		Directory.CreateDirectory(Path.GetDirectoryName(promo));
		File.Copy(Path.Combine(root, "stubs/www/mobile/ads/weightloss/pc/pcpaid.jpg"), promo);
		TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		// Port 0 lets the system pick a free port; it is closed again so the server can take it.
		int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		Process server = Process.Start(new ProcessStartInfo("python3") { ArgumentList = { Path.Combine(root, "stubs/vendor_server.py"), port.ToString(), Path.Combine(temp, "www") }, RedirectStandardOutput = true });
		server.OutputDataReceived += (s, e) => { lock(output_) output_.AppendLine(e.Data); };
		server.BeginOutputReadLine();
		AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
		// Polls up to 50 times at 100 ms, 5 seconds in all, and goes on even if the server never
		// answers.
		for(int i = 0; i < 50 && !listening(port); i++) Thread.Sleep(100);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
	}

	static bool listening(int port) {
		try {
			new TcpClient("127.0.0.1", port).Dispose();
			return true;
		}
		catch(SocketException) {
			return false;
		}
	}

	public static void reset() {
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// Waits up to 5 seconds, because the server's output arrives on another thread.
	/// </summary>
	public static bool said(string line) {
		for(int i = 0; i < 50; i++) {
			lock(output_) if(output_.ToString().Contains(line)) return true;
			Thread.Sleep(100);
		}
		return false;
	}

	// what the screen shows for these lines
	public static string play(params string[] lines) {
		StringWriter screen = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(screen);
		try {
			Player.run(new StringReader(string.Join("\n", lines)));
		}
		finally {
			Console.SetOut(console);
		}
		return screen.ToString();
	}

	// a launch with the saved login, the promo not due, reaches the app
	public static string app(params string[] lines) {
		PlayerPrefs.SetString("login_info", "ann@example.com\nyoga");
		PlayerPrefs.SetString("last_run_date_yoga-weightloss", DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
		// "wait 0" adds no time of its own: like any line it runs one second, 60 frames, before
		// the first given line.
		return play(new[] { "wait 0" }.Concat(lines).ToArray());
	}
}
