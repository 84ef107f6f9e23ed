/*
 * Replaces the particle renderer's material with the one at the given index in particleMaterials.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class ParticleBehaviour : MonoBehaviour {
	public Material[] particleMaterials;
	
	public void SetMaterial(int matId) {
		GetComponent<ParticleSystem>().GetComponent<Renderer>().material = particleMaterials[matId];
	}
}
