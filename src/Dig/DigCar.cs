using UnityEngine;
using DefaultNamespace;
using UnityEngine.AI;
using Model;
using UnibusEvent;

namespace Dig
{
    ///<summary>
    /// Renders a dig car and handles the collection behaviour.
    ///</summary>
    public class DigCar : MonoBehaviour
    {
        [SerializeField] ParticleSystem particle;

        CarModel carModel;                              // reference to instantiated car model prefab.
        float collectDistance = 2f;                     // default max distance at which to start first pile collection.
        const float returnDistance = 1f;                // distance at which we stop moving towards /delivery point.
        NavMeshAgent navMeshAgent;                      // ref to nav mesh agent.
        bool goingToTarget = true;                      // are we going towards pile or returning to drop point?
        DigPile targetPile;                             // current pile we're collecting cubes from.
        DigCubeGroup targetCubeGroup;                   // current cube group we're destroying.
        int carryingCubesCount = 0;                     // the # of cubes the car is currently carrying.
        Car car;                                        // model of current instance.
        Transform idleSlot;                             // ref to the original idle slot's transform.
        int roundsLeft = 0;                             // trip count decrements until its value reaches 0, which is when the trip is considered complete.
        float lastRescueTime;                           // last time the car was pushed away after getting stuck.

        #region MonoBehaviour

        void Awake()
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
        }

        void Start()
        {
            navMeshAgent.Warp(transform.position);
            navMeshAgent.autoRepath = true;
        }

        void OnEnable()
        {
            if (carModel != null)
            {
                if (car.props().delivery) carModel.dismissDelivery();
                else if (car.props().destroy) carModel.showBomb();

            }
        }

        void Update()
        {

            // A disabled agent means the car is idle in its slot, so nothing below may run;
            // isAvailable relies on this too.
            if (!navMeshAgent.isActiveAndEnabled) return;
            // Runs before the pathPending check so a car that stalls while a path is still being
            // computed can also be pushed free.
            rescueCar();
            if (navMeshAgent.pathPending) return;
            if (navMeshAgent.isActiveAndEnabled)
            {
                if (navMeshAgent.remainingDistance <= collectDistance && navMeshAgent.hasPath)
                {
                    // Warping to the current position clears the agent's path, so the next frame
                    // either re-targets or takes the !hasPath branch instead of arriving twice.
                    navMeshAgent.Warp(transform.position);
                    if (goingToTarget)
                    {
                        if (targetPile != null)
                        {
                            // Increment cube pile quantity carrying; a -1 sentinel counts as none.
                            carryingCubesCount = Mathf.Max(carryingCubesCount, 0) + targetPile.decrementBy(car.props().capacity);
                            showDelivery();

                            // Check if trip ended.
                            roundsLeft--;

                            // Handle trip results.
                            if (roundsLeft == 0)
                            {
                                returnToDeliveryPoint();
                            }
                            else
                            {
                                pickClosestPile();
                            }
                        }
                        else if (targetCubeGroup != null)
                        {

                            // Drop bombs and increment trip round count.
                            LevelSpawner.dropBombFor(transform.position, targetCubeGroup, car.props().attack);
                            roundsLeft--;

                            if (roundsLeft == 0)
                            {

                                // Trip is over, go back.
                                carModel.dismissBomb();
                                returnToDeliveryPoint();
                            }
                            else
                            {
                                pickClosestCubeGroup();
                            }
                        }
                    }
                    else
                    {
                        // On the way back, arrival is only accepted within returnDistance, which
                        // is tighter than collectDistance.
                        if (navMeshAgent.remainingDistance <= returnDistance)
                        {
                            deliverAndReset();
                        }
                    }
                }

                else if (!navMeshAgent.hasPath)
                {
                    // No path while going to a target: re-issue the destination, keeping the same
                    // offset used when the target was set.
                    if (goingToTarget && targetPile != null)
                    {
                        navMeshAgent.destination = pileTargetWithOffset(targetPile.transform.position);
                    }
                    else if (goingToTarget && targetCubeGroup != null)
                    {
                        navMeshAgent.destination = pileTargetWithOffset(targetCubeGroup.transform.position);
                    }
                    else
                    {
                        navMeshAgent.destination = getDeliveryPoint();
                    }
                }
                else if (goingToTarget)
                {
                    // The pile was destroyed by another car (Unity null) while this car was en
                    // route, so pick another one.
                    if (car.props().delivery && targetPile == null)
                    {
                        pickAnotherPile();
                    }
                    else if (car.props().destroy)
                    {
                        // A group whose cubes are all gone has turned into piles; bombing it
                        // further does nothing.
                        if (targetCubeGroup == null || !targetCubeGroup.hasAnyCubesLeft())
                        {
                            pickAnotherCubeGroup();
                        }
                    }
                }
            }
        }
        #endregion

