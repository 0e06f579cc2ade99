/*
 * Rebuilds tween creators from settings stored as flat float arrays, each tagged with a creator
 * type. LoadTweenCreators walks serializableData in order and asks DOETweenCreators.Make for a
 * creator of each entry's Type. It points one shared DOEDataReader at that entry's floats and lets
 * the creator's Translate pull its values through the reader callbacks. The reader only moves a
 * cursor forward, so a creator must request values in the same order and count they were stored
 * in.
 */
using UnityEngine;

namespace DOE
{
	[System.Serializable]
	public class DOEListOfTweenCreators
	{
		[UnityEngine.SerializeField]
		public DOEData[] serializableData = new DOEData[0];

		[System.NonSerialized]
		public DOETweenCreator[] creators;

		public virtual string Name
		{ get {
				return "None";
			}
		}

		/// <summary>
		/// Replaces creators with a new array, one creator per entry at the same index; an empty
		/// serializableData gives an empty array. When no reader is passed, a new one is made, and
		/// Reset(data) rewinds the cursor before each creator reads.
		/// </summary>
		public void LoadTweenCreators(DOEDataReader reader = null)
		{
			creators = new DOETweenCreator[serializableData.Length];

			if(reader == null)
				reader = new DOEDataReader();

			for(int i = 0; i < serializableData.Length; i++)
			{
				DOEData data = serializableData[i];
				
				DOETweenCreator creator = DOETweenCreators.Make(data.Type);
				
				reader.Reset(data);
				
				creator.Translate(reader);
				
				creators[i] = creator;
			}
		}
	}
	
	
	[System.Serializable]
	public class DOEData
	{
		[SerializeField]
		public DOETweenCreatorTypes Type;
		[SerializeField]
		public bool forSave;
		[SerializeField]
		public float[] Data;
	}
	
	public class DOEDataReader : DOEDataProcessor
	{
		/// <summary>
		/// The current entry's floats; floatPointer is the index of the next float, and each
		/// callback moves it past every value it consumes.
		/// </summary>
		float[] data;
		int floatPointer;
		
		// Callback method block /////////////////////////////////////

		public void Reset(DOEData data)
		{
			this.data = data.Data;
			Reset();
		}

		public void Reset()
		{
			floatPointer = 0;
		}

		public override void Float(string name, ref float value)
		{
			value = data[floatPointer++];
		}

		public override void RangFloat(string name, ref float value1, ref float value2)
		{
			value1 = data[floatPointer++];
			value2 = data[floatPointer++];
		}

		public override void Vector2(string name, ref Vector2 value)
		{
			value.x = data[floatPointer++];
			value.y = data[floatPointer++];
		}

		public override void Vector3(string name, ref Vector3 value)
		{
			value.x = data[floatPointer++];
			value.y = data[floatPointer++];
			value.z = data[floatPointer++];
		}

		public override void Color(string name, ref Color value)
		{
			value.r = data[floatPointer++];
			value.g = data[floatPointer++];
			value.b = data[floatPointer++];
			value.a = data[floatPointer++];
		}

		public override void Ears(string name, ref DG.Tweening.Ease ease, string curveName, ref AnimationCurve curve)
		{
			// The ease is stored as its enum value in a float. Only the custom ease is followed by
			// a key count and then four floats per key (time, value, in tangent, out tangent), so
			// a curve with 2 keys uses 1 + 1 + 8 = 10 floats.
			ease = (DG.Tweening.Ease) (int) data[floatPointer++];

			if(ease == DG.Tweening.Ease.INTERNAL_Custom)
			{
				curve = new AnimationCurve();
				int count = (int)data[floatPointer++];
				for(int i = 0; i < count; i++)
				{
					curve.AddKey(new Keyframe(data[floatPointer++], data[floatPointer++], data[floatPointer++], data[floatPointer++]));
				}
			}
		}
	}
}
