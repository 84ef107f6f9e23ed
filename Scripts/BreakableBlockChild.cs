using UnityEngine;

public class BreakableBlockChild : MonoBehaviour {
  bool activated;
  Vector3 fallDir;
  Vector3 rotation;
  float explosionForce = 0.5f;
  float fallSpeed = 0.05f;
  
  //Käytetään pudotusprosessiin liittyvien muuttujien luomiseen
  public void Activate (Vector3 downDir) {
    fallDir = downDir;
	//Katotaan onko downDir nolla minkään akselin kanssa
    if (fallDir.x == 0) 
	  fallDir.x = Random.Range(-explosionForce, explosionForce);
	if (fallDir.y == 0)
      fallDir.y = Random.Range(-explosionForce, explosionForce);
    if (fallDir.z == 0) 
      fallDir.z = Random.Range(-explosionForce, explosionForce);
    //Luodaan pyöritystä varten random suunta
    int maxSpin = 15;
    rotation = new Vector3(Random.Range(-maxSpin, maxSpin), 
                           Random.Range(-maxSpin, maxSpin),
                           Random.Range(-maxSpin, maxSpin));
    activated = true;
  }
  
  //Koska pyörimien tulee tapahtua fps:stä riippumatta, tehdään se FixedUpdatessa
  void FixedUpdate() {
    if (activated) {
      //Pudotus ja lennon päätevauhdin tavoittelu kiihtyvyyden kautta
      transform.position += fallDir * fallSpeed;
      // Speed grows by 5% per tick up to about 1, so from 0.05 it reaches that cap after about 62
      // ticks.
      if (fallSpeed < 1) fallSpeed *= 1.05f;
      //Lopulta pyöriminen
      transform.Rotate(rotation);
    }
  }
}
