/*
 * Controls the player and publishes itself through the static MC, which enemies, keys and lighting
 * read. Each physics step it fades the screen mask and music, shows the win or death message, and
 * returns to the title 3 seconds after either ending. It then stops. Otherwise it declares a win
 * once all four keys are held, moves the camera and the player with the arrow keys, and aims the
 * lamp from the key combination. Enemies read that lamp angle. It also updates facing and the
 * health bar. TakeDamage and GotKey do nothing after the game ends.
 */
using UnityEngine;

public class MainCharac : MonoBehaviour
{
	/// <summary>
	/// Stays null until Start runs; enemies poll it before they start acting.
	/// </summary>
	public static MainCharac MC=null;

	public GameObject PlayerStart;

	public Camera MainCam;

	float DecalY = 2.7f;

	float BaseScale = 0.2f;

	float TotalLife=100f;
	float Life=100f;

	public Animator anim;

	public float LampAngle;

	public GameObject HealthBar;

	static float InvTan30 = 1f/Mathf.Tan(0.5235988f);

	bool bLastKey_Left;
	bool bLastKey_Right;
	bool bLastKey_Up;
	bool bLastKey_Down;

	bool bIsMirror;

	bool bIsGoUp;

	float AnimMoving;

	float WantedAngle;

	bool bIsDead;
	bool bIsWin;

	bool[] Keys;

	public GameObject[] KeysObj;



	public GameObject MaskScreen;
	public GameObject WinMessage;
	public GameObject DeathMessage;

	float BaseVolume=0.7f;

	float TimeSinceDeath;
	float TimeSinceWin;

	GameObject Hips;
	GameObject Lamp;


	public AudioClip Tonerre1;
	public AudioClip Tonerre2;

	public AudioClip Hurt1;
	public AudioClip Hurt2;

	public AudioClip Key1;
	public AudioClip Key2;
	public AudioClip Key3;
	public AudioClip Key4;

	public AudioClip Swing1;
	public AudioClip Swing2;

	// Use this for initialization
	void Start ()
	{
		MC = this;

		Keys = new bool[4];
		for(int i=0;i<Keys.Length;i++)
		{
			Keys[i] = false;
		}

		Life = TotalLife;
		bIsDead = false;
		transform.position = PlayerStart.transform.position;

		AnimMoving = 0f;

		Hips = transform.Find("Hips").gameObject;
		Lamp = transform.Find("Lamp").gameObject;
	}

	void SetPos(Vector3 NewPos)
	{
		// Only x and y reach the 2D body; depth is written in LateUpdate.
		NewPos.z = (NewPos.y-DecalY) * InvTan30;
		GetComponent<Rigidbody2D>().MovePosition(new Vector2(NewPos.x,NewPos.y));
	}

