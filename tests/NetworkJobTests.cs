using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The network game: the relay and two start programs, a host and a guest, each driven by its
/// commands.
/// </summary>
public class NetworkJobTests : System.IDisposable {

	class CProgram {
		public readonly Process process;
		public string sScreen;

		public CProgram(string sDll, string sArgs, int iPort) {
			ProcessStartInfo info = new ProcessStartInfo("dotnet", System.IO.Path.Combine(System.AppContext.BaseDirectory, sDll) + sArgs) {
				RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
			};
			info.Environment["PHOTON_SERVER"] = "localhost:" + iPort;
			process = Process.Start(info);
		}

		// Reads up to the screen's last line, or the program's end.
		public string read(string sLast = "blocks:") {
			List<string> asLines = new List<string>();
			while (true) {
				System.Threading.Tasks.Task<string> line = process.StandardOutput.ReadLineAsync();
				Assert.True(line.Wait(120000), "no answer after: " + string.Join("\n", asLines));
				if (line.Result == null) break;
				asLines.Add(line.Result);
				if (line.Result.StartsWith(sLast) || line.Result.StartsWith("no ") || line.Result == "quit") break;
			}
			return sScreen = string.Join("\n", asLines);
		}

		public string run(string sCommand) {
			process.StandardInput.WriteLine(sCommand);
			return read();
		}

		public string line(string sStart) {
			return sScreen.Split('\n').LastOrDefault(s => s.StartsWith(sStart)) ?? string.Empty;
		}
	}

	readonly CProgram relay, host, guest;

	public NetworkJobTests() {
		System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		int iPort = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		relay = new CProgram("PhotonServer.dll", " " + iPort, iPort);
		relay.read("relay listening");
		host = new CProgram("Example.dll", string.Empty, iPort);
		guest = new CProgram("Example.dll", string.Empty, iPort);
		host.read();
		guest.read();
	}

	public void Dispose() {
		foreach (CProgram program in new[] { host, guest, relay }) {
			if (!program.process.HasExited) program.process.Kill(true);
			program.process.WaitForExit();
		}
	}

	static string without(string s, string sPart) { return s.Replace(sPart, string.Empty); }

	// Both run frames in turn until the host's screen shows what is awaited.
	void together(string sAwaited, int iFrames = 5) {
		for (int i = 0; i < 200 && !host.sScreen.Contains(sAwaited); i++) {
			guest.run("frames " + iFrames);
			host.run("frames " + iFrames);
		}
		guest.run("frames " + iFrames);
		Assert.Contains(sAwaited, host.sScreen);
	}

	[Fact]
	public void hostAndGuestPlayARound() {
		// Connect, lobby, room list polled every 2 s; "waiting" only while no room is listed.
		foreach (CProgram program in new[] { host, guest }) {
			Assert.Contains("panels: Multiplayer", program.run("button multiplayer"));
			Assert.Contains("text: Waiting for rooms...", program.run("frames 130"));
			Assert.Contains("[Start Server]", program.sScreen);
		}
		// The host's room, and a start that waits for a second player.
		host.run("gui Start Server");
		for (int i = 0; i < 100 && !host.sScreen.Contains("[Start Game]"); i++) host.run("frames 1");
		string sRoom = Regex.Match(host.sScreen, "Roomname: (.+) / 1").Groups[1].Value;
		Assert.Contains(sRoom, new[] { "Mango", "Handkerchief", "Turnip", "Knickers", "Kebab", "Mr. Brown", "The Room", "Slumber", "Extraccion", "Kind Tremere" });
		host.run("gui Start Game");
		Assert.DoesNotContain("platforms:", host.run("frames 30"));
		// The guest joins from the list and its round starts.
		Assert.Contains("[Join " + sRoom + "]", guest.run("frames 130"));
		Assert.DoesNotContain("Waiting for rooms", guest.sScreen);
		guest.run("gui Join");
		Assert.Contains("panels:  |", guest.run("frames 10"));
		// The host's level reaches the guest; each has its own player, coloured by owner.
		together("other player:");
		together("mcguffin:", 50);
		Assert.Equal(without(host.line("platforms:"), " building"), without(guest.line("platforms:"), " building"));
		Assert.Equal(host.line("mcguffin:"), guest.line("mcguffin:"));
		Assert.Matches("^player: .* owner 1 green", host.line("player:"));
		Assert.Matches("^other player: .* owner 2 yellow", host.line("other player:"));
		Assert.Matches("^player: .* owner 2 yellow", guest.line("player:"));
		Assert.Matches("^other player: .* owner 1 green", guest.line("other player:"));
		// The guest's walk grows stairs on the host, which reach the guest too.
		guest.run("move 0 1.5 0");
		together("stairs:");
		Assert.Equal(host.line("stairs:"), guest.line("stairs:"));
		// The guest's touch of the McGuffin: the host picks the new spot.
		string sMcGuffin = guest.line("mcguffin:");
		guest.run("move " + Regex.Replace(sMcGuffin, @"mcguffin: \((.*), (.*), (.*)\)", "$1 $2 $3"));
		Assert.Contains("mcguffins 1", guest.sScreen);
		for (int i = 0; i < 20 && guest.line("mcguffin:") == sMcGuffin; i++) { host.run("frames 3"); guest.run("frames 3"); }
		Assert.NotEqual(sMcGuffin, guest.line("mcguffin:"));
		Assert.Equal(host.line("mcguffin:"), guest.line("mcguffin:"));
		// Both HUDs list both owners' scores, falls counted too.
		host.run("frames 3");
		Assert.Contains("score Green: 0; Yellow: 1;", host.sScreen);
		guest.run("move 0 -81 0");
		host.run("frames 3");
		Assert.Contains("score Green: 0; Yellow: -1;", host.sScreen);
		Assert.Contains("score Green: 0; Yellow: -1;", guest.sScreen);
		// The guest's new position reaches the host's copy of its player.
		guest.run("move 5 1.5 5");
		together("other player: (5.00, 1.50, 5.00)");
		// The host's timer runs on the guest, and its end ends both rounds.
		Assert.Equal(host.line("hud:").Split('|')[0], guest.line("hud:").Split('|')[0]);
		Assert.Matches("hud: timer (300|2[0-9][0-9]) ", host.line("hud:"));
		host.process.StandardInput.WriteLine("frames 18000");
		guest.process.StandardInput.WriteLine("frames 18000");
		host.read();
		guest.read();
		guest.run("frames 3");
		Assert.Contains("panels: End", host.sScreen);
		Assert.Contains("panels: End", guest.sScreen);
		Assert.DoesNotContain("\nplayer:", host.sScreen);
		Assert.DoesNotContain("\nplayer:", guest.sScreen);
		Assert.Contains("cursor: free", guest.sScreen);
		// Leaving disconnects; losing the relay quits the program.
		Assert.DoesNotContain("gui:", host.run("button leave"));
		Assert.False(host.process.HasExited);
		Assert.Contains("Roomname: " + sRoom + " / 1", guest.run("frames 5"));
		relay.process.Kill(true);
		Assert.EndsWith("quit", guest.run("frames 5") + guest.read());
		Assert.True(guest.process.WaitForExit(10000));
	}
}
