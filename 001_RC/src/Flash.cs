/*
 * Moves a transform to random spots while the component is enabled. OnEnable starts a coroutine
 * that fires startAnimation once in place, waits a random time from the t range, then loops
 * forever: each pass sets the local x and y from the x and y ranges, fires again and waits again.
 * OnDisable stops the loop, and re-enabling starts over.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Flash : DOEExecutorComponent {
  [SerializeField]
  private Transform flashTransform;
  [SerializeField]
  private Vector2 x;
  [SerializeField]
  private Vector2 y;
  [SerializeField]
  private Vector2 t;
  [SerializeField]
  private UnityEvent startAnimation;
  private Coroutine coroutine;

	private void OnEnable() {
    coroutine = StartCoroutine(updateFlash());
	}

  private void OnDisable() {
    if (coroutine != null) {
      StopCoroutine(coroutine);
    }
  }

  private IEnumerator updateFlash() {
    float time = Random.Range(t.x, t.y);
    execut(startAnimation);
    yield return new WaitForSeconds(time);
    while(true) {
      var pos = flashTransform.transform.localPosition;
      time = Random.Range(t.x, t.y);
      pos.x = Random.Range(x.x, x.y);
      pos.y = Random.Range(y.x, y.y);
      flashTransform.transform.localPosition = pos;
      execut(startAnimation);
      yield return new WaitForSeconds(time);
    }
  }
}
