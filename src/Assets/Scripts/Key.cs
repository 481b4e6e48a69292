/*
 * Bobs a key pickup up and down around its spawn point. When the player touches it, it removes its
 * linked light, reports Index to the player and destroys itself.
 */
using UnityEngine;

public class Key : MonoBehaviour
{
	public int Index;

	Vector3 StartPos;

	public GameObject AssLight;

	// Use this for initialization
	void Start ()
	{
		StartPos = transform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float vMvtAmpl = 0.1f;
		float vMvtFreq = 1.5f;

		// The offset swings between ±0.1 units with a period of 2π/1.5 ≈ 4.2 seconds.
		float vNewY = Mathf.Sin(Time.timeSinceLevelLoad * vMvtFreq) * vMvtAmpl;

		Vector3 NewPosition = StartPos + new Vector3(0f,vNewY,0f);

		transform.position = NewPosition;
	}
	
	
	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.gameObject.tag=="Player")
		{
			if(AssLight)
			{
				Destroy(AssLight);
			}

			// Index selects a slot in the player's four-entry Keys array, so it must be 0 to 3.
			MainCharac.MC.GotKey(Index);
			Destroy(gameObject);
		}
	}
}
