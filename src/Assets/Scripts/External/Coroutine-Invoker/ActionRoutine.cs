using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Invoker
{
    //Class used to run the actual coroutine
    public static class ActionRoutine
    {
        // Invokes the required action after a delay
        public static IEnumerator InvokeAction(Action method, float time)
        {
            yield return new WaitForSeconds(time);

            method.Invoke();
        }

        // Invokes the required action the next frame
        public static IEnumerator InvokeActionNextFrame(Action method)
        {
            yield return null;
            method.Invoke();
        }

        // Invokes the required action repeatedly
        public static IEnumerator InvokeActionRepeating(Action method, float repeatRate)
        {
            return InvokeActionRepeating(method, repeatRate, repeatRate);
        }
        
        public static IEnumerator InvokeActionRepeating(Action method, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);

            while (true)
            {
                method.Invoke();
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }
}
