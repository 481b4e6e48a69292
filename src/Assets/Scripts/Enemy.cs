/*
 * Drives one enemy each physics step: it waits until the player's static instance exists, then
 * measures its distance and direction to the player on the x-y plane. It fills a fear gauge while
 * it stands in the player's lamp beam, and it picks one of three states: idle, walking (toward the
 * player, or away from it inside a safe zone) or attacking. Timers chain these states together.
 * The enemy is afraid for 2 seconds after the gauge is full, and after an attack it waits 2
 * seconds before moving again. AttackEvent applies the hit or the miss, and the trigger callbacks
 * keep the safe-zone flag up to date.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
	bool bIsInit;

	MainCharac MC;

	public float DecalY = 2.3f;
	public float BaseScale = 0.2f;

	/// <summary>
	/// 1/tan(30°) ≈ 1.732, which LateUpdate uses to turn height y into depth z.
	/// </summary>
	static float InvTan30 = 1f/Mathf.Tan(0.5235988f);

	public bool IsSpider;

	float AttackDist = 1f;

	float NextMoveDuration = 1f;

	bool bIsMirror;

	Vector3 LastPosition;

	GameObject Hips;

	public Animator anim;

	float AfraidTimer;

	float PostAttackTimer;

	float AfraidGauge;

	float NextMoveChoice;
	Vector3 MoveChoice;

	bool bInSafeZone;

	// Use this for initialization
	void Start ()
	{
		bIsInit = false;

		bIsMirror = Random.Range (0f, 1f) > 0.5f;

		Hips = transform.Find("Hips").gameObject;

		MoveChoice = new Vector3(0f,0f,0f);
	}

	void FixedUpdate ()
	{
		// MainCharac sets MC in its own Start, so until that has run, every step returns early and
		// does nothing.
		if(!bIsInit)
		{
			if(!MainCharac.MC)
			{
				return;
			}
			MC = MainCharac.MC;
			bIsInit = true;
		}

		float DeltaTime = Time.fixedDeltaTime;

		Vector3 vP2L = MC.transform.position - transform.position;
		vP2L.z = 0f;
		float vDist = vP2L.magnitude;
		vP2L.Normalize();

		// Angle of MC.
		float vAngRad = Mathf.Deg2Rad * MC.LampAngle;

		// Unit vector of the lamp with y negated: LampAngle -90 gives (0,1,0), which is up.
		Vector3 MCDir = new Vector3(Mathf.Cos(vAngRad),-Mathf.Sin(vAngRad),0f);
		MCDir.Normalize();

		float MCCosLimit = 0.45f;

		// Positive when the enemy lies in the direction the lamp points; a cosine above 0.45 means
		// within roughly 63° of the beam axis.
		float vP2LCos = Vector3.Dot(-MCDir,vP2L);

		// Only enemies between AttackDist (1) and 3 units count as lit; one close enough to attack
		// ignores the lamp.
		bool vIsAttacked = (vP2LCos > MCCosLimit) && (vDist < 3f) && (vDist > AttackDist);

		bool vIsAfraid = false;

		if(vIsAttacked)
		{
			// The gauge fills at 1 per second and drains at 0.2 per second, so 1 second in the
			// beam fills it and it then takes 5 seconds to empty.
			AfraidGauge += DeltaTime;
		}
		else
		{
			AfraidGauge -= DeltaTime * 0.2f;
		}

		if(AfraidGauge >= 1f)
		{
			AfraidGauge = 1f;
			vIsAfraid = true;
		}
		else if(AfraidGauge <= 0f)
		{
			AfraidGauge = 0f;
		}

		if(vIsAfraid)
		{
			AfraidTimer = 0f;
		}

		// AfraidTimer starts at 0, so every enemy also counts as afraid for its first 2 seconds.
		if(AfraidTimer < 2f)
		{
			vIsAfraid = true;
		}

		bool vIsMoving = false;
		bool vIsAttack = false;

		// Both timers must pass 2 seconds, so a fresh enemy and one that has just attacked both
		// stand still for 2 seconds.
		bool vIsFree = (AfraidTimer > 2f) && (PostAttackTimer > 2f);

		float vSpeedMove = IsSpider ? 2.6f : 0.7f;

		if(vDist > 10f)
		{
		}
		else if(vIsFree && vDist > AttackDist)
		{
			if(!vIsAfraid)
			{
				Vector3 ChosenDir = vP2L;

				if(bInSafeZone)
				{
					ChosenDir = -ChosenDir;
				}

				// A heading is chosen only after a random 0.8–2 second hold. MoveChoice starts at
				// zero, so the first hold (1 second) produces no motion.
				if(NextMoveChoice > NextMoveDuration)
				{
					MoveChoice = ChosenDir;
					NextMoveChoice = 0f;
					NextMoveDuration = Random.Range (0.8f, 2f);
				}

				Vector3 NewPosition = transform.position + MoveChoice * DeltaTime * vSpeedMove;
				GetComponent<Rigidbody2D>().MovePosition(new Vector2(NewPosition.x,NewPosition.y));
				
				bIsMirror = MoveChoice.x<0f;
				// Movement is judged by the actual displacement since the last step, so an enemy
				// blocked by a collider does not play its walk animation.
				if(Vector3.Distance(LastPosition,transform.position)>0.01f)
				{
					vIsMoving = true;
				}
			}
		}
		else if(vDist <= AttackDist && !vIsAfraid)
		{
			vIsAttack = true;
			PostAttackTimer = 0f;
			bIsMirror = vP2L.x < 0f;

			if(IsSpider)
			{
				// Spiders drain 10 life per second for as long as they stay in range. Other
				// enemies deal damage only through AttackEvent.
				MC.TakeDamage(10f*DeltaTime);
			}
		}

		if(bIsMirror)
		{
			// Mirroring combines a negative z scale with a 180° yaw.
			Hips.transform.localScale = new Vector3(BaseScale,BaseScale,-BaseScale);
			Quaternion Rot = Quaternion.Euler(new Vector3(0,180f,0));
			Hips.transform.localRotation = Rot;
		}
		else
		{
			Hips.transform.localScale = new Vector3(BaseScale,BaseScale,BaseScale);
			Quaternion Rot = Quaternion.Euler(new Vector3(0,0f,0));
			Hips.transform.localRotation = Rot;
		}

		anim.SetBool("IsAttack",vIsAttack);
		anim.SetBool("IsMoving",vIsMoving);
		anim.SetBool("IsAfraid",vIsAfraid);

		LastPosition = transform.position;

		AfraidTimer += DeltaTime;
		PostAttackTimer += DeltaTime;
		NextMoveChoice += DeltaTime;
	}

	void LateUpdate()
	{
		Vector3 NewPos = transform.position;
		// Lower y gives smaller z: with DecalY 2.3, y = 0.3 gives z = -2 × 1.732 ≈ -3.46.
		NewPos.z = (NewPos.y-DecalY) * InvTan30;
		transform.position = NewPos;
	}

	public void AttackEvent()
	{
		if(MC)
		{
			Vector3 vP2L = MC.transform.position - transform.position;
			vP2L.z = 0f;
			float vDist = vP2L.magnitude;

			// Accepts hits up to 0.2 beyond AttackDist, which is 1.2 units.
			if(vDist <= (AttackDist+0.2f))
			{
				MC.TakeDamage(10f);
			}
			else
			{
				// On a miss the player takes no damage and only a swing sound plays.
				MC.FailDamage();
			}
		}
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.gameObject.tag=="SafeZone")
		{
			bInSafeZone = true;
		}
	}
	
	void OnTriggerExit2D(Collider2D coll)
	{
		if(coll.gameObject.tag=="SafeZone")
		{
			bInSafeZone = false;
		}
	}
}
