/*
 * A clickable schedule cell that shows its day number and, depending on its state, a hidden,
 * selected or complete overlay sprite.
 */
using UnityEngine;
using RC.DataItem;
using RC.RoverPart;

namespace RC.UI
{
	public class ScheduleCell : BaseButton 
	{
		/// <summary>
		/// Selected and Complete are passed to SetSprite as sprite IDs, so their numeric values
		/// pick the image; Hidden only hides it.
		/// </summary>
		public enum CellState
		{
			Hidden = 0,
			Selected = 28,
            Complete = 29
		}

		public const float CELL_SIZE = 54f;

		[SerializeField]
		private tk2dSlicedSprite currentCellSprite;
		[SerializeField]
		private tk2dSprite imageSprite;
		[SerializeField]
		private tk2dTextMesh indexMesh;

		private CellState state;
		private int cellIndex;

		#region PROPERTIES
		public override float Border
		{
			get
			{
				return 0.07f;
			}
		}

		public CellState State
		{
			get
			{
				return state;
			}

			set
			{
                state = value;

				switch(state)
				{
					case CellState.Hidden:
						imageSprite.gameObject.SetActive(false);
						break;
                    case CellState.Selected:
                    case CellState.Complete:
						imageSprite.SetSprite((int)value);
						imageSprite.gameObject.SetActive(true);
						break;
				}
			}
		}

		public int CellIndex
		{
			get
			{
				return cellIndex;
			}
			set
			{
				// The text mesh is rewritten only when the index actually changes.
				if(cellIndex != value)
				{
					cellIndex = value;
					indexMesh.text = cellIndex.ToString();
				}
			}
		}
		#endregion
		#region UNITY_CALLBACKS
		/// <summary>
		/// Returns the cell to hidden with the default number colour when it is destroyed.
		/// </summary>
		protected override void OnDestroy () 
		{
			base.OnDestroy ();

			setDefaultConfig();
		}

		protected override void Awake () 
		{
			base.Awake ();
		}

		protected override void Start () 
		{
			base.Start ();
		}

		protected override void Update () 
		{
			base.Update ();
		}
		#endregion

		/// <summary>
		/// Sends the cell itself as the sender, so listeners can read its CellIndex.
		/// </summary>
		protected override void onBtnClick (tk2dUIItem item)
		{
			sendOnButtonClickEvent (this);
		}

		protected override void onBtnDown (tk2dUIItem item)
		{
		}

		public void SetContent(int cellIndex, CellState state)
		{
			CellIndex = cellIndex;
			State = state;

			// Indexes divisible by 10 get a double-width background: index 20 gives 108×54 and
			// index 7 gives 54×54.
			currentCellSprite.dimensions = cellIndex % 10 == 0 ? new Vector2(CELL_SIZE * 2, CELL_SIZE) : new Vector2(CELL_SIZE, CELL_SIZE);
		}

		#region PRIVATE METHODS
		private void setDefaultConfig()
		{
			State = CellState.Hidden;
			indexMesh.color = ColorPresets.SCHEDULE_CELL_FONT_COLOR;
		}
		#endregion
	}
}
