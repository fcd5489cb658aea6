/*
 * Runs a coroutine on its own new GameObject that survives scene loads. Run stores an optional
 * interruption callback and starts a wrapper routine; the callback fires only if the component is
 * destroyed before the wrapped enumerator completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MELROREN.SceneLoading;
using MELROREN.Utilities;
using UnityEngine;

namespace Invoker
{    
    public class CoroutineRunner : MonoBehaviour
    {
        public static void Run(IEnumerator enumerator, Action interruptedAction = null)
        {
            var gameObject = new GameObject();
            var coroutineRunner = gameObject.AddComponent<CoroutineRunner>();
            gameObject.AddComponent<DontDestroyOnLoad>();

            coroutineRunner._onInterruptedAction = interruptedAction;
            coroutineRunner.Execute(enumerator);
        }

        private void Awake()
        {
            // A fresh Guid gives each runner object a distinct name.
            name = string.Concat(typeof(CoroutineRunner).Name, "-", Guid.NewGuid());
        }

        private void OnDisable()
        {
            // Destroy(this) also disables the component first, so this removes the whole holder
            // object.
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            CheckForPrematureDestroy();
        }
		
        private void Execute(IEnumerator enumerator)
        {
            StartCoroutine(ExecuteRoutine(enumerator));
        }

        private IEnumerator ExecuteRoutine(IEnumerator enumerator)
        {
            // Unity runs the yielded enumerator as a nested coroutine; an endless one, like
            // InvokeActionRepeating, never gets past here.
            yield return enumerator;

            // Set before Destroy so OnDestroy treats this as normal completion.
            _isFinished = true;
            Destroy(this);
        }
		
        private void CheckForPrematureDestroy()
        {
            if (!_isFinished)
            {
                _onInterruptedAction.Fire();
            }
        }

        private bool   _isFinished = false;
        private Action _onInterruptedAction;
    }   
}
