/*
 * Lays out UI elements in a row or column. calculatePositions walks the children once, adding up
 * widths, heights and margins, and returns each child's centre offset plus an anchor offset for
 * the whole block; the two public methods unpack one part each. The tables turn a growth direction
 * into an axis sign, and an anchor into a fraction of the block size.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace RC.UI {
	public class UIDirection {
	    public static Dictionary<UIGrowthDirection, Vector3> DirectionDelta
	    = new Dictionary<UIGrowthDirection, Vector3>() {
	        { UIGrowthDirection.Right, Vector3.right },
	        { UIGrowthDirection.Left, Vector3.left },
	        { UIGrowthDirection.Down, Vector3.down },
	        { UIGrowthDirection.Up, Vector3.up }
	    };

	    /// <summary>
	    /// Offsets are fractions of the block size, measured from the upper-left; for example,
	    /// MiddleCenter on a 4x2 block gives (-2, -1).
	    /// </summary>
	    public static Dictionary<tk2dBaseSprite.Anchor, Vector3> AnchorDelta
	    = new Dictionary<tk2dBaseSprite.Anchor, Vector3>() {
	        { tk2dBaseSprite.Anchor.UpperLeft, Vector3.zero },
	        { tk2dBaseSprite.Anchor.UpperRight, Vector3.left },
	        { tk2dBaseSprite.Anchor.UpperCenter, Vector3.left * 0.5f },

			{ tk2dBaseSprite.Anchor.MiddleLeft, Vector3.down * 0.5f },
			{ tk2dBaseSprite.Anchor.MiddleRight, Vector3.down * 0.5f + Vector3.left  },
			{ tk2dBaseSprite.Anchor.MiddleCenter, (Vector3.down +  Vector3.left) * 0.5f},

			{ tk2dBaseSprite.Anchor.LowerLeft, Vector3.down },
			{ tk2dBaseSprite.Anchor.LowerRight, Vector3.down + Vector3.left  },
			{ tk2dBaseSprite.Anchor.LowerCenter, Vector3.down + Vector3.left*0.5f},

	    };

	    public static Vector3[] NormalizePositions (Vector3[] source) {

		   // Starts at 1 so element 0 stays as the reference; x and y change in place on the
		   // caller's array, and z is left alone.
		   for(int i = 1; i < source.Length; ++i) {
			   source[i].x -= source[0].x;
			   source[i].y -= source[0].y;
		   }
		   return source;
		}

	    public static Vector3[] CalculateChildrenPositions (IUIElement[] children, 
	    	UIGrowthDirection growthDirection, float margin = 0.0f) 
		{
			var result = calculatePositions(children, growthDirection, tk2dBaseSprite.Anchor.LowerLeft, margin);
			return (Vector3[])result[0];
		}

	    public static Vector3 CalculateAnchorPosition (IUIElement[] children, 
	    	UIGrowthDirection growthDirection, tk2dBaseSprite.Anchor anchorPoint, float margin = 0.0f) 
		{
			var result = calculatePositions(children, growthDirection, anchorPoint, margin);
			return (Vector3)result[1];
		}

		private static List<object> calculatePositions (IUIElement[] children, 
			UIGrowthDirection growthDirection, tk2dBaseSprite.Anchor anchorPoint, float margin = 0.0f) 
		{
			Vector3[] resultPositions = new Vector3[children.Length];
			float totalHeight = 0.0f, totalWidth = 0.0f;
			for(int i = 0; i < children.Length; ++i) {
                // Margins go only between elements, and only on the growth axis.
                if (i > 0) {
                    switch (growthDirection) {
                        case UIGrowthDirection.Left:
                        case UIGrowthDirection.Right:
                            totalWidth += margin;
                            break;
                        case UIGrowthDirection.Down:
                        case UIGrowthDirection.Up:
                            totalHeight += margin;
                            break;
                    }
                }

				// Scaling by the direction vector zeroes the cross axis and flips the sign for
				// Left or Down. For example, Right with widths 2 and 4 and margin 1 gives centres
				// x=1 and x=5, and Left gives -1 and -5.
				resultPositions[i] = Vector3.Scale(new Vector3(totalWidth + children[i].Width / 2, totalHeight + children[i].Height / 2, 0), DirectionDelta[growthDirection]);
				switch (growthDirection) {
					case UIGrowthDirection.Left:
					case UIGrowthDirection.Right:
						totalWidth += children[i].Width;
						// The cross axis keeps the largest size seen, which feeds the anchor
						// offset.
						totalHeight = Mathf.Max(totalHeight, children[i].Height);
						break;
					case UIGrowthDirection.Down:
					case UIGrowthDirection.Up:
						totalWidth = Mathf.Max(totalWidth, children[i].Width);
						totalHeight += children[i].Height;
						break;
				}
			}
			// A boxed pair, positions first and then the anchor offset; a key missing from either
			// table throws KeyNotFoundException.
			return new List<object>() { resultPositions, Vector3.Scale(new Vector3(totalWidth, totalHeight), AnchorDelta[anchorPoint]) };
		}
    }

}
