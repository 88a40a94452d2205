using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Message hub: methods marked with Handler are registered per object and called by message name.
/// </summary>
public static class Messenger
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class Handler : Attribute
    {
        public string message;
        public bool flag;

        public Handler(string message, bool flag)
        {
            this.message = message;
            this.flag = flag;
        }
    }

    static readonly List<(object target, MethodInfo method, string message)> registrations = new List<(object, MethodInfo, string)>();

    public static void RegisterAll(object target)
    {
        foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            foreach (Handler handler in method.GetCustomAttributes(typeof(Handler), true))
            {
                registrations.Add((target, method, handler.message));
            }
        }
    }

    public static void Invoke(string message, params object[] args)
    {
        // Destroyed objects are dropped, not called.
        registrations.RemoveAll(r => r.target is UnityEngine.Object o && o == null);
        foreach (var registration in registrations.Where(r => r.message == message).ToArray())
        {
            registration.method.Invoke(registration.target, args);
        }
    }
}
