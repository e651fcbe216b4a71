/*
 * Creates a stopped fire particle effect as a child of this object in Start. SetOnFire plays it
 * once, and Update then fades the material's _Blend from 0 to 1 over burnTime before disabling the
 * component.
 */
using UnityEngine;

public class Burn : MonoBehaviour 
{
	ParticleSystem fireParticle;
	public bool spawnedFire = false;
	bool switchedMaterial = false;

	GameObject go;

	float burnTime;
	float burnCounter;

	// Use this for initialization
	void Start() 
	{
		go = GameObject.Instantiate(Resources.Load("PFX/FireHuge"), transform.position, transform.rotation) as GameObject;
		fireParticle = go.GetComponent<ParticleSystem>();
		go.transform.parent = transform;
		go.transform.localRotation = Quaternion.Euler(-90,0,0);
		go.transform.localPosition = new Vector3(0,700,0);
		fireParticle.Stop();
		burnTime = 10.0f;
		renderer.material.SetFloat("_Blend",0);
	}
	
	public void SetOnFire()
	{
		if(!spawnedFire)
		{
			spawnedFire =true;
			fireParticle.Play();
		}
	}


	// Update is called once per frame
	void Update () 
	{
		if (!switchedMaterial && spawnedFire) 
		{
			burnCounter += Time.deltaTime;
			// Example: 2.5 s into a 10 s burn gives 0.25, and the clamp keeps it at 1 on the last
			// frame.
			renderer.material.SetFloat("_Blend",Mathf.Clamp(burnCounter/burnTime,0,1));

			if(burnCounter>burnTime)
			{
				switchedMaterial = true;
				enabled = false;
				}
			}
	}
}
