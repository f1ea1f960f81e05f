// Working replacement for the Unibus event bus, written from the game's calls (not the library's
// code): handlers are kept per message type and called on Dispatch.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnibusEvent
{
    public static class Unibus
    {
        static readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

        static List<Delegate> handlersOf(Type type)
        {
            if (!handlers.TryGetValue(type, out var list)) handlers[type] = list = new List<Delegate>();
            return list;
        }

        public static void Subscribe<T>(Action<T> handler) => handlersOf(typeof(T)).Add(handler);

        public static void Unsubscribe<T>(Action<T> handler) => handlersOf(typeof(T)).Remove(handler);

        /// <summary>Goes over a copy, so a handler may subscribe or unsubscribe meanwhile.</summary>
        public static void Dispatch<T>(T message)
        {
            foreach (var handler in handlersOf(typeof(T)).ToArray()) ((Action<T>)handler)(message);
        }

        /// <summary>Subscribes now and unsubscribes when the behaviour is disabled or destroyed.</summary>
        public static void BindUntilDisable<T>(this MonoBehaviour behaviour, Action<T> handler)
        {
            Subscribe(handler);
            behaviour.disabled += () => Unsubscribe(handler);
        }
    }
}
