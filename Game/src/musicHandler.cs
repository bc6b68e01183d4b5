/*
 * Scans the Music folder under Application.dataPath and sends each file with a supported extension
 * to addSong on this GameObject, with forward slashes in the path. If the folder is missing, it
 * creates the folder instead. It runs at Start and again on refresh.
 */
using UnityEngine;
using System.IO;
using System.Linq;

public class musicHandler : MonoBehaviour
{
	// Use this for initialization
	private void Start()
	{
		getSongs();
	}	
		
	public void getSongs() {
		string folderPath = Application.dataPath + "/Music";
		folderPath = folderPath.Replace("\\","/");
		
		if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXDashboardPlayer)
		{
			if( !folderPath.StartsWith("/") )
			{
				folderPath = "/" + folderPath;
			}
		}
		
		if( Directory.Exists(folderPath) )
		{
			string[] SupportedFileExtensions = new string[] {".MP3", ".WAV", ".OGG", ".M4A", ".WMA", ".FLAC"};
			string[] files = Directory.GetFiles(folderPath);
			foreach(string s in files) {
				// The extension match ignores case, so ".mp3" and ".MP3" both pass.
				if(SupportedFileExtensions.Contains(Path.GetExtension(s), System.StringComparer.OrdinalIgnoreCase)) {
					string tempPath = s.Replace("\\","/");
					gameObject.SendMessage("addSong", tempPath);
				}
			}
		}
		else
		{
			Directory.CreateDirectory(folderPath);
		}
	}
	
	/// <summary>
	/// Receives the refresh message sent when the menu's Refresh button is pressed.
	/// </summary>
	private void refresh()
	{
		getSongs();
	}
}
