using UnityEngine;

public class ParticleBase : MonoBehaviour
{
	//The effect removes itself after the given seconds
	public void SetTime(float seconds)
	{
		Destroy(gameObject, seconds);
	}
}
