/*
 * Shows one registered object at a time inside a container. When the container is visible it
 * switches with a hide-then-show animation; when it isn't, it switches at once. AddObject returns
 * the index that Switch takes later. The owner must forward its OnEnable and OnDisable calls here;
 * they reset the container and kill the running tween. The previous tween is passed to every
 * AnimationPresets call, and the new one replaces it in tween.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace RC2
{
    [System.Serializable]
    public class ObjectSwitcher
    {
        [SerializeField]
        private Transform container;

        private List<GameObject> objects = new List<GameObject>();
        private Tween tween;
        /// <summary>
        /// -1 means nothing has been shown yet; any other value is an index into objects.
        /// </summary>
        private int currentObject = -1;

        public ObjectSwitcher ()
        {

        }

        public void OnEnable ()
        {
            container.gameObject.SetActive(true);
            // Resets the scale, which a killed tween may have left part-way.
            container.localScale = Vector3.one;

            foreach (var obj in objects)
            {
                obj.SetActive(false);
            }

            // Clamps to the last index. With no objects this gives -1, so nothing is shown.
            currentObject = Mathf.Min(currentObject, objects.Count - 1);

            if (currentObject >= 0)
            {
                objects[currentObject].SetActive(true);
            }
        }

        public void OnDisable ()
        {
            if (tween != null)
            {
                tween.Kill();
            }
            container.gameObject.SetActive(false);
        }

        public int AddObject (GameObject obj)
        {
            // Indices follow insertion order and stay valid, because objects are never removed.
            var index = objects.Count;
            objects.Add(obj);
            return index;
        }

        public void Switch (int target)
        {
            // A target past the end shows the last object, while a negative target or the current
            // index does nothing. Example: with 3 objects, Switch(7) shows index 2.
            target = Mathf.Min(target, objects.Count - 1);
            var oldObject = currentObject;
            if (target >= 0 && currentObject != target)
            {
                currentObject = target;
                if (container.gameObject.activeInHierarchy)
                {
                    // First switch: show the new object and animate the container in.
                    if (oldObject == -1)
                    {
                        objects[currentObject].SetActive(true);
                        tween = AnimationPresets.Instance.Show(container, tween);
                    }
                    else
                    {
                        // The objects are swapped only after the hide finishes. The callback reads
                        // currentObject at that moment, so a Switch made during the hide decides
                        // which object appears.
                        tween = AnimationPresets.Instance.Hide(container, tween, delegate ()
                        {
                            objects[oldObject].SetActive(false);
                            objects[currentObject].SetActive(true);
                            container.gameObject.SetActive(true);
                            tween = AnimationPresets.Instance.Show(container, tween);
                        });
                    }
                }
                else
                {
                    // The container is hidden, so the objects are swapped at once, without
                    // animation, and the right one is ready for the next OnEnable.
                    if (oldObject != -1)
                    {
                        objects[oldObject].SetActive(false);
                    }

                    objects[currentObject].SetActive(true);
                }
            }
        }

        public void Reopen()
        {
            // Hides and then shows the container again without changing which object is active.
            tween = AnimationPresets.Instance.Hide(container, tween, delegate ()
            {
                tween = AnimationPresets.Instance.Show(container, tween);
            });
        }
    }
}
