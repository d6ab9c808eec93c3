// Stand-in for the maker's utility packages LanreNo.Utils and LanreNo.Attributes, which no
// registry serves.
using System;
using System.Collections;
using UnityEngine;

namespace LanreNo.Utils
{
    public static class InvokeUtils
    {
        /// <summary>Runs the action once after the delay, as a coroutine of the behaviour.</summary>
        public static void Invoke(MonoBehaviour behaviour, Action action, float delay) => behaviour.StartCoroutine(After(action, delay));

        private static IEnumerator After(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }
}

namespace LanreNo.Attributes
{
    /// <summary>Shows a field in the inspector without letting it be edited; no behaviour.</summary>
    public class ReadOnlyAttribute : PropertyAttribute { }
}
