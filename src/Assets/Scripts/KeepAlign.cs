using UnityEngine;

/// <summary>
/// Also runs in the editor, so placed objects get the same y-based depth before play.
/// </summary>
[ExecuteInEditMode]
public class KeepAlign : MonoBehaviour
{
	bool IsActive = true;
	public float DecalY = 2.7f;

	static float InvTan30 = 1f/Mathf.Tan(0.5235988f);

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(IsActive)
		{
			Vector3 NewPos = transform.position;
			NewPos.z = (NewPos.y-DecalY) * InvTan30;
			transform.position = NewPos;
		}
	}
}
