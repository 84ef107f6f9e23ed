/*
 * Spins the object continuously at a slowly drifting random rate. Start randomizes the orientation
 * and both rate vectors. Each physics tick rotates by the current rate and eases it toward a
 * target rate. A countdown rerolls one target axis every 100 ticks, on a 301-tick cycle: z at 300,
 * y at 200 and x at 100.
 */
using UnityEngine;

public class SpinScript : MonoBehaviour {
	private bool automatic = true;
	public float spinRate = 1.5f;
	private Vector3 currentRotationRate;
	private Vector3 newRotationRate;
	private int timeOut = 300;
	private bool inverted;
	private Vector2 startPosition;
	private Quaternion startRotation;
	
	void Start()
	{
		currentRotationRate = RandomDirection();
		newRotationRate = RandomDirection();
		transform.eulerAngles = new Vector3(Random.Range(0, 359), Random.Range(0, 359), Random.Range(0, 359));
		if (PlayerPrefs.GetInt("Inverted")==1) {
			inverted = false;
		}
		else
		{
			inverted = true;
		}
	}
		 
	void FixedUpdate() {
		if (automatic)
		{
			transform.Rotate(currentRotationRate);
			switch(timeOut)
			{
			case 0:
				// 301, so that the decrement below leaves 300 for the next tick.
				timeOut = 301;
				break;
			case 100:
				newRotationRate.x = RandomDirection().x;
				break;
			case 200:
				newRotationRate.y = RandomDirection().y;
				break;
			case 300:
				newRotationRate.z = RandomDirection().z;
				break;
			}
			timeOut--;
			// The rate vector moves at most 0.01 × spinRate per tick; with spinRate 1.5 that is
			// 0.015.
			currentRotationRate = Vector3.MoveTowards(currentRotationRate, newRotationRate, 0.01f * spinRate);
		}
	}
	
	Vector3 RandomDirection()
	{
		return new Vector3(Random.Range(-spinRate,spinRate), Random.Range(-spinRate,spinRate), Random.Range(-spinRate,spinRate));
	}
}
