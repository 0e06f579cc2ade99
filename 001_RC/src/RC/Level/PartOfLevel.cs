/*
 * Plain Inspector data for one part of a level: an id, a length, a difficulty grade and two arrow
 * positions, with no behavior.
 */
using UnityEngine;

namespace RC.Level
{
	public class PartOfLevel : MonoBehaviour 
	{
		private const float MIN_SIZE_OF_LINE = 10;
		private const float PART_OF_LENGTH = 10;
		public enum LevelDifficult {None, Easy,Medium,Hard};
		
		public int Id;
		public float Length;
		
		public LevelDifficult levelDifficult;
		
		public Vector3 RigthArrow=Vector3.zero;
		public Vector3 LeftArrow=Vector3.zero;
	}
}
