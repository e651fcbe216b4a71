/*
 * Acts as a proximity fuse on a mine's child sphere: it keeps the latest entering collider, waits
 * 0.25 seconds, and explodes the root mine if that target is still within the radius.
 */
using UnityEngine;

public class MineRangeCollision : MonoBehaviour {

	private BulletMine mine;
	private SphereCollider _collider;
	private Collider target;
	private float time;

	void Start() {
		mine = this.transform.root.GetComponent<BulletMine>();
		_collider = this.GetComponent<SphereCollider>();
	}

	void Update() {
		if (target != null && Time.time > time) {
			float dist = Vector3.Distance(this.transform.position, target.transform.position);
			if (dist <= _collider.radius) {
				// The multiplier is dist/radius, e.g. a target 3 units from the centre of a 6-unit
				// radius takes half damage.
				mine.Explode(target, (dist/_collider.radius));
			}
			target = null;
		}
	}

	void OnTriggerEnter(Collider col) {
		target = col;
		time = Time.time + 0.25f;
	}
}
