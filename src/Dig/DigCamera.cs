/*
 * Keeps the average position of a set of tracked transforms in middlePos, recomputed in
 * LateUpdate. Adding or removing a target starts a 0.8-second hold during which middlePos stays
 * where it was. Destroyed targets are pruned during recomputation. The single instance registers
 * itself in Awake and is reached through getInstance.
 */
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace;
using UnibusEvent;
using UnityEngine;

namespace Dig
{
    public class DigCamera : MonoBehaviour
    {
        private static DigCamera instance;

        private List<Transform> targets;

        private Vector3 targetPos;

        private float targetSize;

        public Vector3 middlePos;

        private void Awake()
        {
            instance = this;
            targets = new List<Transform>();
        }

        public static DigCamera getInstance()
        {
            return instance;
        }
    
        public void clear()
        {
            targets.Clear();
        }

        /// <summary>
        /// Without forceRefresh, adding a target restarts the 0.8-second hold; with it, the next
        /// LateUpdate can use the new target at once if the hold has already expired.
        /// </summary>
        public void addTarget(Transform target, bool forceRefresh = false)
        {
            if (!forceRefresh)
            {
                lastMiddlePosUpdateTime = Time.time;
            }
            targets.Add(target);
        }

        public void removeTarget(Transform target)
        {
            targets.Remove(target);
            lastMiddlePosUpdateTime = Time.time;
        }

        private float lastSizeUpdateTime = 0f;

        private float lastMiddlePosUpdateTime = 0f;

        void LateUpdate()
        {
            setMiddlePos();
        }

        /// <summary>
        /// Returns the largest distance between any two live targets, checking every ordered pair,
        /// and 0 when there are fewer than two.
        /// </summary>
        public float getBiggestDistance()
        {
            float maxDist = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                for (int j = 0; j < targets.Count; j++)
                {
                    if (targets[i] == null || targets[j] == null)
                        continue;
                    
                    float dist = Vector3.Distance(targets[i].position, targets[j].position);
                    if (dist > maxDist)
                    {
                        maxDist = dist;
                    }
                }
            }

            return maxDist;
        }

        private void setMiddlePos()
        {
            if (targets == null || targets.Count == 0)
            {
                return;
            }

            if (Time.time - lastMiddlePosUpdateTime < 0.8f)
            {
                return;
            }

            int nullCount = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i] == null)
                {
                    nullCount++;
                }
            }

            // Destroyed transforms compare equal to null in Unity, so the list is rebuilt without
            // them and the hold restarts, yet this frame still computes from the survivors.
            if (nullCount > 0)
            {
                lastMiddlePosUpdateTime = Time.time;
                Transform[] replace = new Transform[targets.Count - nullCount];
                int n = 0;
                for (int i = 0; i < targets.Count; i++)
                {
                    if (targets[i] != null)
                    {
                        replace[n] = targets[i];
                        n++;
                    }
                }

                targets = replace.ToList();
                if (targets.Count == 0)
                {
                    return;
                }
            }

            middlePos = new Vector3();
            for (int i = 0; i < targets.Count; i++)
            {
                middlePos += targets[i].position;
            }
            
            // A plain average: targets at (0,0,0) and (4,0,2) give (2,0,1).
            middlePos *= 1f / targets.Count;
        }
    }
}