        #region Internal

        /// <summary>
        /// Sets a new target pile from the ones currently spawned. Make sure it's not the current one and that it has cubes left.
        /// </summary>
        void pickAnotherPile()
        {
            DigPile anotherTarget = LevelSpawner.randomActiveDigPile(targetPile);
            Debug.Log(" new pile is null: " + (anotherTarget == null));
            if (anotherTarget == null)
            {
                // Cleared before returning so the Update branch for piles does not fire again on
                // the way home.
                targetPile = null;
                returnToDeliveryPoint();

            }
            else
            {
                setTarget(anotherTarget);
            }
        }

        /// <summary>
        /// Sets a new target pile closest to the current location.
        /// </summary>
        void pickClosestPile()
        {
            DigPile anotherTarget = LevelSpawner.closestActiveDigPileFrom(transform.position, targetPile);
            if (anotherTarget == null)
            {
                targetPile = null;
                returnToDeliveryPoint();

            }
            else
            {
                setTarget(anotherTarget);
            }
        }

        /// <summary>
        /// Sets a new target cube group from the ones currently spawned. Make sure it's not the current one and that it has cubes left.
        /// </summary>
        void pickAnotherCubeGroup()
        {
            DigCubeGroup anotherTarget = LevelSpawner.randomActiveDigCubeGroup(targetCubeGroup);
            if (anotherTarget == null)
            {
                returnToDeliveryPoint();
            }
            else
            {
                setTarget(anotherTarget);
            }
        }

        /// <summary>
        /// Sets a new target cube group closest to the current location.
        /// </summary>
        void pickClosestCubeGroup()
        {
            DigCubeGroup anotherTarget = LevelSpawner.closestActiveDigCubeGroupFrom(transform.position, targetCubeGroup);
            if (anotherTarget == null)
            {
                returnToDeliveryPoint();
            }
            else
            {
                setTarget(anotherTarget);
            }
        }
        #endregion

        #region API

        /// <summary>
        /// True if the car is idle in its slot (its nav mesh agent is disabled while not on a trip).
        /// </summary>
        public bool isAvailable()
        {
            // The agent is enabled in goTo and disabled in reset, so its state doubles as the idle
            // flag.
            return !navMeshAgent.isActiveAndEnabled;
        }

        /// <summary>
        /// Sets a new target for this car. Returns false if there is no target to go to.
        /// </summary>
        public bool dispatch()
        {
            // Rounds are refilled on every dispatch, even when no target is found and false is
            // returned.
            roundsLeft = car.props().roundsPerTrip;
            if (car.props().destroy)
            {
                // Find another target cube group.
                DigCubeGroup anotherTarget = LevelSpawner.randomActiveDigCubeGroup(targetCubeGroup);
                if (anotherTarget == null)
                {
                    return false;
                }
                else
                {
                    setTarget(anotherTarget);
                    return true;
                }
            }
            else if (car.props().delivery)
            {
                // Find another target pile.
                DigPile anotherTarget = LevelSpawner.randomActiveDigPile(targetPile);
                if (anotherTarget == null)
                {
                    return false;
                }
                else
                {
                    setTarget(anotherTarget);
                    return true;
                }
            }
            // A car that is neither delivery nor destroy never leaves its slot.
            return false;
        }

        #endregion

        /// <summary>
        /// Called at ctor. Sets initial state for this instance with proper data.
        /// </summary>
        public void initialize(Transform idleSlot, Car car)
        {
            this.idleSlot = idleSlot;
            this.car = car;
            // The model is a child of this object, so it moves and is destroyed with the car.
            carModel = Instantiate(CarBuilder.getCarModelOf(car)).GetComponent<CarModel>();
            carModel.transform.SetParent(transform, false);
            carModel.transform.localPosition = new Vector3(0f, -0.445f, 0f);
            reset();
        }

