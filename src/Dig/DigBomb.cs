/*
 * Delayed explosion: initialize starts a coroutine that, after half a second, plays the particles,
 * hides the model and destroys count random cubes of the group. It then removes the bomb 0.3
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnibusEvent;
using UnityEngine;
using UnityEngine.Events;

namespace Dig
{
    public class DigBomb : MonoBehaviour
    {
        [SerializeField]
        private GameObject model;
        
        [SerializeField]
        private ParticleSystem particleSystem;
        
        public void initialize(DigCubeGroup digGroup, int cubeCount)
        {
            StartCoroutine(blowUpDelayed(digGroup, cubeCount));
        }

        private IEnumerator blowUpDelayed(DigCubeGroup digGroup, int count)
        {
            yield return new WaitForSeconds(0.5f);
            particleSystem.Play();
            model.gameObject.SetActive(false);
            
            // A null group still plays the effect and removes the bomb.
            if (digGroup != null)
            {
                digGroup.destroyRandomDigCubes(count);
            }
            
            yield return new WaitForSeconds(0.3f);
            Destroy(gameObject);
        }
    }
}
