/*
 * Drives the Launcher scene against a local HTTP server shaped like the patch server and checks
 * the outcomes of an update check. PatchServer writes versions.txt and a 0.2_0.3 folder of release
 * notes under a temp folder, and Patch adds a zip. A background thread answers requests with the
 * matching file or a 404. Tests pass a url= argument with scripted frames and clicks, then read
 * the GUI, the output and errlog.txt.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class UpdaterTests
{
	/// <summary>
	/// Serves the files of a temporary folder shaped like the patch server on 127.0.0.1.
	/// </summary>
	class PatchServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		/// <summary>
		/// Each server gets its own GUID-named temp folder, which keeps instances apart; Dispose
		/// deletes the folder recursively.
		/// </summary>
		public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "patches" + Guid.NewGuid().ToString("N"))).FullName;
		public readonly string Url;

		public PatchServer(string versions)
		{
			// Binding port 0 lets the OS pick a free loopback port, which is read and then
			// released so HttpListener can listen on it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Url = "http://127.0.0.1:" + port + "/GamePatches";
			// CreateDirectory returns the 0.2_0.3 folder, so its Parent is GamePatches, where
			// versions.txt is written.
			File.WriteAllText(Directory.CreateDirectory(Root + "/GamePatches/0.2_0.3").Parent.FullName + "/versions.txt", versions);
			File.WriteAllText(Root + "/GamePatches/0.2_0.3/release_notes.txt", "Faster tracks");
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// As a background thread it does not keep the process alive after the tests finish.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Patch(params string[] namesAndTexts)
		{
			// Arguments alternate entry name and text, so their count must be even; an odd count
			// throws on the last index.
			using (ZipArchive zip = ZipFile.Open(Root + "/GamePatches/0.2_0.3/patch", ZipArchiveMode.Create))
				for (int i = 0; i < namesAndTexts.Length; i += 2)
					using (StreamWriter w = new StreamWriter(zip.CreateEntry(namesAndTexts[i]).Open()))
						w.Write(namesAndTexts[i + 1]);
		}

		void Serve()
		{
			// Dispose closes the listener, which makes GetContext throw; the catch then ends the
			// loop quietly.
			try
			{
				while (true)
				{
					HttpListenerContext c = listener.GetContext();
					// The URL path is appended to Root, so /GamePatches/versions.txt maps to
					// Root/GamePatches/versions.txt.
					string file = Root + c.Request.Url.AbsolutePath;
					if (File.Exists(file))
					{
						byte[] body = File.ReadAllBytes(file);
						c.Response.ContentLength64 = body.Length;
						c.Response.OutputStream.Write(body, 0, body.Length);
					}
					else c.Response.StatusCode = 404;
					c.Response.Close();
				}
			}
			catch (Exception) { }
		}

		public void Dispose()
		{
			listener.Close();
			Directory.Delete(Root, true);
		}
	}

	[Fact]
	public void NoUpdateForThisVersionLoadsTheStartup()
	{
		using (PatchServer server = new PatchServer("0.1 0.2\n0.3 0.4\n"))
		using (GameFolder game = new GameFolder())
		{
			// No versions line starts with 0.2, so the launcher reports no update and moves on to
			// Startup.
			game.Run("Launcher", "url=" + server.Url, "until:Startup");
			Assert.Contains("box: Game is up to date :)", Engine.gui);
			Assert.Contains("scene: Startup", game.Output);
		}
	}

	[Fact]
	public void UnreachableServerIsLoggedAndQuits()
	{
		PatchServer server = new PatchServer("");
		// Disposing at once leaves a URL on a port that no longer listens, so the request fails
		// with a WebException.
		server.Dispose();
		using (GameFolder game = new GameFolder())
		{
			game.Run("Launcher", "url=" + server.Url, "frames:300");
			Assert.Contains("WebException", File.ReadAllText("errlog.txt"));
			Assert.EndsWith("quit" + Environment.NewLine, game.Output);
		}
	}

	[Fact]
	public void UpdateFoundShowsTheReleaseNotesAndDownload()
	{
		using (PatchServer server = new PatchServer("0.21 0.4\n0.2 0.3\n"))
		using (GameFolder game = new GameFolder())
		{
			game.Run("Launcher", "url=" + server.Url, "frames:180");
			// The leading 0.21 line must not match 0.2; the 0.2 line yields 0.3, shown with the
			// release notes.
			Assert.Equal(new[] { "box: There is update: 0.3\nFaster tracks", "button: Download" }, Engine.gui);
		}
	}

	[Fact]
	public void MissingReleaseNotesOrPatchIsLoggedAndQuits()
	{
		foreach (string missing in new[] { "release_notes.txt", "patch" })
			using (PatchServer server = new PatchServer("0.2 0.3\n"))
			using (GameFolder game = new GameFolder())
			{
				// Deleting one file makes its request return 404, which must be logged before the
				// launcher quits.
				File.Delete(server.Root + "/GamePatches/0.2_0.3/" + missing);
				game.Run("Launcher", "url=" + server.Url, "frames:180", "click:Download", "frames:120");
				Assert.Contains("(404)", File.ReadAllText("errlog.txt"));
				Assert.EndsWith("quit" + Environment.NewLine, game.Output);
			}
	}

	[Fact]
	public void PatchIsUnpackedCopiedOverTheGameAndDeletesWhatDelNames()
	{
		using (PatchServer server = new PatchServer("0.2 0.3\n"))
		using (GameFolder game = new GameFolder())
		{
			// The __del entry lists one path per line for the launcher to remove.
			server.Patch("Data/levels.txt", "new levels", "version.txt", "0.3", "__del", "old.txt\nData/gone.txt\n");
			File.WriteAllText("old.txt", "old");
			Directory.CreateDirectory("Data");
			File.WriteAllText("Data/levels.txt", "old levels");
			File.WriteAllText("Data/gone.txt", "gone");
			game.Run("Launcher", "url=" + server.Url, "frames:180", "click:Download", "frames:120", "show", "click:Quit");
			Assert.Contains("box: Download complete!\nPlease restart game.", game.Output);
			Assert.Equal("new levels", File.ReadAllText("Data/levels.txt"));
			Assert.Equal("0.3", File.ReadAllText("version.txt"));
			// Neither the listed files, nor __del itself, nor a __patch folder may remain.
			Assert.False(File.Exists("old.txt") || File.Exists("Data/gone.txt") || File.Exists("__del") || Directory.Exists("__patch"));
			Assert.EndsWith("quit" + Environment.NewLine, game.Output);
		}
	}

	[Fact]
	public void PatchOrDeleteEntryOutsideItsFolderIsRefused()
	{
		using (PatchServer server = new PatchServer("0.2 0.3\n"))
		using (GameFolder game = new GameFolder())
		{
			// This entry points two levels above the patch folder, so the launcher must refuse it.
			server.Patch("../../escaped.txt", "out");
			game.Run("Launcher", "url=" + server.Url, "frames:180", "click:Download", "frames:120");
			Assert.Contains("Patch entry outside of the patch folder: ../../escaped.txt", File.ReadAllText("errlog.txt"));
			Assert.False(File.Exists("../escaped.txt"));
			Assert.Contains("quit", game.Output);
		}
		using (PatchServer server = new PatchServer("0.2 0.3\n"))
		using (GameFolder game = new GameFolder())
		{
			// The file sits in the parent folder and is named after the game folder to keep it
			// distinct; it is listed for deletion and must survive.
			string outside = "../" + System.IO.Path.GetFileName(game.Path) + ".txt";
			File.WriteAllText(outside, "kept");
			server.Patch("__del", outside);
			game.Run("Launcher", "url=" + server.Url, "frames:180", "click:Download", "frames:120");
			Assert.Contains("Delete entry outside of the installation folder: " + outside, File.ReadAllText("errlog.txt"));
			Assert.True(File.Exists(outside));
			File.Delete(outside);
		}
	}
}
