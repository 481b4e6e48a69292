using UnityEngine;

public class PlaneRotate : MonoBehaviour
{
	public float Phase;
	float CumulTime;

	public float Intensity = 1f;

	public float Speed = 1f;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		float DT = Time.deltaTime;

		CumulTime += Speed*DT;

		// Turns by a sine-varying number of degrees every frame, so the swing depends on frame
		// rate. Phase is in whole cycles.
		transform.Rotate(0,Mathf.Sin(CumulTime+Phase*Mathf.PI*2f)*Intensity,0);
	}
}
