/*
 * Keeps a list of copies of one prefab, of which the first count are active, and resizes it
 * through the Count setter. Growing reuses a kept copy in a slot or makes a new one with create;
 * shrinking either hides copies or destroys them and drops their slots. Every real change of Count
 * raises OnCountChanged after count is updated. GetNew, the indexer and the enumerator all work
 * only within count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC2
{
    /// <summary>
    /// Live copies of a prefab, sized through Count. New copies are placed under the prefab's
    /// parent with its local position and scale. With isRevertInPool, copies dropped by a smaller
    /// Count are hidden and kept for reuse; otherwise they are destroyed.
    /// </summary>
    public class Pool<T> where T : Component
    {
        readonly T pref;
        readonly bool isRevertInPool;
        readonly List<T> items = new List<T>();
        /// <summary>
        /// Number of active copies; items can be longer and hold hidden copies when isRevertInPool
        /// keeps them.
        /// </summary>
        int count;

        /// <summary>
        /// Raised with the pool as argument whenever Count changes.
        /// </summary>
        public Action<object> OnCountChanged;

        public Pool(T pref, bool isRevertInPool)
        {
            this.pref = pref;
            this.isRevertInPool = isRevertInPool;
        }

        public T Pref
        {
            get { return pref; }
        }

        /// <summary>
        /// Number of live copies; indexes 0..Count-1 are active.
        /// </summary>
        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                // Negative values clamp to 0, and an unchanged count returns early, so
                // OnCountChanged is not raised.
                int newCount = Mathf.Max(0, value);
                if (newCount == count)
                {
                    return;
                }
                if (newCount > count)
                {
                    for (int i = count; i < newCount; i++)
                    {
                        // A slot past the list's end, or one whose copy was destroyed (Unity
                        // compares it equal to null), gets a fresh copy; a hidden kept copy is
                        // reused as it is.
                        if (i >= items.Count || items[i] == null)
                        {
                            T item = create();
                            if (i >= items.Count)
                            {
                                items.Add(item);
                            }
                            else
                            {
                                items[i] = item;
                            }
                        }
                        items[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    // Walks down from the top, so RemoveAt always takes the last slot and lower
                    // indexes stay valid; count 5 to 2 handles 4, 3 and 2.
                    for (int i = count - 1; i >= newCount; i--)
                    {
                        if (isRevertInPool)
                        {
                            if (items[i] != null)
                            {
                                items[i].gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            if (items[i] != null)
                            {
                                UnityEngine.Object.Destroy(items[i].gameObject);
                            }
                            items.RemoveAt(i);
                        }
                    }
                }
                // count is set before the event, so handlers reading Count or the indexer see the
                // new size.
                count = newCount;
                if (OnCountChanged != null)
                {
                    OnCountChanged(this);
                }
            }
        }

        public T this[int index]
        {
            get
            {
                // Hidden copies kept beyond count are not reachable and throw like any other
                // out-of-range index.
                if (index < 0 || index >= count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return items[index];
            }
        }

        /// <summary>
        /// Adds one copy and returns it.
        /// </summary>
        public T GetNew()
        {
            // Goes through the Count setter, so the copy is created or reactivated and
            // OnCountChanged fires before it is returned.
            Count = count + 1;
            return items[count - 1];
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Stops at count, so hidden copies are skipped; this method alone lets foreach run
            // over the pool.
            for (int i = 0; i < count; i++)
            {
                yield return items[i];
            }
        }

        T create()
        {
            T item = UnityEngine.Object.Instantiate<T>(pref);
            Transform prefTransform = pref.transform;
            // The parent is set first, so the local position, rotation and scale that follow are
            // relative to the prefab's parent.
            item.transform.parent = prefTransform.parent;
            item.transform.localPosition = prefTransform.localPosition;
            item.transform.localRotation = prefTransform.localRotation;
            item.transform.localScale = prefTransform.localScale;
            return item;
        }
    }
}
