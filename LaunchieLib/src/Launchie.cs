/*
 * Updates an installation in place from a web server. The current version is looked up in a
 * versions.txt listing to find the target version, and the patch archive for that pair of versions
 * is downloaded into a __patch folder. The archive is unpacked there using a zip library loaded by
 * reflection from an embedded resource, then the files are copied over the working directory and
 * any paths listed in a __del file are removed. Callers run Setup, then Check or ForceCheck, then
 * Download, Extract and Finish, and Extract does nothing until a download has completed. On any
 * failure the error is written to errlog.txt and the Unity application quits.
 */
using System;
using System.Reflection;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;

using UnityEngine;

namespace LaunchieLib {
	public class Launchie {
		private string _url;
		private string _currentVersion;
		/// <summary>
		/// Separator used to build paths under __patch: "/" only when the platform reports Unix,
		/// otherwise a backslash.
		/// </summary>
		private string _dirsep;
		/// <summary>
		/// Percentage from 0 to 100 shared by downloading and extracting; each completion resets it
		/// to 0 after reporting 100 or the last file.
		/// </summary>
		private int _progress;
		private bool _isDownloading;
		/// <summary>
		/// Set only by a successful patch download completion; it gates Extract.
		/// </summary>
		private bool _canExtract;
		private bool _setupDone;
		/// <summary>
		/// -1 means not checked yet (also after a check that threw), 1 means the listing had a line
		/// for the current version, 0 means it had none.
		/// </summary>
		private int _check;
		public delegate void OnDownloadProgress();
		public delegate void OnDownloadDone();
		public delegate void OnExtractProgress();
		public delegate void OnExtractDone();
		
		public OnDownloadProgress onDownloadProgress;
		public OnDownloadDone onDownloadDone;
		public OnExtractProgress onExtractProgress;
		public OnExtractDone onExtractDone;
		
		private string _availableVersion = "";
		private string _release_notes = "";
		
		/// <summary>
		/// uname writes the kernel name as the first string of the buffer; isMac reads only that
		/// string.
		/// </summary>
		[DllImport("libc")]
		static extern int uname(IntPtr buf);
		public int getProgress() {
			return _progress;
		}
		public int progress {
			get {
				return _progress;
			}
		}
		public string getAvaliableVersion() {
			return _availableVersion;
		}
		public string avaliableVersion {
			get {
				return _availableVersion;
			}
		}
		public string getReleaseNotes() {
			return _release_notes;	
		}
		public string release_notes {
			get {
				return _release_notes;	
			}
		}
		
