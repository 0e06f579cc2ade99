/*
 * Builds a rowCount by columnCount grid of ScheduleCell copies in Awake and repaints it for a
 * given day with UpdateShedule. Clicks on any cell are reported as that cell's index through
 * ClickOnShedule. Each cell's "Index" child is moved under textMeshRoot, whose static sprite
 * batcher is rebuilt after the grid is built and after each update, so the numbers are redrawn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RC.UI
{
	public class ScheduleViewController : MonoBehaviour 
	{
		/// <summary>
		/// Local position of the top-left cell inside contentObj; the other cells step right and
		/// down from it.
		/// </summary>
		private const float CELL_OFFSET_OX = -5.64f;
		private const float CELL_OFFSET_OY = 2.54f;

		public enum DailyState
		{
			Normal = 0,
			NotAwalible = 1,
            NotLoaded = 2
		}

		[SerializeField]
		private int rowCount;
		[SerializeField]
		private int columnCount;
		[SerializeField]
		private ScheduleCell scheduleCellPref;
		[SerializeField]
		private Transform contentObj;
		[SerializeField]
		private Transform materialContentObj;
		[SerializeField]
		private Transform textMeshRoot;

		private List<List<ScheduleCell>> scheduleCells = new List<List<ScheduleCell>>();

		public event System.Action<int> ClickOnShedule = delegate {  };

		#region PROPERTYS

		public int RowCount
		{
			get
			{
				return rowCount;
			}
		}

		public int ColumnCount
		{
			get
			{
				return columnCount;
			}
		}

		public List<List<ScheduleCell>> ScheduleCells
		{
			get
			{
				return scheduleCells;
			}
		}

		#endregion

		#region UNITY_CALLBACKS

		/// <summary>
		/// Detaches every cell using rowCount and columnCount, which must still match the grid
		/// built in Awake.
		/// </summary>
		private void OnDestroy()
		{
			for(int i = 0; i < rowCount; i++)
			{
				for(int j = 0; j < columnCount; j++)
				{
					scheduleCells[i][j].OnButtonClick -= clickOnCell;
				}
			}
		}

		// Use this for initialization
		private void Awake () 
		{
			setDefaultConfig();
			initShedule();
		}
		#endregion

		private void clickOnCell(object sender)
		{
			var cell = (ScheduleCell)sender;
			ClickOnShedule(cell.CellIndex);
		}

		#region PRIVATE_METHODS
		private void setDefaultConfig()
		{
			materialContentObj.gameObject.SetActive(false);
		}

		private void initShedule()
		{
			for(int i = 0; i < rowCount; i++)
			{
				var currentRow = new List<ScheduleCell>();

				for(int j = 0; j < columnCount; j++)
				{
					var currentCell = GameObject.Instantiate(scheduleCellPref);

					currentCell.OnButtonClick += clickOnCell;

					currentCell.transform.parent = contentObj;

					// Each step is Width minus Border, so neighbouring cells overlap by their
					// border. With Width 1 and Border 0.07, column 3 sits at -5.64 + 0.93*3 =
					// -2.85.
					currentCell.transform.localPosition = new Vector3(CELL_OFFSET_OX + (currentCell.Width - currentCell.Border) * j, CELL_OFFSET_OY + -(currentCell.Height - currentCell.Border) * i, 0 );

					currentRow.Add(currentCell);

					// The prefab must have a child named "Index". It is moved under textMeshRoot
					// so the batcher there can draw all the numbers together.
					currentCell.transform.Find("Index").parent = textMeshRoot;
				}

				scheduleCells.Add(currentRow);
			}

            textMeshRoot.GetComponent<tk2dStaticSpriteBatcher>().Build();
		}

        /// <summary>
        /// Numbers the cells row by row from startIndex. Indexes below dayIndex become Complete,
        /// dayIndex itself becomes Selected only in the Normal state, and all others are Hidden.
        /// With startIndex 1 and dayIndex 4, cells 1 to 3 are complete, cell 4 is selected and
        /// cells from 5 on are hidden.
        /// </summary>
        public void UpdateShedule(int dayIndex, DailyState dailyState, int startIndex = 1)
		{
            int index = startIndex;

			for(int i = 0; i < rowCount; i++)
			{
				for(int j = 0; j < columnCount; j++)
				{
					if (index < dayIndex)
					{
						scheduleCells[i][j].State = ScheduleCell.CellState.Complete;
					}
					else if (index == dayIndex)
					{
						if (dailyState == DailyState.Normal)
						{
							scheduleCells[i][j].State = ScheduleCell.CellState.Selected;
						}
						else
						{
							scheduleCells[i][j].State = ScheduleCell.CellState.Hidden;
						}
					}
                    else
                    {
                        scheduleCells[i][j].State = ScheduleCell.CellState.Hidden;
                    }

					scheduleCells[i][j].CellIndex = index;

					index++;
				}
			}

            textMeshRoot.GetComponent<tk2dStaticSpriteBatcher>().Build();
        }
        #endregion
    }
}
