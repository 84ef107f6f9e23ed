using UnityEngine;

public class BlockScriptAdaptive : MonoBehaviour {
  GameObject cameraTest;
	float alphaDiff;
	GameObject transChild;
	Renderer transChildRenderer;
	Renderer thisRenderer;
    // Use this for initialization
	void Start () {
		cameraTest = GameObject.Find("Main Camera");
		thisRenderer = GetComponent<Renderer>();
		//Luodaan läpinäkyvä kopio blockista 
		transChild = (GameObject) Instantiate(gameObject, transform.position, transform.rotation);
		//Tuhotaan sillä ylimääräiset lapset ja scriptit
		foreach (Transform t in transChild.transform) {
			Destroy(t.gameObject);
		}
		MonoBehaviour[] list = transChild.GetComponents<MonoBehaviour>();
		foreach (MonoBehaviour script in list) {
			Destroy(script);
		}
		Destroy(transChild.GetComponent<BlockScriptAdaptive>());
		if (transChild.GetComponent<Collider>())
		  Destroy(transChild.GetComponent<Collider>());
		//Asetetaan sille normaali vanhempi ja muutetaan sen shaderiksi transparent/diffuse
		transChild.transform.parent = transform;
		transChildRenderer = transChild.GetComponent<Renderer>();
		transChildRenderer.material.shader = Shader.Find("Transparent/Diffuse");
		transChildRenderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		//Tarkastetaan kameran ja blockin välimatka.
		alphaDiff = Mathf.Clamp((Vector3.Distance(transform.position, cameraTest.transform.position) - 1.5f) * 1.5f, 0, 1);
		//Jos etäisyys on alle 1, mutta yli 0: laitetaan läpinäkyvä block näkyviin ja pienennetään sen näkyvyyttä.
		if (alphaDiff < 1) {
			thisRenderer.enabled = false;
			// At alpha zero the copy is hidden too, so no draw call is made for an invisible
			// block.
			transChildRenderer.enabled = alphaDiff == 0 ? false : true;
			Color rendererColor = transChildRenderer.material.color;
			rendererColor.a = alphaDiff;
			transChildRenderer.material.color = rendererColor;
		} else {
		//Jos etäisyys on yli 1: laitetaan normaali näkymään.
			if (thisRenderer.enabled == false) {
				thisRenderer.enabled = true;
				transChildRenderer.enabled = false;
			}
		}
	}
}
