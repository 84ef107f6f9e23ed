/*
 * Holds the level being played or edited as a WorldContainer of typed block positions and keeps
 * scene objects in step with it. Start loads the level named by a Retainer object's levelToLoad,
 * from Resources or persistent data per isResource, or builds a new one-block world when there is
 * none. Loading clears tagged scene objects, instantiates one prefab per block from blockObjects
 * indexed by type, and applies the background and theme textures. AddBlock and RemoveBlock change
 * scene and list together, and SaveToPD writes the list back as XML.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class WorldController : MonoBehaviour {
	
	public GameObject[] blockObjects;
	
	[NonSerialized] public WorldContainer CurrentWorld;
	
	[NonSerialized] private Block CurrentBlock;
	[NonSerialized] private Block newBlock;

	public Material blockMaterial;
	
	[NonSerialized] private RetainerScript retainerComp;
	/// <summary>
	/// collectableLength counts blocks of type 2 and 5 while building; collectableCount is set
	/// equal to it afterwards.
	/// </summary>
	[NonSerialized] public int collectableLength;
	[NonSerialized] public int collectableCount;
	
	[NonSerialized] public List<GameObject> keyList = new List<GameObject>();
	[NonSerialized] public List<GameObject> exitList = new List<GameObject>();
	
	[XmlRoot("World")]
	public class WorldContainer {
		[XmlElement("Background")]
		public string background;
		[XmlElement("Theme")]
		public string blockTheme;
		[XmlElement("OnlineID")]
		public string onlineID;
		[XmlElement("Timeout")]
		public int timeout;
		[XmlArray("Blocks", IsNullable=false)]
		[XmlArrayItem("Block")]
		public List<Block> blocks = new List<Block>();
	}
	
	public class Block {
		public Vector3 Position;
		public int Type;
		
	}
	
	void Start () {
		if(GameObject.Find("Retainer") != null) {
			retainerComp = GameObject.Find("Retainer").GetComponent<RetainerScript>();
		}
		
		if(retainerComp != null){
			if(retainerComp.levelToLoad != string.Empty){
				LoadWorld(retainerComp.levelToLoad, retainerComp.isResource);
			} else {
				NewWorld();
			}
		} else {
			NewWorld();
		}
	}
	
	public void LoadWorld(string name, bool resource){
		ClearAll();
		if(resource){
			CurrentWorld = LoadFromResource(name);
			
			// A missing resource returns null and falls back to a new world.
			if(CurrentWorld == null){
				NewWorld();
			} else {
				BuildWorld();
			}
		} else {
			CurrentWorld = LoadFromPD(name);
			
			if(CurrentWorld == null){
				NewWorld();
			} else {
				BuildWorld();
			}
		}
	}
	
	public void NewWorld(){
		ClearAll();
		// ClearAll runs first; the texture and theme loaders write their names back into
		// CurrentWorld, so it must exist before they run.
		CurrentWorld = new WorldController.WorldContainer();
		CurrentWorld.background = "Stars";
		CurrentWorld.blockTheme = "White";
		CurrentWorld.timeout = 120;
		LoadWorldTexture(CurrentWorld.background, true);
		LoadBlockTheme(CurrentWorld.blockTheme, true);
		AddBlock(new Vector3(0,0,0), 0);
	}
	
	void BuildWorld () {
		// Type indexes blockObjects directly and picks the tracking list: 1 into keyList, 3 into
		// exitList.
		for(int i = 0; i < CurrentWorld.blocks.Count; i++){
			
			switch(CurrentWorld.blocks[i].Type){
			
			case 1:
				keyList.Add((GameObject)Instantiate(blockObjects[CurrentWorld.blocks[i].Type], CurrentWorld.blocks[i].Position, Quaternion.identity));
				break;
				
			case 3:
				exitList.Add((GameObject)Instantiate(blockObjects[CurrentWorld.blocks[i].Type], CurrentWorld.blocks[i].Position, Quaternion.identity));
				break;
				
			default:
				// Collectables are counted only here, not in AddBlock, so blocks added later leave
				// collectableLength unchanged.
				if(CurrentWorld.blocks[i].Type == 2 || CurrentWorld.blocks[i].Type == 5){
					collectableLength++;
				}
				Instantiate(blockObjects[CurrentWorld.blocks[i].Type], CurrentWorld.blocks[i].Position, Quaternion.identity);
				break;
			}
		}
		
		collectableCount = collectableLength;
		
		LoadWorldTexture(CurrentWorld.background, true);
		LoadBlockTheme(CurrentWorld.blockTheme, true);
	}
	
	/// <summary>
	/// Nothing checks for a block already at location, so adding twice there gives two entries and
	/// two objects.
	/// </summary>
	public void AddBlock(Vector3 location, int kind){
		switch(kind){
			
			case 1:
				keyList.Add((GameObject)Instantiate(blockObjects[kind], location, Quaternion.identity));
				break;
				
			case 3:
				exitList.Add((GameObject)Instantiate(blockObjects[kind], location, Quaternion.identity));
				break;
				
			default:
				Instantiate(blockObjects[kind], location, Quaternion.identity);
				break;
			}
		newBlock = new Block();
		newBlock.Position = location;
		newBlock.Type = kind;
		CurrentWorld.blocks.Add(newBlock);
	}

	public void RemoveBlock(Vector3 location){
		int type = -1;
		for(int i = 0; i < CurrentWorld.blocks.Count; i++) {
			// Unity's Vector3 == allows a tiny tolerance; only the first match is removed, as
			// setting i to Count ends the loop. With no match type stays -1.
			if(location == CurrentWorld.blocks[i].Position){
				type = CurrentWorld.blocks[i].Type;
				CurrentWorld.blocks.RemoveAt(i);
				i = CurrentWorld.blocks.Count;
			}
		}
		
		GameObject[] delBlocks;
		
		// The type picks the tag to search: 0, 6, 7 and 8 have their own, any other type uses
		// object; the first object with that tag at location is destroyed.
		switch(type){
		
			case 0:
				delBlocks = GameObject.FindGameObjectsWithTag("block");
				break;
			
			case 6:
				delBlocks = GameObject.FindGameObjectsWithTag("blockunthemed");
				break;
			
			case 7:
				delBlocks = GameObject.FindGameObjectsWithTag("blockbreakable");
				break;
			
			case 8:
				delBlocks = GameObject.FindGameObjectsWithTag("blockice");
				break;
			
			default:
				delBlocks = GameObject.FindGameObjectsWithTag("object");
				break;
			}
		
		for(int i = 0; i < delBlocks.Length; i++){
			if(delBlocks[i].transform.position == location){
				Destroy(delBlocks[i]);
				i = delBlocks.Length;
			}
		}
	}
	
	/// <summary>
	/// Destroy takes effect at frame end, so the lists and counter reset at once while the objects
	/// linger until then.
	/// </summary>
	void ClearAll(){
		GameObject[] gm = GameObject.FindGameObjectsWithTag("block");
		foreach(GameObject go in gm) {
			Destroy(go);
		}		
		gm = GameObject.FindGameObjectsWithTag("blockunthemed");
		foreach(GameObject go in gm) {
			Destroy(go);		
		}
		gm = GameObject.FindGameObjectsWithTag("blockbreakable");
		foreach(GameObject go in gm) {
			Destroy(go);
		}
		gm = GameObject.FindGameObjectsWithTag("blockice");
		foreach(GameObject go in gm) {
			Destroy(go);
		}
		gm = GameObject.FindGameObjectsWithTag("object");
		foreach(GameObject go in gm) {
			Destroy(go);
		}
		keyList.Clear();
		exitList.Clear();
		collectableLength = 0;
	
	}
	
	public void LoadWorldTexture(string name, bool resource){
	
		// With resource false nothing happens, so the name is not stored either.
		if(name != null && resource){
			GameObject.Find("SkySphere").GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load("backgrounds/" + name);
			CurrentWorld.background = name;
		}
		
	}
	
	public void LoadBlockTheme(string name, bool resource){
		
		if(name != null){
			if(resource){
				blockMaterial.mainTexture = (Texture) Resources.Load("themes/" + name);
				CurrentWorld.blockTheme = name;
			}
		}
	}
	
	WorldContainer ParseStringXml (string text) {
		XmlSerializer serializer = new XmlSerializer(typeof(WorldContainer));
		TextReader textReader = new StringReader(text);
		return serializer.Deserialize(textReader) as WorldContainer;
	}
	
	public void SaveToPD(string path){
		XmlSerializer serializer = new XmlSerializer(typeof(WorldContainer));
		// FileMode.Create replaces an existing level of the same name.
		Stream stream = new FileStream(System.IO.Path.Combine(Application.persistentDataPath, path+".xml"), FileMode.Create);
		serializer.Serialize(stream, CurrentWorld);
		stream.Close();
	}
	
	WorldContainer LoadFromPD(string path){
		XmlSerializer serializer = new XmlSerializer(typeof(WorldContainer));
		// FileMode.Open throws when the file is missing instead of returning null.
		Stream stream = new FileStream(Path.Combine(Application.persistentDataPath, path+".xml"), FileMode.Open);
		WorldContainer container = serializer.Deserialize(stream) as WorldContainer;
		stream.Close();
		return container;
	}
	
	WorldContainer LoadFromResource(string assetName){
		// Resources.Load gives null for an unknown name, which becomes a null return here.
		if(Resources.Load("worlds/" + assetName) != null){
			string fileContent = Resources.Load("worlds/" + assetName).ToString();
			return ParseStringXml(fileContent);
		} else {
			return null;
		}
	}
}
