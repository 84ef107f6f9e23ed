using System.Collections;
using UnityEngine;

public class BreakableBlockScript : MonoBehaviour {
  bool activated;
  GameObject player, axis;
  BallControl ballControl;
  
  void Start () {
    if (GameObject.Find("Player") != null) {
      player = GameObject.Find("Player");
      ballControl = player.GetComponent<BallControl>();
    }
  }
  
  //Lavan on tärkeää tapahtua fps:stä riippumatta, joten sen pystyy päivittämään FixedUpdatessa.
  void FixedUpdate () {
    if (!activated && player != null) {
      // Modes 0 and 2 are left out, so the block is only triggered once the ball has arrived, not
      // while it moves onto it.
      if (ballControl.mode != 0 && ballControl.mode != 2) {
        if (player.transform.parent == null) {
          // The block breaks once the grid position of the ball matches the cell one step above it
          // along the ball's up direction.
          if (ballControl.ApproxVector3(ballControl.position, ballControl.SnapVector3(transform.position) + ballControl.SnapVector3(player.transform.up)))
            StartCoroutine(Activate());
        } else {
          if (ballControl.ApproxVector3(ballControl.position, ballControl.SnapVector3(transform.position) + ballControl.SnapVector3(player.transform.parent.transform.up)))
            StartCoroutine(Activate());
		}
	  }
	}
  }
  IEnumerator Activate () {
    activated = true;
    yield return new WaitForSeconds(0.1f);
	//Piilotetaan "mahdollisimman läpinäkyvä" block, eli rendeioidaan sen näkyvyys pois.
    GetComponent<BlockScriptAdaptive>().enabled = false;
    GetComponent<Renderer>().enabled = false;
    if (PlayerPrefs.GetInt("SFX") == 1)
      GetComponent<AudioSource>().Play();
	//Kutsutaan kaikkia lapsia, stattistä blockin lapsia ei voi kutsua, koska ne ovat kiinni origoos. Tämän takia ne eivät aktivoidu.
    foreach (Transform child in transform) {
      BreakableBlockChild childScript = child.gameObject.GetComponent<BreakableBlockChild>();
      if (childScript != null) {
        child.gameObject.GetComponent<Renderer>().enabled = true;
        childScript.enabled = true;
        childScript.Activate(-player.transform.up);
      }
      // Destroy with a delay is only scheduled, so calling it for each child still removes this
      // block once, 2.5 seconds later.
      Destroy(gameObject, 2.5f);
    }
    yield return new WaitForSeconds(0.4f);
    // The collider stays on for half a second so the ball can still stand on it briefly before
    // falling.
    GetComponent<Collider>().enabled = false;
  }
}
