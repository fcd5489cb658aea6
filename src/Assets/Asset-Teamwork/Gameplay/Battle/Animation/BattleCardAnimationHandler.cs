/*
 * Plays a card animation chosen by a string key, then calls one completion callback after
 * everything that animation waits on has ended. An entry can do one of four things: set an
 * Animator trigger, spawn a random prefab under the card, do both, or finish at once. The flags
 * _waitingForAnim and _waitingForObject track the trigger animation and the spawned object.
 * OnAnimationEndedTrigger and OnAnimationObjectEnded each fire the callback only when the other
 * flag is not still set. Each StartAnimation call overwrites the stored callback.
 */
using UnityEngine;

namespace MELROREN
{
    [RequireComponent(typeof(Animator))]
    public class BattleCardAnimationHandler : MonoBehaviour
    {
        [System.Serializable]
        public class AnimationTypeEntry
        {
            /// <summary>
            /// StartAnimation handles the values this way: SetTrigger fires the trigger named by
            /// the key, SpawnObject instantiates one of possibleObjects, SetTriggerAndSpawnObject
            /// does both, and InstantlyFinished calls the callback right away.
            /// </summary>
            public enum AnimationType
            {
                SetTrigger,
                SpawnObject,
                SetTriggerAndSpawnObject,
                InstantlyFinished
            }
            
            /// <summary>
            /// Serves as the lookup key matched with ordinal, case-sensitive string.Equals, and as
            /// the Animator trigger name.
            /// </summary>
            public string animationKey = string.Empty;
            public AnimationType animationType;
            /// <summary>
            /// One element is picked at random per start, so the array must not be empty when it is
            /// assigned; each prefab is expected to carry a CardAnimationController.
            /// </summary>
            public GameObject[] possibleObjects;
        }

        public delegate void AnimationCompletedHandler();
        
        private bool _verboseInEditor = false;
        
        [SerializeField]
        private AnimationTypeEntry[] animations;

        /// <summary>
        /// Set while a trigger-driven animation runs, so an object ending first does not fire the
        /// callback early.
        /// </summary>
        private bool _waitingForAnim;
        /// <summary>
        /// Set while a spawned object's end event is pending, so a trigger ending first does not
        /// fire the callback early.
        /// </summary>
        private bool _waitingForObject;
        private Animator _animator;
        /// <summary>
        /// Cleared after most invocations, so one start usually produces one callback.
        /// </summary>
        private AnimationCompletedHandler _animationCompletionHandler;

        public void StartAnimation(string animationKey, AnimationCompletedHandler animationCompletedHandler)
        {
            if (_verboseInEditor)
            {
                Debug.Log("("+Time.time+") Started presenting animation '" + animationKey + "'.");
            }

            // Found lazily on first use; RequireComponent ensures the Animator exists.
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            
            _animationCompletionHandler = animationCompletedHandler;
            
            // Only the first entry with a matching key is used, because of the return after
            // handling it.
            foreach (AnimationTypeEntry bAnim in animations)
            {
                if (bAnim.animationKey.Equals(animationKey))
                {
                    if (bAnim.animationType == AnimationTypeEntry.AnimationType.InstantlyFinished)
                    {
                        if (_animationCompletionHandler != null)
                        {
                            _animationCompletionHandler();
                            _animationCompletionHandler = null;
                        }
                    }
                    else if (bAnim.animationType == AnimationTypeEntry.AnimationType.SetTrigger)
                    {
                        _animator.SetTrigger(bAnim.animationKey);
                        // The callback is now held until OnAnimationEndedTrigger runs.
                        _waitingForAnim = true;
                    }
                    else if (bAnim.animationType == AnimationTypeEntry.AnimationType.SpawnObject || bAnim.animationType == AnimationTypeEntry.AnimationType.SetTriggerAndSpawnObject)
                    {
                        if (bAnim.animationType == AnimationTypeEntry.AnimationType.SetTriggerAndSpawnObject)
                        {
                            _animator.SetTrigger(bAnim.animationKey);
                            _waitingForAnim = true;
                        }
                        
                        if (bAnim.possibleObjects != null)
                        {
                            // The int overload of Random.Range excludes its max, so a Length of 3
                            // yields index 0, 1 or 2.
                            GameObject obj2Spawn = Instantiate(bAnim.possibleObjects[Random.Range(0, bAnim.possibleObjects.Length)]);
                            obj2Spawn.transform.SetParent(transform);
                            // Set after parenting, so the spawned object is centred on the card at
                            // unit scale.
                            obj2Spawn.transform.localPosition = Vector2.zero;
                            obj2Spawn.transform.localScale = Vector2.one;
                            
                            CardAnimationController animController = obj2Spawn.GetComponent<CardAnimationController>();

                            // Without a controller no end event can arrive, so the callback is
                            // called at once.
                            if (animController == null)
                            {
                                Debug.LogError("I was expecting to find a CardAnimationController component on this object, but I didn't.");
                                
                                if (_animationCompletionHandler != null)
                                {
                                    _animationCompletionHandler();
                                    _waitingForObject = false;
                                }
                            }

                            else if (_animationCompletionHandler != null)
                            {
                                // Waits on the object only when a callback exists to be delivered.
                                _waitingForObject = true;
                                animController.OnAnimationEndedEvent += OnAnimationObjectEnded;
                            }
                            else
                            {
                                _waitingForObject = false;
                            }
                        }
                    }

                    return;
                }
            }

            // An unknown key still completes straight away, so the caller is not left waiting.
            if (_animationCompletionHandler != null)
            {
                _animationCompletionHandler();
            }
            
            _animationCompletionHandler = null;
        }

        /// <summary>
        /// With SetTriggerAndSpawnObject both flags start true; if this runs first, it only clears
        /// _waitingForAnim, and OnAnimationObjectEnded later sees that and fires the callback.
        /// </summary>
        public void OnAnimationEndedTrigger()
        {
            if (_animationCompletionHandler != null && !_waitingForObject)
            {
                _animationCompletionHandler();
                _animationCompletionHandler = null;
            }

            _waitingForAnim = false;
        }

        public void OnAnimationObjectEnded(CardAnimationController animController)
        {
            // Unsubscribing first keeps this controller from calling the handler again if it
            // raises the event later.
            animController.OnAnimationEndedEvent -= OnAnimationObjectEnded;
            
            if (_animationCompletionHandler != null && !_waitingForAnim)
            {
                _animationCompletionHandler();
                _animationCompletionHandler = null;
            }
            
            _waitingForObject = false;
        }
    }
}
