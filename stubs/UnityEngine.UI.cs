// Plain stand-in for Unity's UI, event system, events and navigation, not Unity's code: UI parts
// only hold their values; EventTrigger passes the events the start sends it to its entries; the
// NavMeshAgent moves in straight lines and NavMeshSurface has nothing to build.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in listeners.ToArray()) listener(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        /// <summary>Nothing else here would take the event, so marking it used changes nothing.</summary>
        public void Use()
        {
        }
    }

    public enum EventTriggerType
    {
        PointerDown,
        PointerUp,
        Drag,
        Drop
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerDown(BaseEventData eventData) => execute(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(BaseEventData eventData) => execute(EventTriggerType.PointerUp, eventData);
        public void OnDrag(BaseEventData eventData) => execute(EventTriggerType.Drag, eventData);
        public void OnDrop(BaseEventData eventData) => execute(EventTriggerType.Drop, eventData);

        void execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray()) if (entry.eventID == id) entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// Moves its object straight toward the destination at speed each frame while enabled and not
    /// stopped, until it is within stoppingDistance.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3 target;
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool autoRepath = true;
        public bool isStopped;
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public Vector3 velocity { get; private set; }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

        public Vector3 destination
        {
            get => target;
            set
            {
                if (!isActiveAndEnabled) return;
                target = value;
                hasPath = true;
            }
        }

        public bool Warp(Vector3 position)
        {
            transform.position = position;
            hasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        void Update()
        {
            velocity = Vector3.zero;
            if (!hasPath || isStopped || remainingDistance <= stoppingDistance) return;
            var direction = (target - transform.position).normalized;
            transform.position += direction * Mathf.Min(speed * Time.deltaTime, remainingDistance);
            velocity = direction * speed;
        }
    }

    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh()
        {
        }
    }
}