		public Launchie() {
			_dirsep = (isUnix() ? "/" : "\\");
			_progress = 0;
			_isDownloading = false;
			_canExtract = false;
			_check = -1;
			_setupDone = false;
		}
		public void Setup(string url, string currentVersion) {
			_url = url; _currentVersion = currentVersion;
			_setupDone = true;
		}
		/// <summary>
		/// Caches the result, so only the first call contacts the server unless earlier attempts
		/// threw and left the state at -1.
		/// </summary>
		public bool Check() {
			if (_check == -1)
				ForceCheck();
			return _check == 1;
		}
		public bool ForceCheck() {
			try {
				WebRequest req = WebRequest.Create(new Uri(_url+"/versions.txt"));
				WebResponse resp = req.GetResponse();
				StreamReader stream = new StreamReader(resp.GetResponseStream());
				string line;
				while ((line = stream.ReadLine()) != null) {
					// With current version "1.0", the line "1.0 1.1" matches because its first
					// three characters equal "1.0" and index 3 is whitespace. "1.05 1.1" fails
					// because index 3 is '5'.
					if (line.Length > _currentVersion.Length && line.Substring(0, _currentVersion.Length) == _currentVersion && char.IsWhiteSpace(line[_currentVersion.Length])) {
						// Everything after the one separator character becomes the available
						// version, so "1.0 1.1" yields "1.1".
						_availableVersion = line.Substring(_currentVersion.Length+1);
						_check = 1;
						stream.Close();
						return true;
					}
				} stream.Close(); _check = 0;
			} catch (Exception e) {
				File.WriteAllText("errlog.txt", e.ToString());
				Application.Quit();
			}
			return false;
		}
		/// <summary>
		/// Returns at once; the notes come from url/current_available/release_notes.txt and can be
		/// read through release_notes once onDownloadDone fires.
		/// </summary>
		public void DownloadReleaseNotes() {
			if (!_setupDone)
				return;
			try {
				_isDownloading = true;
				WebClient wc = new WebClient();
				wc.DownloadProgressChanged += delegate(object sender, DownloadProgressChangedEventArgs e) {
					_progress = e.ProgressPercentage;
					if (onDownloadProgress != null)
						onDownloadProgress();
				};
				wc.DownloadDataCompleted += delegate(object sender, DownloadDataCompletedEventArgs e) {
					if (e.Error != null) {
						_isDownloading = false;
						File.WriteAllText("errlog.txt", e.Error.ToString());
						Application.Quit();
						return;
					}
					// Progress is reported at 100 before being reset to 0, so listeners see the
					// download complete.
					_progress = 100;
					if (onDownloadProgress != null)
						onDownloadProgress();
					_release_notes = Encoding.UTF8.GetString(e.Result);
					_isDownloading = false;
					_progress = 0;
					if (onDownloadDone != null)
						onDownloadDone();
				};
				wc.DownloadDataAsync(new Uri(_url+"/"+_currentVersion+"_"+_availableVersion+"/release_notes.txt"));
			} catch (Exception e) {
				File.WriteAllText("errlog.txt", e.ToString());
				Application.Quit();
			}
		}
		public void Download() {
			if (!_setupDone)
				return;
			try {
				_isDownloading = true;
				WebClient wc = new WebClient();
				wc.DownloadProgressChanged += delegate(object sender, DownloadProgressChangedEventArgs e) {
					_progress = e.ProgressPercentage;
					if (onDownloadProgress != null)
						onDownloadProgress();
				};
				wc.DownloadDataCompleted += delegate(object sender, DownloadDataCompletedEventArgs e) {
					if (e.Error != null) {
						_isDownloading = false;
						File.WriteAllText("errlog.txt", e.Error.ToString());
						Application.Quit();
						return;
					}
					// Any old __patch folder is removed recursively and then recreated. The loops
					// poll until DirectoryInfo reports the new state before the patch file is
					// written.
					DirectoryInfo dir = new DirectoryInfo("__patch");
					if (dir.Exists) {
						dir.Delete(true);
						while (dir.Exists)
							dir.Refresh();
					}
					dir.Create();
					
					while (!dir.Exists) 
						dir.Refresh();
					
					// The whole response body is stored as one file named patch.
					FileStream f = File.OpenWrite("__patch"+_dirsep+"patch");
					f.Write(e.Result, 0, e.Result.Length);
					f.Close();
					_progress = 100;
					if (onDownloadProgress != null)
						onDownloadProgress();
					_canExtract = true;
					_isDownloading = false;
					_progress = 0;
					if (onDownloadDone != null)
						onDownloadDone();
				};
				wc.DownloadDataAsync(new Uri(_url+"/"+_currentVersion+"_"+_availableVersion+"/patch"));
			} catch (Exception e) {
				File.WriteAllText("errlog.txt", e.ToString());
				Application.Quit();
			}
		}
		public void Extract() {
			if (!_setupDone || !_canExtract)
				return;
			try {
				int total = 0, progress = 0;
				// The resource holds the zip library assembly, loaded from bytes, so its types are
				// reached only through reflection calls below.
				Stream stream = Assembly.GetAssembly(typeof(Launchie)).GetManifestResourceStream("LaunchieLib.lib");
				byte[] dll = new byte[stream.Length];
				stream.Read(dll, 0, (int)stream.Length);
				stream.Dispose();
				Assembly zipLib = Assembly.Load(dll);

				Type zipips = zipLib.GetType("ICSharpCode.SharpZipLib.Zip.ZipInputStream");
				Type zipentry = zipLib.GetType("ICSharpCode.SharpZipLib.Zip.ZipEntry");
				FileStream fs = File.Open("__patch"+_dirsep+"patch", FileMode.Open);
				object zips = zipips.InvokeMember(null, BindingFlags.CreateInstance |
				                                  BindingFlags.Instance |
				                                  BindingFlags.Public,
				                                  null, null, new object[] { fs });
				object ze;
				// The first pass counts only file entries so that progress can be a share of the
				// total. The stream is then closed and the archive reopened for the real pass.
				while ((ze = zipips.InvokeMember("GetNextEntry", BindingFlags.Public |
				                                 BindingFlags.Instance |
				                                 BindingFlags.InvokeMethod,
				                                 null, zips, null)) != null) {
					if ((bool)zipentry.InvokeMember("IsFile", BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance, null, ze, null))
						total++;
				}
				zipips.InvokeMember("Close", BindingFlags.Public |
				                    BindingFlags.Instance |
				                    BindingFlags.InvokeMethod,
				                    null, zips, null);
				fs = File.Open("__patch"+_dirsep+"patch", FileMode.Open);
				zips = zipips.InvokeMember(null, BindingFlags.CreateInstance |
				                           BindingFlags.Instance |
				                           BindingFlags.Public,
				                           null, null, new object[] { fs });
				while ((ze = zipips.InvokeMember("GetNextEntry", BindingFlags.Public |
				                                 BindingFlags.Instance |
				                                 BindingFlags.InvokeMethod,
				                                 null, zips, null)) != null) {
					
					string name;
					if ((bool)zipentry.InvokeMember("IsFile", BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance, null, ze, null)) {
						name = (string)zipentry.InvokeMember("Name", BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance, null, ze, null);
						long size = (long)zipentry.InvokeMember("Size", BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance, null, ze, null);
						// The other platform's separator is swapped for the local one, so on Unix
						// "data\\a.txt" becomes "data/a.txt" under __patch.
						FileInfo fi = new FileInfo("__patch"+_dirsep+name.Replace(_dirsep == "/" ? "\\" : "/", _dirsep != "/" ? "\\" : "/"));
						// Rejects names whose full path leaves __patch, such as "../x".
						if (!IsInsideDirectory(fi.FullName, "__patch"))
							throw new IOException("Patch entry outside of the patch folder: " + name);
						DirectoryInfo di = fi.Directory;
						if (!di.Exists)
							di.Create();
						FileStream w;
						// An existing file is truncated, so old bytes beyond the new length don't
						// remain.
						if (!fi.Exists)
							w = fi.Open(FileMode.CreateNew);
						else
							w = fi.Open(FileMode.Truncate);
						int read;
						// Copies exactly size bytes in chunks of at most 512, advancing by the
						// count the stream actually returned.
						for (long i = 0; i < size; i += read) {
							byte[] b = new byte[Math.Min(512, size-i)];
							read = (int)zipips.InvokeMember("Read", BindingFlags.Public |
							                           BindingFlags.Instance |
							                           BindingFlags.InvokeMethod,
							                           null, zips, new object[] { b, 0, b.Length });
							w.Write(b, 0, read);
						}
						w.Close();
						++progress;
						// The third of four files gives 3*100/4 = 75. total is at least 1 here
						// because this branch runs only for entries counted in the first pass.
						_progress = progress*100/total;
						if (onExtractProgress != null)
							onExtractProgress();
					} else {
						// Directory entries are created relative to the working directory, not
						// under __patch, after checking that they stay inside it.
						name = (string)zipentry.InvokeMember("Name", BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance, null, ze, null);
						if (!IsInsideDirectory(name, Directory.GetCurrentDirectory()))
							throw new IOException("Patch entry outside of the installation folder: " + name);
						if (!Directory.Exists(name))
							Directory.CreateDirectory(name);
					}
				}
				zipips.InvokeMember("Close", BindingFlags.Public |
				                    BindingFlags.Instance |
				                    BindingFlags.InvokeMethod,
				                    null, zips, null);
				// Only the archive is deleted; the unpacked files stay in __patch for Finish.
				new FileInfo("__patch"+_dirsep+"patch").Delete();
				_progress = 0;
				if (onExtractDone != null)
					onExtractDone();
			} catch (Exception e) {
				File.WriteAllText("errlog.txt", e.ToString());
				Application.Quit();
			}
		}
		public bool Finish() {
			try {
				if (isUnix()) {
					// On macOS the copy is done in managed code, on other Unix systems by a shell,
					// and elsewhere by cmd.
					if (isMac()) {
						MergeRecursive("__patch");
						new DirectoryInfo("__patch").Delete(true);
					} else {
						DirectoryInfo dir = new DirectoryInfo("__patch");
						while (!dir.Exists)
							dir.Refresh();
						ProcessStartInfo start = new ProcessStartInfo("sh", "-c 'cp -R -f __patch/* .'");
						start.UseShellExecute = false;
						start.CreateNoWindow = true;
						Process proc = Process.Start(start);
						proc.WaitForExit();
						start = new ProcessStartInfo("sh", "-c 'rm -r -f __patch'");
						start.UseShellExecute = false;
						start.CreateNoWindow = true;
						proc = Process.Start(start);
						proc.WaitForExit();
					}
				} else {
					// xcopy /E copies subfolders including empty ones and /Y overwrites without
					// asking; the same cmd call then removes __patch.
					ProcessStartInfo start = new ProcessStartInfo("cmd", "/C \"xcopy /E /Y __patch\\* . & rmdir /S /Q __patch\"");
					start.CreateNoWindow = true;
					start.WindowStyle = ProcessWindowStyle.Hidden;
					Process proc = Process.Start(start);
					proc.WaitForExit();
				}
				// Deletions run after the copy, so a path listed in __del is removed even if the
				// patch just supplied it.
				HandleDelFile();
			} catch (Exception e) {
				File.WriteAllText("errlog.txt", e.ToString());
				Application.Quit();
			}
			return true;
		}
		public bool isDownloading { get {
				return _isDownloading;
			}
		}
		/// <summary>
		/// Any failure, including a missing libc, yields false; the 8192-byte buffer is freed on
		/// every path.
		/// </summary>
		private bool isMac() {
			IntPtr buf = IntPtr.Zero;
			try {
				buf = Marshal.AllocHGlobal (8192);
				if (uname (buf) == 0) {
					string os = Marshal.PtrToStringAnsi (buf);
					if (os == "Darwin") return true;
				}
			} catch {
			} finally {
				if (buf != IntPtr.Zero)
					Marshal.FreeHGlobal (buf);
			}
			
			return false;
		}
		private bool isWindows() {
			// True for every platform value other than Unix, MacOSX and Xbox.
			return (Environment.OSVersion.Platform != PlatformID.Unix) && (Environment.OSVersion.Platform != PlatformID.MacOSX) && (Environment.OSVersion.Platform != PlatformID.Xbox);
		}
		private bool isUnix() {
			return Environment.OSVersion.Platform == PlatformID.Unix;
		}
		private static bool IsInsideDirectory(string path, string baseDir) {
			// The trailing separator stops a base of "/app" from accepting "/application/x". The
			// comparison is ordinal and therefore case-sensitive.
			string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
		}
		/// <summary>
		/// Each line of __del is a path relative to the working directory. It is deleted as a file
		/// or, failing that, as a whole directory; paths that don't exist are skipped. __del itself
		/// is deleted after the last line.
		/// </summary>
		public void HandleDelFile() {
			FileInfo file = new FileInfo("__del");
			if (file.Exists) {
				StreamReader reader = new StreamReader(file.OpenRead());
				string line;
				while ((line = reader.ReadLine()) != null) {
					// Backslashes become the local separator before the containment check.
					line = line.Replace("\\", _dirsep);
					if (!IsInsideDirectory(line, Directory.GetCurrentDirectory()))
						throw new IOException("Delete entry outside of the installation folder: " + line);
					FileInfo fi = new FileInfo(line);
					if (fi.Exists) {
						fi.Delete();
						while (fi.Exists)
							fi.Refresh();
					} else {
						DirectoryInfo di = new DirectoryInfo(line);
						if (di.Exists) {
							di.Delete(true);
							while (di.Exists)
								di.Refresh();
						}
					}
				}
				reader.Close();
				file.Delete();
			}
		}
		
		/// <summary>
		/// Each item's destination is its full path with the text "__patch" removed, which places
		/// it at the same relative spot in the working directory. Directories are created and
		/// recursed into before files, and files are copied with overwrite and then deleted from
		/// the source.
		/// </summary>
		private void MergeRecursive(string dir) {
			DirectoryInfo source = new DirectoryInfo(dir);
			foreach (DirectoryInfo d in source.GetDirectories()) {
				DirectoryInfo destdir = new DirectoryInfo(d.FullName.Replace("__patch", ""));
				if (!destdir.Exists) {
					destdir.Create();
					while (!destdir.Exists)
						destdir.Refresh();
				}
				
				MergeRecursive(d.FullName);
			}
			foreach (FileInfo f in source.GetFiles()) {
				f.CopyTo(f.FullName.Replace("__patch", ""), true);
				f.Delete();
				while (f.Exists)
					f.Refresh();
			}
		}
	}
}
