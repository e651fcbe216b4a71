/*
 * A mine that eases toward a point set by Init, sways, and detonates in one of three ways: its
 * random fuse runs out, something touches its trigger after a two-second grace period, or its
 * proximity child calls Explode. Every ending goes through DestroyProjectile, which removes it
 * over the network in multiplayer.
 */
using UnityEngine;
using Offworld;

public class BulletMine : BasicBullet {

	private float amplitude = 5;
	private float frequency = 0.5f;
	private float immuneTime;
	private float timer = 20;
	private float swingCounter;
	private float randomStart;
	private float moveTime;
	private Vector3 position;

	void Start() {
		// Int arguments give 1 to 9, a per-mine phase so mines do not sway in step.
		randomStart = Random.Range(1, 10);
		immuneTime = Time.time + 2;
		// Overrides the 20-second default, so the fuse lasts 7 to 14 seconds.
		timer = Random.Range(7f, 14f);
		base.Start();
	}

	public void Init(int id, float damage, Vector3 _direction, float _speed, float _time)
	{
		_ownerID = id;
		_damage = damage;
		moveTime = _time;
		position = transform.position + _direction*_speed;
	}

	void Update()
	{
		// Each frame the mine closes a moveTime*deltaTime share of the remaining gap, so it slows
		// as it nears the target.
		transform.position = Vector3.Lerp(this.transform.position, position, moveTime*Time.deltaTime);

		// Turns by this frame's change in amplitude*sin, so the summed angle swings within plus or
		// minus 5 degrees about a point above the mine, one cycle every 2 seconds.
		transform.RotateAround(transform.position + (transform.up*(transform.localScale.x*2)), transform.forward, amplitude*((Mathf.Sin(2*Mathf.PI*frequency*(Time.time - randomStart))) - Mathf.Sin(2*Mathf.PI*frequency*(Time.time - randomStart - Time.deltaTime))));

		timer -= Time.deltaTime;
		if (timer < 0)
			ExplodeAfterTimer();
	}

	public void OnTriggerEnter(Collider col) 
	{
		if (Time.time < immuneTime)
			return;

		if (col.tag == "CollisionAlert")
			return;

		// In multiplayer the damage is sent as an RPC to the client that owns the hit player's
		// view.
		if (Offworld.OffworldData.multiplayer)
		{
			if (col.transform.root.tag == "Player" || col.transform.root.tag == "Enemy")
				col.transform.root.GetComponent<Player>().photonView.RPC("RPC_InflictDamage", col.transform.root.GetComponent<Player>().photonView.owner, _damage, _ownerID);

		} else {
			if (col.transform.root.tag == "Player" || col.transform.root.tag == "Enemy")
				col.transform.root.GetComponent<Player>().InflictDamage(_damage, _ownerID);
		}

		if (col.transform.root.tag == "CapitalShip")
			col.transform.root.GetComponent<CapitalShip>().InflictDamage(_damage);
		
		DestroyProjectile();
	}

	public void Explode(Collider col, float multiplier)
	{
		if (col.transform.root.tag == "Player" || col.transform.root.tag == "Enemy")
			col.transform.root.GetComponent<Player>().InflictDamage(_damage * multiplier, _ownerID);

		DestroyProjectile();
	}

	public void ExplodeAfterTimer()
	{
		GameObject explosion = (GameObject)Instantiate(Resources.Load("ExplosionMine"), this.transform.position, this.transform.rotation);
		ParticleBase particleScript = explosion.GetComponent<ParticleBase>();
		particleScript.SetTime(2.1f);
		DestroyProjectile();
	}

	void DestroyProjectile()
	{
		if (Offworld.OffworldData.multiplayer)
			PhotonNetwork.Destroy(gameObject);
		else
			Destroy(this.gameObject);
	}
}
