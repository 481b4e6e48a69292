/*
 * Blinks the title sprite and starts the main level when Return is pressed.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour
{
	bool bLastReturnPress;

	void Start ()
	{
	}

	void Update ()
	{
		// Fancy blink.
		SpriteRenderer vRdr=GetComponent<SpriteRenderer>();
		
		Color vCol = vRdr.color;

		// Alpha oscillates between 0.4 and 1.0.
		vCol.a = Mathf.Clamp01((Mathf.Cos(Time.timeSinceLevelLoad*7f)*0.3f+0.7f));

		vRdr.color = vCol;

		// Test return input.
		bool vReturnPress = Input.GetKey(KeyCode.Return);

		// Only the press edge counts, so holding Return loads the level once.
		if(vReturnPress && !bLastReturnPress)
		{
			Application.LoadLevel("MainLevel");
		}
	
		bLastReturnPress = vReturnPress;
	}
}
