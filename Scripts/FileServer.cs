/*
 * Lists, checks and deletes levels stored as .xml files in the persistent data folder, each
 * optionally paired with a .png of the same base name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class FileServer : MonoBehaviour {
	
	public List<string[]> ListAllPersonalLevels(bool excludeNonOriginals){
		
		List<string[]> lvlList = new List<string[]>();
		
		DirectoryInfo dir = new DirectoryInfo(UnityEngine.Application.persistentDataPath);
		FileInfo[] info = dir.GetFiles();
		
		foreach (FileInfo f in info){
			// With excludeNonOriginals, a level is listed only if its .png exists as well; either
			// way the extension test ignores case, editor.temp.ak47 is skipped, and each entry is
			// {name, last write time}.
			if(excludeNonOriginals){
				if(Path.GetExtension(f.Name).ToUpper() == ".XML" && Path.GetFileNameWithoutExtension(f.Name) != "editor.temp.ak47" && File.Exists(Path.Combine(Application.persistentDataPath, Path.GetFileNameWithoutExtension(f.Name) + ".png"))) {
					lvlList.Add(new string[] { Path.GetFileNameWithoutExtension(f.Name), f.LastWriteTime.ToString() });
				}
			} else {
				if(Path.GetExtension(f.Name).ToUpper() == ".XML" && Path.GetFileNameWithoutExtension(f.Name) != "editor.temp.ak47")
					lvlList.Add(new string[] { Path.GetFileNameWithoutExtension(f.Name), f.LastWriteTime.ToString() });
			}
		}
		
		return lvlList;
	}
	
	public void DeleteLevel(string input){
		
		File.Delete(Path.Combine(UnityEngine.Application.persistentDataPath, input+".xml"));
		
		// The .png is optional, so it is checked first; the .xml delete runs regardless.
		if(File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, input+".png"))){
			File.Delete(Path.Combine(UnityEngine.Application.persistentDataPath, input+".png"));
		}
	}
	
	public bool LevelExists(string input){
		
		return File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, input+".xml"));
		
	}
}
