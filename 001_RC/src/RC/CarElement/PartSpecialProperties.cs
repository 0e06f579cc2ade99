/*
 * Base for a part's extra properties, with empty hooks that subclasses override to react to part
 * upgrades and buff coefficients.
 */
using System;

using UnityEngine;

namespace RC.CarElement
{
	[Serializable]
	public abstract class PartSpecialProperties : MonoBehaviour
	{
		protected PartSpecialProperties()
		{
			
		}

		public virtual void UpgradeSpecialProperties(int partLevel)
		{

		}

		public virtual void BuffForSpecialProperties(float buffCoeff)
		{

		}
	}
}
