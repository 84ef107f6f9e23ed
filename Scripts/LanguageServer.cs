using UnityEngine;
using System;
using System.Xml.Serialization;
using System.IO;

public class LanguageServer : MonoBehaviour {
	
	[XmlRoot("Lang")]
	public class Lang {
		[XmlArray("Strings", IsNullable=false)]
		[XmlArrayItem("String")]
		public string[]import;
	}
	
	public string[] strings;
	
	public void LoadLang(){
		
		LanguageServer.Lang import;
		// With no stored Language, GetInt gives 0, so resource "languages/0" is loaded.
		string fileContent = Resources.Load("languages/" + PlayerPrefs.GetInt("Language")).ToString();
        
		XmlSerializer serializer = new XmlSerializer(typeof(LanguageServer.Lang));
		TextReader textReader = new StringReader(fileContent);
		import = (LanguageServer.Lang) serializer.Deserialize(textReader);
		
		strings = import.import;
	}
	
	
	
	public string Format(int id, string input){
		return Format(id, new string[] { input });
	}
	
	/// <summary>
	/// A placeholder is "%" plus two digits indexing input. For example, "Level %00" with {"5"}
	/// gives "Level 5". A literal percent is written ";perc;" and is restored only after every
	/// placeholder is replaced. The search goes on after each inserted value, so a "%" in a value stays.
	/// </summary>
	public string Format(int id, string[] input){
		string orig = strings[id];
		int searchFrom = 0;
		while(orig.IndexOf('%', searchFrom) != -1) {
			int firstInd = orig.IndexOf('%', searchFrom);
			int lastInd = firstInd+3;
			int replacementInd = int.Parse(orig.Substring((firstInd+1),2));
			orig = orig.Substring(0, firstInd)+input[replacementInd]+orig.Substring(lastInd, orig.Length-lastInd);
			searchFrom = firstInd+input[replacementInd].Length;
		}
		orig = orig.Replace(";perc;", "%");
		return orig;
	}
}
