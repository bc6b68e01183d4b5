/*
 * Runs an update check on a worker thread at start, then moves a centered GUI box through numbered
 * states: update available with a Download button (1), up to date (2), downloading (3), unpacking
 * (4) with a progress bar, and done with a Quit button (5). Handlers attached to the Launchie
 * events advance guistate and text, and OnGUI reads both each frame.
 */
using UnityEngine;
using System.Threading;

using LaunchieLib;

public class LaunchieGUI : MonoBehaviour {

  Launchie _launchie;
  public string update_url = "https://patches.example/GamePatches";
  string text = null;
  int guistate;
  int download_progress;
  /// <summary>
  /// Written by the worker thread and read in Update, so it is volatile so that the main thread
  /// sees the write.
  /// </summary>
  volatile bool load_startup;

	void Start () {
    text = "Checking for updates...";
    new Thread(Asyncwork).Start();
  }

  void Update()
  {
    // The level load waits for Update so it runs on Unity's main thread, not inside Asyncwork.
    if (load_startup)
    {
      load_startup = false;
      Application.LoadLevel("Startup");
    }
  }

  void Asyncwork()
  {
    string current_version = "0.2";

    _launchie = new Launchie();
    _launchie.Setup(update_url, current_version);

    if (_launchie.Check())
    {
      guistate = 1;
      text = "There is update: " + _launchie.avaliableVersion;
      _launchie.onDownloadDone += DownloadReleaseNotesDone;
      _launchie.DownloadReleaseNotes();
    }
    else
    {
      guistate = 2;
      text = "Game is up to date :)";
      load_startup = true;
    }
  }

  private void DownloadReleaseNotesDone () {
    text = "There is update: " + _launchie.avaliableVersion + "\n" + _launchie.release_notes;
  }

  private void DownloadPatch () {

    if (guistate == 1)
    {
      // Detaching the release-notes handler stops the patch download's completion from overwriting
      // text with release notes.
      _launchie.onDownloadDone -= DownloadReleaseNotesDone;
      _launchie.onDownloadProgress += DownloadPatchProgress;
      _launchie.onDownloadDone += DownloadPatchDone;

      guistate = 3;
      text = "Downloading " + _launchie.avaliableVersion + "\n" + _launchie.release_notes;
      _launchie.Download();
    }
  }

  private void DownloadPatchDone()
  {
    // Reset so extraction progress starts from zero, because the Max in the progress handlers
    // never lets the value drop.
    download_progress = 0;
    _launchie.onExtractProgress += ExtractProgress;
    _launchie.onExtractDone += ExtractDone;

    guistate = 4;
    text = "Unpacking " + _launchie.avaliableVersion + "\n" + _launchie.release_notes;
    _launchie.Extract();
  }

  private void DownloadPatchProgress()
  {
    download_progress = Mathf.Max(_launchie.progress, download_progress);
  }

  private void ExtractProgress()
  {
    download_progress = Mathf.Max(_launchie.progress, download_progress);
  }

  private void ExtractDone () {

    _launchie.Finish();

    guistate = 5;
    text = "Download complete!\nPlease restart game.";
  }

  void OnGUI()
  {
    int width = 300;
    int height = 200;

    int x = (Screen.width - width) / 2;
    int y = (Screen.height - height) / 2;
    
    GUI.Box (new Rect(x,y,width,height), text);
    if (guistate == 1)
    {
      if (GUI.Button(new Rect(x+50,y+150,width/3*2,30), "Download"))
      {
        DownloadPatch();
      }
    }
    else if (guistate == 3 || guistate == 4)
    {
      GUI.Box (new Rect(x+50,y+150,width/3*2,30), string.Empty);
      // The fill is 200 px scaled by percent: 45 gives 200*45/100 = 90 px, multiplying before the
      // integer divide.
      GUI.Box (new Rect(x+50,y+150,(width/3*2)*download_progress/100,30), string.Empty);
    }
    else if (guistate == 5)
    {
      if (GUI.Button(new Rect(x+50,y+150,width/3*2,30), "Quit"))
      {
        Application.Quit();
      }
    }

  }
}
