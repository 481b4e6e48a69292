/*
 * Schedules lightning strikes at random gaps of 8 to 18 seconds and plays one of two thunder clips
 * at the player each time. Every frame it pushes a flickering flash intensity to the global shader
 * float _Lightning.
 */
using UnityEngine;

public class LightingManager : MonoBehaviour
{
	public float MinDelay;
	public float MaxDelay;

	public int MaxLightningStrikes = 3;

	float LastStrikeTime;

	float NextStrike;

	public AudioClip Lightning1;
	public AudioClip Lightning2;

	float CurStrikeNum = 1f;

	bool bAvoidFirstStrike = true;

	// Use this for initialization
	void Start ()
	{
		// These assignments replace whatever the inspector set.
		MinDelay = 8f;
		MaxDelay = 18f;

		LastStrikeTime = 0f;

		bAvoidFirstStrike = true;

		CreateNewStrike();
	}

	void CreateNewStrike()
	{
		NextStrike = Random.Range (MinDelay, MaxDelay);
		// The strike count is a float anywhere from 1 to MaxLightningStrikes and is never rounded.
		CurStrikeNum = Random.Range(1f,MaxLightningStrikes);
	}

	// Update is called once per frame
	void Update ()
	{

		if(LastStrikeTime>=NextStrike)
		{
			bAvoidFirstStrike = false;
			CreateNewStrike();
			LastStrikeTime = 0f;
			AudioClip vSFX = Random.Range(0f,1f) > 0.5f ? Lightning1 : Lightning2;
			AudioSource.PlayClipAtPoint(vSFX,MainCharac.MC.transform.position);
		}

		float vFlashPeak = 0.3f*CurStrikeNum;

		// A triangle envelope that peaks at 0.3 × CurStrikeNum seconds. For example, with
		// CurStrikeNum 2 it peaks at 0.6 seconds and reaches 0 at 1.2 seconds.
		float Intensity = Mathf.Clamp01((1f-Mathf.Abs((LastStrikeTime-vFlashPeak)/vFlashPeak))*1f);

		float Sinus = Mathf.Sin(LastStrikeTime*2f*Mathf.PI*CurStrikeNum);

		// The sine runs at CurStrikeNum cycles per second and is sharpened by the 3× and +0.5
		// terms before clamping.
		Intensity *= Mathf.Clamp01(Sinus*3f+0.5f);

		if(bAvoidFirstStrike)
		{
			// Keeps the screen dark until the first strike, since the envelope would otherwise
			// flash at load.
			Intensity = 0f;
		}
		Shader.SetGlobalFloat("_Lightning",Intensity);

		LastStrikeTime += Time.deltaTime;
	}
}