        void setTarget(DigPile pile)
        {
            targetCubeGroup = null;
            goingToTarget = true;
            navMeshAgent.speed = car.props().speed;
            targetPile = pile;
            // Stopping distance and collect distance scale with the pile model, e.g. size 1.5
            // stops at 1.5 and collects within 1.8.
            navMeshAgent.stoppingDistance = pile.getCurrentCubeSize();
            // collectDistance is set before goTo because pileTargetWithOffset reads it.
            collectDistance = pile.getCurrentCubeSize() + 0.3f;
            goTo(pileTargetWithOffset(pile.transform.position));
        }
        void setTarget(DigCubeGroup group)
        {
            carModel.showBomb();
            targetPile = null;
            goingToTarget = true;
            navMeshAgent.speed = car.props().speed;
            targetCubeGroup = group;
            navMeshAgent.stoppingDistance = group.getHorizontalSize();
            collectDistance = group.getHorizontalSize() + 0.3f;
            goTo(pileTargetWithOffset(group.transform.position));

        }

        /// <summary>
        /// If the car has barely been moving for more than 2 seconds since the last rescue, push it to the right.
        /// </summary>
        void rescueCar()
        {
            // Also fires right after goTo has reset lastRescueTime, once two seconds pass with the
            // car still at rest.
            if (navMeshAgent.velocity.magnitude < 0.1f && Time.time - lastRescueTime > 2)
            {
                // Warping moves the car 1.7 units to its right without pathing through obstacles.
                navMeshAgent.Warp(transform.position + transform.right * 1.7f);
                lastRescueTime = Time.time;
            }
        }

        /// <summary>
        /// Reset properties at the moment it returns to the delivery point.
        /// </summary>
        void deliverAndReset()
        {
            // The sentinel -1 from showDelivery is skipped here, so an empty return sends no
            // CubesDelivered.
            if (carryingCubesCount > 0)
            {
                Unibus.Dispatch(new CubesDelivered(carryingCubesCount));
                particle.Play();
            }
            carryingCubesCount = 0;
            carModel.dismissDelivery();

            // Sent before reset, so listeners see the car still at its return position.
            Unibus.Dispatch(new DigCarReturned(this));
            if (navMeshAgent.isActiveAndEnabled)
            {
                navMeshAgent.isStopped = true;
            }
            if (car.props().destroy)
            {
                carModel.showBomb();
            }
            reset();
        }

        void showDelivery()
        {
            if (carryingCubesCount > 0)
            {
                carModel.showDelivery();
            }
            else // sentinel
            {
                // -1 marks a trip that collected nothing so far; the next pile's cubes replace it, and
                // it is cleared back to 0 when the car is delivered or reset.
                carryingCubesCount = -1;
            }
        }

        void returnToDeliveryPoint()
        {
            goingToTarget = false;
            goTo(getDeliveryPoint());
            targetPile = null;
            targetCubeGroup = null;
            // Called after the targets are cleared, so only the carried count decides whether the
            // delivery model is shown.
            showDelivery();
        }

        void reset()
        {
            targetPile = null;
            carryingCubesCount = 0;

            // Disabling the agent first lets the transform be moved back to the slot without the
            // agent pulling it back.
            navMeshAgent.enabled = false;
            transform.position = idleSlot.transform.position + new Vector3(0f, 0.5f, 0f);
            transform.localEulerAngles = idleSlot.transform.localEulerAngles + new Vector3(0f, 90f, 0f);
        }

        void goTo(Vector3 pos)
        {

            // Resetting the timer gives the car two seconds to start moving before rescueCar can
            // push it.
            lastRescueTime = Time.time;
            navMeshAgent.enabled = true;
            navMeshAgent.destination = pos;
            navMeshAgent.isStopped = false;
        }

        Vector3 getDeliveryPoint()
        {
            // y is 0 so the point sits on the ground below the slot, which is raised by 0.5.
            return new Vector3(idleSlot.position.x, 0f, idleSlot.position.z);
        }

        /// <summary>
        /// Adds a little offset to the pile position, so that the cars are able to reach the destination.
        /// Ex.: Since bigger piles are higher than the smaller ones, we need to go against the pile centre
        /// to decrease a little his calculated position, so the car may be able to reach it (according to navmesh)
        /// </summary>
        Vector3 pileTargetWithOffset(Vector3 pilePosition)
        {
            // Target is pulled back toward the car by 0.6 × collectDistance; e.g. collectDistance
            // 2 stops the goal 1.2 units short of the pile centre.
            return pilePosition - ((pilePosition - transform.position).normalized * (collectDistance / 2) * 1.2f); // * 1.2f because we need a little bit more than half;
        }
    }
}