	void FixedUpdate ()
	{
		float DeltaTime = Time.fixedDeltaTime;

		if(bIsDead)
		{
			TimeSinceDeath += DeltaTime;
		}

		if(bIsWin)
		{
			TimeSinceWin += DeltaTime;
		}

		if(MaskScreen)
		{
			
			// The mask value fades in over 2 seconds after load and fades out over 1 second after
			// death or a win. For example, 0.5 seconds after death (once the fade-in is done) it
			// gives 0.5 for both the cutoff and the volume factor.
			float vInitMaskValue = Mathf.Clamp01(Time.timeSinceLevelLoad*0.5f);
			float vDeathMaskValue = 1f - Mathf.Clamp01(TimeSinceDeath*1f);
			float vWinMaskValue = 1f - Mathf.Clamp01(TimeSinceWin*1f);

			float ValueCut =  vInitMaskValue*vDeathMaskValue*vWinMaskValue;
		
			MaskScreen.GetComponent<Renderer>().material.SetFloat("_Cutoff",ValueCut);
			if(ValueCut < 0.99f)
			{
				// The mask is hidden once the cutoff reaches 0.99.
				MaskScreen.SetActive(true);
			}
			else
			{
				MaskScreen.SetActive(false);
			}

			AudioSource vAudio=GetComponent<AudioSource>();
			vAudio.volume=BaseVolume*ValueCut;
		}

		if(WinMessage)
		{
			WinMessage.SetActive(bIsWin);
		}

		if(DeathMessage)
		{
			DeathMessage.SetActive(bIsDead);
		}


		if(bIsDead || bIsWin)
		{
			// The death and win timers never reset inside a level, so 3 seconds after either
			// ending the title scene loads.
			if(TimeSinceDeath>3f || TimeSinceWin > 3f)
			{
				Application.LoadLevel("TitleScreen");
			}
		}

		if(bIsDead || bIsWin)
		{
			return;
		}

		bool vKeyMissing = false;

		for(int i=0;i<Keys.Length;i++)
		{
			if(!Keys[i])
			{
				vKeyMissing = true;
			}
		}

		// A win needs all four Keys entries set.
		if(!vKeyMissing)
		{
			bIsWin = true;
		}

		// Position.
		Vector3 vPP = transform.position;
		Vector3 vCPos = MainCam.transform.position;
		vCPos.x = vPP.x;
		vCPos.y = vPP.y;

		// The camera follows the player's x and y but keeps its own z.
		MainCam.transform.position = vCPos;

		float vSpeedMvt = 3f;

		// Input. 
		bool vKey_Left = Input.GetKey(KeyCode.LeftArrow);
		bool vKey_Right = Input.GetKey(KeyCode.RightArrow);
		bool vKey_Up = Input.GetKey(KeyCode.UpArrow);
		bool vKey_Down = Input.GetKey(KeyCode.DownArrow);

		float vMvt = vSpeedMvt*DeltaTime;

		bool IsAnim = false;

		Vector3 vMoveDir = new Vector3(0f,0f,0f);

		if(vKey_Left)
		{
			vMoveDir.x -= vMvt;
			IsAnim = true;

			bIsMirror = true;
			bIsGoUp = false;
		}
		if(vKey_Right)
		{
			vMoveDir.x += vMvt;
			IsAnim = true;

			bIsMirror = false;
			bIsGoUp = false;
		}
		if(vKey_Up)
		{
			vMoveDir.y += vMvt;
			IsAnim = true;

			bIsGoUp = true;
		}
		if(vKey_Down)
		{
			vMoveDir.y -= vMvt;
			IsAnim = true;

			bIsGoUp = false;
		}

		// Normalizing removes the vMvt scaling, so diagonals move at the same 3 units per second
		// as straight lines. Opposite keys cancel to zero, and a zero vector stays zero.
		vMoveDir.Normalize();

		vPP += vMoveDir*vMvt;

		// Angle of light.
		if(vKey_Left && !vKey_Right)
		{
			WantedAngle = 180f;
			if(vKey_Up && !vKey_Down)
			{
				WantedAngle = -135;
			}
			else if(vKey_Down && !vKey_Up)
			{
				WantedAngle = 135f;
			}
		}
		else if(vKey_Right && !vKey_Left)
		{
			WantedAngle = 0f;
			if(vKey_Up && !vKey_Down)
			{
				WantedAngle = -45;
			}
			else if(vKey_Down && !vKey_Up)
			{
				WantedAngle = 45f;
			}
		}
		else if(vKey_Up && !vKey_Down)
		{
			WantedAngle = -90f;
		}
		else if(vKey_Down && !vKey_Up)
		{
			WantedAngle = 90f;
		}

		LampAngle = WantedAngle;

		Quaternion vLampTiltQ = Quaternion.Euler (new Vector3 (-30f, 0,0));
		Quaternion vLampTurnQ = Quaternion.Euler (new Vector3 (0f, WantedAngle,0));

		// Eases toward the target by 10 × DeltaTime per step: at a 0.02 second step, that is 20%
		// of the remaining rotation.
		Lamp.transform.localRotation = Quaternion.Lerp(Lamp.transform.localRotation,vLampTiltQ*vLampTurnQ,DeltaTime*10f);


		// Hips
		if(bIsGoUp)
		{
			Quaternion Rot = Quaternion.Euler(new Vector3(0,0f,0));
			Hips.transform.localRotation = Rot;
		}
		else if(bIsMirror)
		{
			Quaternion Rot = Quaternion.Euler(new Vector3(0,180f,0));
			Hips.transform.localRotation = Rot;
		}
		else
		{
			Quaternion Rot = Quaternion.Euler(new Vector3(0,0f,0));
			Hips.transform.localRotation = Rot;
		}

		// Facing left or up flips the z scale. Facing up also keeps a 0° yaw.
		if(bIsMirror || bIsGoUp)
		{
			Hips.transform.localScale = new Vector3(BaseScale,BaseScale,-BaseScale);
		}
		else
		{
			Hips.transform.localScale = new Vector3(BaseScale,BaseScale,BaseScale);
		}

		// Animation.
		anim.SetFloat("IsMoving",IsAnim ? 1f : 0f);

		// Final position.
		SetPos(vPP);

		// The bar's x scale is the life fraction, so 40 out of 100 gives 0.4.
		HealthBar.transform.localScale = new Vector3(Life/TotalLife,1f,1f);

		bLastKey_Left = vKey_Left;
		bLastKey_Right = vKey_Right;
		bLastKey_Up = vKey_Up;
		bLastKey_Down = vKey_Down;
	}

	void LateUpdate()
	{
		Vector3 NewPos = transform.position;
		NewPos.z = (NewPos.y-DecalY) * InvTan30;
		transform.position = NewPos;
	}

	public void TakeDamage(float Value)
	{
		if(!bIsDead && !bIsWin)
		{
			// Life is clamped at 0, and reaching it ends the game as a death.
			Life -= Value;
			if(Life <= 0f)
			{
				Life = 0f;
				bIsDead = true;
			}

			// A sound plays only above 2 damage, so an enemy hit event (10) is heard but a
			// spider's per-step drain is not.
			if(Value > 2f)
			{
				AudioClip vSFX = Random.Range(0f,1f) > 0.5f ? Hurt1 : Hurt2;
				AudioSource.PlayClipAtPoint(vSFX,transform.position);
			}
		}
	}

	public void FailDamage()
	{
		AudioClip vSFX = Random.Range(0f,1f) > 0.5f ? Swing1 : Swing2;
		AudioSource.PlayClipAtPoint(vSFX,transform.position);
	}

	public void GotKey(int Index)
	{
		if(!bIsDead && !bIsWin)
		{
			// Index must be 0 to 3, and KeysObj uses the same slots.
			Keys[Index] = true;

			if(KeysObj[Index])
			{
				KeysObj[Index].SetActive(true);
			}


			// Index 0, or any index other than 1 to 3, plays Key1.
			AudioClip vSFX = Key1;

			if(Index == 1)
			{
				vSFX = Key2;
			}
			if(Index == 2)
			{
				vSFX = Key3;
			}
			if(Index == 3)
			{
				vSFX = Key4;
			}


			AudioSource.PlayClipAtPoint(vSFX,transform.position);
		}
	}
}
