/*
 * Empty serializable component with no fields or behavior of its own.
 */
using UnityEngine;

namespace RC.Level
{
	[System.Serializable]
	public class PlaneConfig : MonoBehaviour
	{
		public PlaneConfig()
		{
		}
	}
}
