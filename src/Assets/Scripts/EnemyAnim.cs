using UnityEngine;

public class EnemyAnim : MonoBehaviour
{
	Enemy ParentEnemy;

	// Use this for initialization
	void Start ()
	{
		ParentEnemy = transform.GetComponentInParent<Enemy>();
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Called by an animation event on this object and forwarded to the Enemy above it.
	/// </summary>
	public void AttackEvent()
	{
		ParentEnemy.AttackEvent();
	}
}
