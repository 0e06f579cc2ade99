/*
 * Stacks the active transforms under one container, each offset from the previous one by a fixed
 * vector; inactive ones are skipped, so they leave no gap.
 */
using System;
using UnityEngine;

namespace RC2
{
	[Serializable]
	internal class Positioning
	{
		[SerializeField]
		private Transform containers;

		[SerializeField]
		private Transform[] transforms;

		[SerializeField]
		private Vector3 vectorDisplacement = Vector3.down;

		public void Positionin()
		{
			Vector3 position = Vector3.zero;
			foreach (Transform child in transforms)
			{
				if (child.gameObject.activeSelf)
				{
					child.parent = containers;
					child.localPosition = position;
					// With the default Vector3.down, three active items land at y = 0, -1 and -2.
					position += vectorDisplacement;
				}
			}
		}
	}
}
