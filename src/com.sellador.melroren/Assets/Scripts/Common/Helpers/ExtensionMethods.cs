/*
 * Provides general extension methods for RectTransform geometry in world space, GameObject and
 * Transform upkeep, Animator state tests, and small collection helpers. The rect helpers all start
 * from GetWorldRect, then move the target (ClampRectTransform), rescale it (ScaleUpToFit) or only
 * return a factor (ScaleToFit). Most collection helpers walk their input once and build a new list
 * or dictionary. Shuffle, RemoveFirst, Remove and RemoveAll change the collection they are given
 * instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace MELROREN.ExtensionMethods
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Only the min and max corners are transformed, so the result is the axis-aligned box
        /// spanned by those two points; the other two corners are ignored.
        /// </summary>
        public static Rect GetWorldRect(this RectTransform rt)
        {
            return new Rect()
            {
                min     = rt.TransformPoint(rt.rect.min),
                max     = rt.TransformPoint(rt.rect.max)
            };
        }
        /// <summary>
        /// Moves target in world space so it stays inside bounds, one axis at a time. Example on x:
        /// with bounds 0..100 and target 90..110, xMax is over by 10, so move.x = -10 and the
        /// target ends at 80..100. A target as wide as bounds or wider is centred on that axis
        /// instead.
        /// </summary>
        public static void ClampRectTransform(this RectTransform target,  RectTransform bounds)
        {
            var rt_bounds   = bounds.GetWorldRect();
            var rt_target   = target.GetWorldRect();
            var move        = Vector3.zero;

			if (rt_target.width < rt_bounds.width)
			{
				if (rt_target.xMin < rt_bounds.xMin)
				{
					move.x = rt_bounds.xMin - rt_target.xMin;
				}
				else if (rt_target.xMax > rt_bounds.xMax)
				{
					move.x = rt_bounds.xMax - rt_target.xMax;
				}
			}
			else
			{
				move.x = rt_bounds.center.x - rt_target.center.x;
			}

            if (rt_target.height < rt_bounds.height)
            {
				if (rt_target.yMin < rt_bounds.yMin)
				{
					move.y = rt_bounds.yMin - rt_target.yMin;
				}
				else if (rt_target.yMax > rt_bounds.yMax)
				{
					move.y = rt_bounds.yMax - rt_target.yMax;
				}
			}
			else
			{
				move.y = rt_bounds.center.y - rt_target.center.y;
			}

			target.position += move;
        }

        /// <summary>
        /// Enlarges target so it covers bounds, and only when it is smaller on at least one axis.
        /// Example: a 50x100 target (ratio 0.5) in 200x200 bounds (ratio 1) gives resizeFactor =
        /// 50/200 = 0.25, so the scale grows fourfold to 200x400; the width is filled and the
        /// height overflows.
        /// </summary>
        public static void ScaleUpToFit(this RectTransform target, RectTransform bounds)
        {
            var rt_target = target.GetWorldRect();
            var rt_bounds = bounds.GetWorldRect();


            float targetWHRatio = rt_target.width / rt_target.height;
            float boundsWHRatio = rt_bounds.width / rt_bounds.height;


            var targetX = rt_target.width < rt_bounds.width;
            var targetY = rt_target.height < rt_bounds.height;
            if (targetX || targetY)
            {
                if (targetWHRatio < boundsWHRatio)
                {

                    float resizeFactor = rt_target.width / rt_bounds.width;
                    target.localScale /= resizeFactor;
                }
                else
                {
                    float resizeFactor = rt_target.height / rt_bounds.height;
                    target.localScale /= resizeFactor;
                }
                // Dividing the whole vector also divides z, so z is set back to 1 afterwards.
                var newScale = target.localScale; newScale.z = 1f;
                target.localScale = newScale;
            }
        }

        /// <summary>
        /// Returns the uniform factor that fits targetRect inside boundsRect, set by whichever axis
        /// is relatively longer. Example: a 400x100 target (ratio 4) in 200x200 bounds (ratio 1):
        /// since 4 &gt; 1, scale = 200/400 = 0.5, giving 200x50.
        /// </summary>
        public static float ScaleToFit(this Rect targetRect, Rect boundsRect)
        {
            float targetWHRatio = targetRect.width / targetRect.height;
            float boundsWHRatio = boundsRect.width / boundsRect.height;

            float scale = 1.0f;
            if (targetWHRatio > boundsWHRatio)
            {
                scale = boundsRect.width / targetRect.width;
            }
            else
            {
                scale = boundsRect.height / targetRect.height;
            }
            return scale;
        }

        public static void SetLayer(this GameObject gameObject, int layer, bool includeChildren = true)
        {
            if (!includeChildren)
                gameObject.layer = layer;
            else
            {
                // Passing true includes inactive children, and the result also holds the object's
                // own Transform, so the root gets the new layer too.
                var transforms = gameObject.GetComponentsInChildren<Transform>(true);
                for (int i = 0, l = transforms.Length; i < l; ++i)
                    transforms[i].gameObject.layer = layer;
            }
        }

        /// <summary>
        /// In-place Fisher-Yates shuffle using UnityEngine.Random. Range on ints excludes its max,
        /// and n-- passes the old value, so k lies in 0..n after the decrement. Example with 3
        /// items: index 2 swaps with k in 0..2, then index 1 swaps with k in 0..1.
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                int k = UnityEngine.Random.Range(0, n--);
                T temp = list[n];
                list[n] = list[k];
                list[k] = temp;
            }
        }

        public static List<T> Shuffled<T>(this List<T> list)
        {
            List<T> newList = new List<T>(list);
            newList.Shuffle<T>();
            return newList;
        }


        /// <summary>
        /// Returns the first match, or default(T) when nothing matches, so for value types a miss
        /// looks the same as a match equal to default.
        /// </summary>
        public static T Find<T>(this IEnumerable<T> collection, Func<T, bool> predicate )
        {
            foreach (T element in collection)
            {
                if ( predicate( element ) )
                {
                    return element;
                }
            }
            return default(T);
        }

        public static bool Contains<T>(this IEnumerable<T> collection, Func<T, bool> predicate )
        {
            foreach (T element in collection)
            {
                if ( predicate( element ) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts by stepping the enumerator to the end, so it always costs one full pass.
        /// </summary>
        public static int Count<T>(this IEnumerable<T> collection)
        {
            var count = 0;
            var enumerator = collection.GetEnumerator();

            while (enumerator.MoveNext())
            {
                ++count;
            }

            return count;
        }

        /// <summary>
        /// Two nulls count as equal; otherwise Equals on the array element decides. Returns -1 when
        /// nothing matches.
        /// </summary>
        public static int IndexOf <T> (this T[] array, T item)
        {
            for ( int i = 0; i < array.Length; i++)
            {
                if (array[i] == null && item == null)
                {
                    return i;
                }
                if (array[i] != null && item != null && array[i].Equals(item))
                {
                    return i;
                }
            }
            return -1;
        }

        public static List<TOut> Map<TIn,TOut>(this IEnumerable<TIn> list, Func<TIn,TOut> func)
        {
            var result = new List<TOut>();
            foreach (var input in list)
            {
                result.Add( func(input) );
            }
            return result;
        }

        public static List<TOut> MapIf<TIn,TOut>(this IEnumerable<TIn> list, Func<TIn,TOut> func, Predicate<TIn> predicate)
        {
            var result = new List<TOut>();
            foreach (var input in list)
            {
                if (predicate(input))
                    result.Add( func(input) );
            }
            return result;
        }

        public static Dictionary<TGroup, List<TIn>> GroupBy<TIn,TGroup>(this IEnumerable<TIn> list, Func<TIn,TGroup> group)
        {
            var result = new Dictionary<TGroup,List<TIn>>();
            foreach(var item in list)
            {
                var grp = group(item);
                if (result.ContainsKey(grp))
                    result[grp].Add( item );
                else
                    result[grp] = new List<TIn>() { item };
            }
            return result;
        }

        public static Dictionary<TGroup, List<TIn>> GroupByIf<TIn,TGroup>(this IEnumerable<TIn> list, Func<TIn,TGroup> group, Predicate<TIn> predicate)
        {
            var result = new Dictionary<TGroup,List<TIn>>();
            foreach(var item in list)
            {
                if (predicate(item))
                {
                    var grp = group(item);
                    if (result.ContainsKey(grp))
                        result[grp].Add( item );
                    else
                        result[grp] = new List<TIn>() { item };
                }
            }
            return result;
        }

        /// <summary>
        /// func receives the item first and the running value second; an empty input returns start
        /// unchanged.
        /// </summary>
        public static TOut Fold<TIn,TOut>(this IEnumerable<TIn> list, TOut start, Func<TIn,TOut,TOut> func)
        {
            foreach (var input in list)
            {
                start = func(input, start);
            }
            return start;
        }

        public static TOut FoldIf<TIn,TOut>(this IEnumerable<TIn> list, TOut start, Func<TIn,TOut,TOut> func, Predicate<TIn> predicate)
        {
            foreach (var input in list)
            {
                if (predicate(input))
                    start = func(input, start);
            }
            return start;
        }

        /// <summary>
        /// Removes only the first matching item and returns it, or default(T) if none matches;
        /// returning right after RemoveAt keeps the cached count l from being used once the list is
        /// shorter.
        /// </summary>
        public static T RemoveFirst <T> (this IList<T> list, Predicate<T> predicate)
        {
            for (int i = 0, l = list.Count; i < l; i++)
            {
                if (predicate(list[i]))
                {
                    var obj = list[i];
                    list.RemoveAt(i);
                    return obj;
                }
            }
            return default(T);
        }

        public static T AddComponent<T>(this GameObject go, T toAdd) where T : Component
        {
            return go.AddComponent<T>().GetCopyOf(toAdd);
        }

        /// <summary>
        /// Copies writable properties and all fields declared on comp's exact runtime type from
        /// other onto comp. DeclaredOnly skips inherited members, and the method returns null when
        /// the two types differ. Property setters that throw are skipped without notice; field
        /// copies have no such catch.
        /// </summary>
        public static T GetCopyOf <T> (this Component comp, T other) where T : Component
        {
            Type type = comp.GetType();
            if (type != other.GetType())
                return null;

            var defaultFlags =
            System.Reflection.BindingFlags.Public | 
                System.Reflection.BindingFlags.NonPublic | 
                System.Reflection.BindingFlags.Instance | 
                System.Reflection.BindingFlags.DeclaredOnly;

            var properties = type.GetProperties(defaultFlags);
            foreach(var prop in properties)
            {
                if (prop.CanWrite)
                {
                    try
                    {
                        prop.SetValue( comp, prop.GetValue( other, null ), null );
                    }
                    catch { }
                }
            }
            var fields = type.GetFields(defaultFlags);
            foreach(var field in fields)
            {
                field.SetValue(comp, field.GetValue(other));
            }
            return comp as T;
        }

        public static void DestroyChildren(this Transform t)
        {
            for (int i = t.childCount - 1; i >= 0; --i)
            {
                UnityEngine.Object.Destroy(t.GetChild(i).gameObject);
            }
        }
        public static void DestroyChildren(this GameObject go)
        {
            go.transform.DestroyChildren();
        }

        /// <summary>
        /// A negative minimumNormalizedTime turns off the time test; otherwise normalizedTime,
        /// which passes 1 after one loop, must reach it. By default a state that is transitioning
        /// out does not count.
        /// </summary>
        public static bool IsInState(this Animator animator, int shortNameHash, int layer = 0, bool allowOutTransitions = false, float minimumNormalizedTime = -1f)
        {
            var stateInfo = animator.GetCurrentAnimatorStateInfo(layer);
            return
                stateInfo.shortNameHash == shortNameHash    &&
                (allowOutTransitions || !animator.IsInTransition(layer))    &&
                (minimumNormalizedTime < 0f || stateInfo.normalizedTime >= minimumNormalizedTime);
        }

        /// <summary>
        /// Rotates the queue once through all of its items and drops only the first match, so the
        /// rest keep their order. Example: A,B,A with predicate x == A ends as B,A.
        /// </summary>
        public static bool Remove <T> (this Queue<T> queue, Func<T,bool> predicate)
        {
            bool success = false;
            for (int i = 0, l = queue.Count; i < l; ++i)
            {
                var item = queue.Dequeue();
                if (!success && predicate(item))
                    success = true;
                else
                    queue.Enqueue(item);
            }
            return success;
        }

        /// <summary>
        /// Walks backwards so RemoveAt doesn't shift items that are not yet checked; returns how
        /// many were removed.
        /// </summary>
        public static int RemoveAll <T> (this IList<T> list, Func<T,bool> predicate)
        {
            int count = 0;
            for (int i = list.Count-1; i >= 0; --i)
            {
                if (predicate(list[i]))
                {
                    list.RemoveAt(i);
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// Puts each pair as 'key = value' on its own tab-indented line; an empty dictionary gives
        /// '{ }'.
        /// </summary>
        public static string ToFormattedString <T,S> (this IDictionary<T,S> dict)
        {
            var str = string.Join(",\n\t", dict.Map(kv => kv.Key + " = " + kv.Value).ToArray());
            if (str.Length > 0)
                return "{\n\t" + str + "\n}";
            else
                return "{ }";
        }
    }
}
