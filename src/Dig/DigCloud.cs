/*
 * Drifts a cloud along world Z at a random speed; past maxZMovement from its start, it jumps back
 * and draws a new speed.
 */
using UnityEngine;
using DefaultNamespace;
using System;
using UnibusEvent;

namespace Dig{
	public class DigCloud : MonoBehaviour {

		[SerializeField]float minSpeed;
		[SerializeField]float maxSpeed;
		[SerializeField] float maxZMovement = 30f;

	    Vector3 startPos;
		float speed;

		// Use this for initialization
		void Start (){
			// Captured before initialize, which moves the cloud back to this point.
			startPos = transform.position;
			initialize();
		}

		// Called once per frame
		void LateUpdate (){
			transform.position += new Vector3 (0f, 0f, speed * Time.deltaTime);
			if (Vector3.Distance(startPos, transform.position) > maxZMovement){
				initialize();
			}
		}

		void initialize (){
			speed = UnityEngine.Random.Range(minSpeed, maxSpeed);
			transform.position = startPos;
		}
	}
}
