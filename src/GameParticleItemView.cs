/*
 * Destroys this object once its ParticleSystem is no longer alive; an object without one stays.
 */
using UnityEngine;

public class GameParticleItemView : MonoBehaviour
{
	void Update ()
	{
		if(gameObject.GetComponent<ParticleSystem>() == null) return;
		if (!gameObject.GetComponent<ParticleSystem>().IsAlive())
		{
			Destroy(gameObject);
		}


	}
}
