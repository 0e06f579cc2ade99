/*
 * Hides a random subset of Objects on Awake, leaving VisibleCount of them active. By default the
 * seed comes from today's date, so the same subset is chosen throughout a day. Subclasses can
 * override the seed, the selection or the hiding.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class VisibilityManager : MonoBehaviour {
	[SerializeField]
	protected GameObject[] Objects;
	[SerializeField]
	protected int VisibleCount;

	protected System.Random random;

	protected virtual void Awake() {
		random = new System.Random(getSeed());
		hideObjects(getHiddenObjects());
	}

	protected virtual int getSeed() {
		return DateTime.Today.GetHashCode();
	}

	protected virtual void hideObjects(List<int> positions) {
		Debug.LogFormat("getHiddenObjects() positions.Count : {0}, Objects.Length : {1}", positions.Count, Objects.Length);
		foreach(var i in positions) {
			Objects[i].SetActive(false);
		}
	}

	protected virtual List<int> getHiddenObjects() {
		var hiddenObjects = new List<int>();

		var remainingObjects = Enumerable.Range(0, Objects.Length).ToList();
		// Indices are drawn without replacement. For example, 5 objects with VisibleCount 2 hide 3
		// distinct indices. A count at or above the length hides none.
		int hiddenCount = Objects.Length - VisibleCount;
		for (int i = 0; i < hiddenCount; i++) {
			int hiddenObjectIndex = random.Next(0, remainingObjects.Count);
			hiddenObjects.Add(remainingObjects[hiddenObjectIndex]);
			remainingObjects.RemoveAt(hiddenObjectIndex);
		}

		return hiddenObjects;
	}
}
