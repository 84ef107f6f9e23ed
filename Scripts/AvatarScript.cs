/*
 * Reads a ball description from the XML resource picked by the BallTexture preference, then copies
 * that model's mesh, material, first texture, scale and local offset onto this object.
 * SetAvatarPosition places a transform at a point plus that offset turned by the given rotation.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.IO;

public class AvatarScript : MonoBehaviour {

	[XmlRoot("Ball")]
	public class BallType {
		[XmlElement("Type")]
		public int model;
		[XmlArray("Textures")]
		[XmlArrayItem("Texture")]
		public int[] textures;
	}

	BallType currentBall;
	
	Vector3 localPosition;
	
	void Start () {
		
		XmlSerializer deserializer = new XmlSerializer(typeof(BallType));		
		TextReader textReader = new StringReader(Resources.Load("balltypes/" + PlayerPrefs.GetInt("BallTexture")).ToString());
		currentBall = deserializer.Deserialize(textReader) as BallType;
		
		GameObject newBallObject = (GameObject)Resources.Load("ballmodels/" + currentBall.model);
		
		GetComponent<MeshFilter>().mesh = newBallObject.GetComponent<MeshFilter>().sharedMesh;
		localPosition = newBallObject.transform.localPosition;
		transform.position += localPosition;
		
		GetComponent<Renderer>().material = newBallObject.GetComponent<Renderer>().sharedMaterial;
		GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load("balltextures/" + currentBall.textures[0]);
		transform.localScale = newBallObject.transform.localScale;
	}

	public void SetAvatarPosition(Transform t, Vector3 pos, Quaternion rotation){
		// For example, offset (0,1,0) turned 90° about z becomes (-1,0,0), so pos (5,0,0) gives
		// (4,0,0).
		Vector3 adjustedLocalPosition = rotation * localPosition;
		Vector3 realDesiredPosition = pos + adjustedLocalPosition;
		t.position = realDesiredPosition;
	}
}
