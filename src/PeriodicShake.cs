using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PeriodicShake : MonoBehaviour
{
	public float duration = 0.5f;
	public float speed = 3f;
	public float magnitude = 0.1f;

	public bool test;

	// The camera's place before the first of a run of shakes; a restarted shake keeps it.
	Vector3 originalCamPos;
	bool isShaking;


	public void PlayShake()
	{
		// Restarts rather than stacking, so two shakes never write the camera together.
		StopAllCoroutines();
		StartCoroutine("Shake");
	}

	void Update() {

		// Inspector trigger, cleared at once so it fires a single shake.
		if (test) {
			
			test = false;
		PlayShake();
		
		}

	}

	IEnumerator Shake()
	{

		float elapsed = 0.0f;

		float randomStartX = UnityEngine.Random.Range(-1000.0f, 1000.0f);
		float randomStartY = UnityEngine.Random.Range(-1000.0f, 1000.0f);

		if (!isShaking) {
			originalCamPos = Camera.main.transform.position;
			isShaking = true;
		}

		while (elapsed < duration)
		{

			elapsed += Time.deltaTime;

			float percentComplete = elapsed / duration;
			// Full strength for the first 75%, then linear to zero; at 87.5% the damper is 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);


			// map noise to [-1, 1]
			float alpha = Mathf.Sin(randomStartX + percentComplete * speed);
			float beta = Mathf.Cos(randomStartY + percentComplete * speed);

			alpha *= magnitude * damper;
			beta *= magnitude * damper;



			Camera.main.transform.position = new Vector3(originalCamPos.x + alpha, originalCamPos.y + beta, originalCamPos.z);



			yield return null;
		}

		// Restores the position captured before the first shake began.
		Camera.main.transform.position = originalCamPos;
		isShaking = false;


	}


}
