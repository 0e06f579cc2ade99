/*
 * Builds a horizontally tiled parallax background and shifts each layer against the position of a
 * tracked transform. Start places the component, clones each layer's sprite into a strip wide
 * enough to cover the screen, and then records each layer's resting local position. Update calls
 * moveSprites when the tracked position does not equal the one that moveSprites stored last.
 * moveSprites offsets every layer from its resting position and wraps the offset by one sprite
 * width, so the strip seems endless.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RC
{
	public class MenuParallax : MonoBehaviour
	{
		/// <summary>
		/// SpeedCoeff scales how far the layer moves per unit of tracked position. Start fills
		/// DefaultPosition and numberOfSprites.
		/// </summary>
		[System.Serializable]
		class Layer
		{
			[SerializeField]
			public Transform LayerTransform;
			[SerializeField]
			public tk2dBaseSprite Sprite;
			[SerializeField]
			public Vector2 SpeedCoeff;
			[HideInInspector]
			public Vector3 DefaultPosition;
			[HideInInspector]
			public int numberOfSprites;
		}

		[SerializeField]
		private Layer[] layers;
		public Transform MotionObjectTransform;

		[SerializeField]
		private Vector3 positionOnScene = new Vector3(0, 0, 20);

		/// <summary>
		/// The tracked position as of the end of the last moveSprites call. Update compares against
		/// it.
		/// </summary>
		private Vector2 lastMotionObjectPozition;

		void Start()
		{
			transform.localPosition = positionOnScene;
			generateLRSprite();
			saveDefaultPositionBg();
		}

		void Update()
		{
			if (!lastMotionObjectPozition.Equals(MotionObjectTransform.position))
			{
				moveSprites();
			}
		}

		//the method is called at the beginning of the execution
		void saveDefaultPositionBg()
		{
			foreach (Layer layer in layers)
			{
				layer.DefaultPosition = layer.LayerTransform.localPosition;
			}
		}

		//the method is called at the beginning of the execution
		void generateLRSprite()
		{
			List<tk2dBaseSprite> list = new List<tk2dBaseSprite>();
			foreach (Layer layer in layers)
			{
				if (layer.Sprite == null)
				{
					continue;
				}

				tk2dBaseSprite s = layer.Sprite;

				// The full width in world units, which is twice the half-width extents.
				float spriteSize = s.GetBounds().extents.x * 2;

				Vector3 localPosition = s.transform.position;

				list.Clear();
				list.Add(s);

				// With a screen 10 units wide and a sprite 3 units wide, 10 > 6, so ceil(3.33) + 1
				// = 5 sprites. Otherwise 3 sprites are used, which puts one beside the original on
				// each side.
				if (CameraConfig.ScreenWidthPerUnits > 2 * spriteSize)
				{
					layer.numberOfSprites = (int) Mathf.Ceil(CameraConfig.ScreenWidthPerUnits / spriteSize) + 1;
				}
				else
				{
					layer.numberOfSprites = 3;
				}

				// Makes numberOfSprites - 1 clones under the same parent, so the list holds
				// numberOfSprites sprites including the original.
				for (int i = 0; i < layer.numberOfSprites - 1; i++)
				{
					tk2dBaseSprite spriteCopy = Instantiate(s);
					spriteCopy.transform.parent = s.transform.parent;

					list.Add(spriteCopy);
				}

				for (int i = 0; i < list.Count; i++)
				{
					tk2dBaseSprite sp = list[i];
					// Lays the strip out left to right, starting one width left of the original,
					// which shifts too. With x = 0 and width 3, the sprites land at -3, 0, 3, 6
					// and so on.
					sp.transform.position = new Vector3(localPosition.x + i * spriteSize - spriteSize, localPosition.y, localPosition.z);
				}
			}
		}

		void moveSprites()
		{
			foreach (Layer layer in layers)
			{
				Vector2 speedCoeff = layer.SpeedCoeff;
				// The layer moves opposite to the tracked transform. The z offset stays 0, so
				// depth keeps its default.
				Vector3 move = new Vector3(
					               -speedCoeff.x * MotionObjectTransform.position.x,
					               -speedCoeff.y * MotionObjectTransform.position.y);
				if (layer.Sprite != null)
				{
					float extentsXMove = layer.Sprite.GetBounds().extents.x;
					// The modulo keeps the x offset within half a sprite width of the default. For
					// a negative move, move % w lies in (-w, 0], so adding e gives (-e, e]. For
					// example, with e = 1.5, w = 3 and move = -7: -7 % 3 = -1, and adding 1.5
					// gives 0.5.
					if (move.x < 0)
					{
						move.x = (move.x % (2 * extentsXMove)) + extentsXMove;
					}
					else
					{
						move.x = (move.x % (2 * extentsXMove)) - extentsXMove;
					}
				}

				// The offset is applied to the recorded default, so it does not build up from
				// frame to frame.
				layer.LayerTransform.localPosition = layer.DefaultPosition + move;
			}
			lastMotionObjectPozition = MotionObjectTransform.position;
		}
	}
}
