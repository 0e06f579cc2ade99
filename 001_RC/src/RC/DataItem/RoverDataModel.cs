/*
 * Keeps the rover being built as a 5 by 10 grid of PartSlot cells and carries out every edit the
 * build UI asks for: placement checks, pasting, clearing, rotating and moving the 2x2 cabin block.
 * A part that covers several cells lives in one anchor cell; the other cells it covers are marked
 * Locked and listed in the anchor's allChildSlots. usePart and returnPart keep a count per part
 * type and the total RoverMass, and report changes through the public events. Start passes the
 * grid and the slotWasUpdated callback to the game mode's InitConstructionZone, so grid operations
 * are meant to run after Start. Each slot change is forwarded to listeners and saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RC.CarElement;
using RC.UI;

namespace RC.DataItem
{
	public sealed class RoverDataModel : MonoBehaviour
	{
		/// <summary>
		/// These events start as empty lambdas, so Invoke can be called without a null check even
		/// when nothing has subscribed.
		/// </summary>
		public Action<PartSlot> PartSlotWasUpdated = (PartSlot partSlot) => {};
		public Action<CoreDataShop.PartType> PartWasUsed = (CoreDataShop.PartType partType) => {};
		public Action<float> RoverMassChanged = (float roverMass) => {};

		[SerializeField] private PartManager partManager;

		/// <summary>
		/// Row and column of the cabin block's lower-index corner; the block also covers column +1
		/// and row +1.
		/// </summary>
		private int cabinPositionI;
		private int cabinPositionJ;

		/// <summary>
		/// Indexed [row i, column j]. Cells stay null until the game mode or setCabinPosition
		/// creates them.
		/// </summary>
		private PartSlot[,] constructionZoneGM = new PartSlot[5, 10];

		//Shop
		private Dictionary<CoreDataShop.PartType, int> usedParts = new Dictionary<CoreDataShop.PartType, int>();

		/// <summary>
		/// Both stay 0 until Awake sets them to the array's sizes, and every bounds check in this
		/// class uses them.
		/// </summary>
		private int constrZoneHeight;
		private int constrZoneWidth;

		/// <summary>
		/// Unscaled part positions, read from the build area view in Start.
		/// </summary>
		private Vector3[,] partMatrix;

		private float roverMass;

		public float RoverMass
		{
			get { return roverMass; }
			// Negative results are clamped to 0. The event fires only on a real change, so
			// subtracting 5 from a mass of 3 gives 0 and fires once.
			private set
			{
				value = Mathf.Max(0, value);

				if (value != roverMass)
				{
					roverMass = value;
					RoverMassChanged.Invoke(roverMass);
				}
			}
		}

		private void Awake()
		{
			constrZoneHeight = 5;
			constrZoneWidth = 10;
		}

		private void OnEnable()
		{
			GameController.ClearConstructorZone += clearConstructionZoneAction;
			GlobalTimeCounter.OnApplicationActive += applicationIsActive;
		}

		public void Start()
		{
			// The game mode receives the grid and the update callback, which is how slots get
			// wired to slotWasUpdated.
			CoreData.gameMode.InitConstructionZone(constructionZoneGM, slotWasUpdated);

			var buildAreaUIView = GameController.Instance.buildAreaUIView;
			// Starts the view first when it has not started yet, so its position matrix can be
			// read on the next line.
			if (!buildAreaUIView.WasStarted)
			{
				buildAreaUIView.StartAction();
			}

			partMatrix = buildAreaUIView.MatrixOfPartPosNoScaling();
		}

		private void Update()
		{
		}

		private void OnDisable()
		{
			// Unsubscribes every slot that exists. Null cells are skipped.
			for (int i = 0; i < constrZoneHeight; i++)
			{
				for (int j = 0; j < constrZoneWidth; j++)
				{
					if (constructionZoneGM[i, j] != null)
					{
						constructionZoneGM[i, j].WasUpdated -= slotWasUpdated;
					}
				}
			}

			GameController.ClearConstructorZone -= clearConstructionZoneAction;
			GlobalTimeCounter.OnApplicationActive -= applicationIsActive;
		}

		public void UsePart(CoreDataShop.PartType partType)
		{
			usePart(partType);
		}

		public void ReturnPart(CoreDataShop.PartType partType)
		{
			returnPart(partType);
		}

		public int GetCountOfUsedPart(CoreDataShop.PartType partType)
		{
			return getCountOfUsedPart(partType);
		}

		public Dictionary<CoreData.PartSide, bool> GetPartSideConnectors(CoreDataShop.PartType partType)
		{
			return getPartSideConnectors(partType);
		}

		public Vector2 GetCabinPosition()
		{
			// The row goes into x and the column into y.
			return new Vector2(cabinPositionI, cabinPositionJ);
		}

		public PartSlot GetPartSlot(int i, int j)
		{
			// Out-of-range indices give null instead of an exception; findingCabin probes
			// neighbours through this and isNearParts treats null as "not connected".
			return (i >= 0 && i < constrZoneHeight && j >= 0 && j < constrZoneWidth) ? constructionZoneGM[i, j] : null;
		}

		public int GetNumberOfConnections(PartSlot slot)
		{
			return numberOfConnections(slot);
		}

		/// <summary>
		/// Runs a depth-first search from cell over connected parts and reports whether a cabin
		/// cell can be reached.
		/// </summary>
		public bool FindCabin(PartSlot cell)
		{
			var wasFinded = false;
			findingCabin(cell, 1, ref wasFinded);
			return wasFinded;
		}

		public PartSlot GetCabinSlot()
		{
			// Returns the cabin block's corner cell at the stored cabin position.
			return constructionZoneGM[cabinPositionI, cabinPositionJ];
		}

		public void SetCabinPosition()
		{
			setCabinPosition();
		}

		public void SetCabinPosition(int i, int j)
		{
			setCabinPosition(i, j);
		}

		public bool CanPastePartToSlot(BtnPartSlot slot, PartDnd dndObject)
		{
			return canPastePartToSlot(slot, dndObject);
		}

		public bool PastePartToSlot(BtnPartSlot slot, PartDnd dndObject)
		{
			return pastePartToSlot(slot, dndObject);
		}

		public bool CanDndThisSlot(BtnPartSlot slot)
		{
			return canDndThisSlot(slot);
		}

		public void ClearSlot(BtnPartSlot slot)
		{
			clearSlot(slot);
		}

		public void RotateSlot(BtnPartSlot slot)
		{
			rotateSlot(slot);
		}

		/// <summary>
		/// Returns the mass-weighted average of each part's grid offset (j*width, i*height) plus
		/// its rigidbody's local center of mass. Example: a single part of mass 2 at i=1, j=3 with
		/// width 10, height 5 and local center (0,0) gives (60,10)/2 = (30,5).
		/// </summary>
		public Vector3 UpdateCenterOfMass(float width, float height)
		{
			var mass = 0.0f;
			var overallX = new Vector3();
			var overallCenterOfMass = new Vector3();

			// The loop counters are floats so they multiply directly with width and height; they
			// are cast to int to index the grid.
			for (float i = 0; i < constrZoneHeight; i++)
			{
				for (float j = 0; j < constrZoneWidth; j++)
				{
					var partType = constructionZoneGM[(int)i,(int)j].CurrentPartType;
					if (partType == CoreDataShop.PartType.None || partType == CoreDataShop.PartType.Locked)
					{
						continue;
					}

					var part = partManager.GetPartPref(partType);

					// Wheel prefabs add every child Rigidbody2D, inactive ones too, and all of
					// them use the wheel cell's grid offset.
					if (part.GetComponent<PartSPhWheel>() != null)
					{
						var rigidbodys = part.GetComponentsInChildren<Rigidbody2D>(true);
						foreach (var eachRigidbody in rigidbodys)
						{
							var partMass = eachRigidbody.mass;
							mass += partMass;
							overallX += (new Vector3(j * width, i * height)) * partMass;
							overallCenterOfMass += (Vector3) eachRigidbody.centerOfMass * partMass;
						}
					}
					else
					{
						var rigidbody = part.GetComponent<Rigidbody2D>();
						// Both top cells of the cabin block carry the cabin type, so taking half
						// the body mass in each one counts the cabin once in total.
						var partMass = partType == CoreDataShop.PartType.cabin ? rigidbody.mass/2 : rigidbody.mass;
						mass += partMass;
						overallX += (new Vector3(j * width, i * height))*partMass;
						overallCenterOfMass += (Vector3) rigidbody.centerOfMass*partMass;;
					}


				}
			}

			// An empty grid, or one with only None and Locked cells, returns zero instead of
			// dividing by zero.
			if (mass == 0)
			{
				return Vector3.zero;
			}

			var centerOfMass = (overallCenterOfMass + overallX)/mass;

			return centerOfMass;
		}


		/// <summary>
		/// Listeners are told first, then the grid is saved together with the slot that changed.
		/// </summary>
		private void slotWasUpdated(PartSlot slot)
		{
			PartSlotWasUpdated.Invoke(slot);
			saveConstructionZone(slot);
		}

		private void clearConstructionZoneAction()
		{
			clearConstructionZone();
		}

		private void applicationIsActive(int state)
		{
			// Saves the whole construction zone whenever the application reports the Active state.
			if (state == (int)ActivityState.Active)
			{
				CoreDataSaver.SaveConstructionZone();
			}
		}


		/// <summary>
		/// A cabin only needs room for its 2x2 block. Any other part cannot land on a cabin or
		/// Locked cell, and a multi-cell part also needs every cell of its rotated footprint to be
		/// on the grid and free of cabin and Locked. A single-cell part, or a type with no prefab,
		/// is accepted.
		/// </summary>
		private bool canPastePartToSlot(BtnPartSlot slot, PartDnd dndObject)
		{
			if (dndObject.CurrntPartType == CoreDataShop.PartType.cabin)
			{
				return checkCabinPosition(slot.PosI, slot.PosJ);
			}

			switch (constructionZoneGM[slot.PosI, slot.PosJ].CurrentPartType)
			{
				case CoreDataShop.PartType.cabin:
				case CoreDataShop.PartType.Locked:
					return false;
				default:

					if (partManager.GetPartPref(dndObject.CurrntPartType) != null && partManager.GetPartPref(dndObject.CurrntPartType).PartMatrix.Count > 0)
					{
						var canPastePart = true;
						foreach (var matrixCell in partManager.GetPartPref(dndObject.CurrntPartType).PartMatrix)
						{
							var rotatedMatrix = matrixCell.GetCellByRotation(dndObject.GetRotatePosition, matrixCell);
							var i = slot.PosI + rotatedMatrix.Yoffset;
							var j = slot.PosJ + rotatedMatrix.Xoffset;

							// Clamp leaves an index unchanged only when it is in range. For
							// example, slot row 4 with a footprint offset of +1 gives 5, which
							// clamps to 4, so the paste is refused.
							if (Mathf.Clamp(i, 0, constrZoneHeight - 1) == i && Mathf.Clamp(j, 0, constrZoneWidth - 1) == j && constructionZoneGM[i, j].CurrentPartType != CoreDataShop.PartType.Locked && constructionZoneGM[i, j].CurrentPartType != CoreDataShop.PartType.cabin)
							{
								canPastePart = canPastePart && true;
							}
							else
							{
								canPastePart = false;
							}
						}

						return canPastePart;
					}
					else
					{
						return true;
					}
			}
		}

		/// <summary>
		/// Only cells that hold a real part, including the cabin, can be dragged.
		/// </summary>
		private bool canDndThisSlot(BtnPartSlot slot)
		{
			switch (constructionZoneGM[slot.PosI, slot.PosJ].CurrentPartType)
			{
				case CoreDataShop.PartType.None:
				case CoreDataShop.PartType.Locked:
					return false;

				default:
					return true;
			}
		}

		/// <summary>
		/// Checks the footprint the part would have after one more 90° step. Each cell must be on
		/// the grid and not a cabin, and it may be Locked only if it already belongs to this part.
		/// Single-cell parts pass as long as they are not None, Locked or cabin.
		/// </summary>
		private bool canRotateThisSlot(BtnPartSlot slot)
		{
			var canRotate = true;

			switch (constructionZoneGM[slot.PosI, slot.PosJ].CurrentPartType)
			{
				case CoreDataShop.PartType.None:
				case CoreDataShop.PartType.Locked:
				case CoreDataShop.PartType.cabin:
					return false;
				default:

					if (partManager.GetPartPref(slot.CurrentPartType).PartMatrix.Count > 0)
					{
						foreach (var matrixCell in partManager.GetPartPref(slot.CurrentPartType).PartMatrix)
						{
							var rotatedMatrix = matrixCell.GetCellByRotation(slot.GetRotatePosition + 90, matrixCell);
							var i = slot.PosI + rotatedMatrix.Yoffset;
							var j = slot.PosJ + rotatedMatrix.Xoffset;

							if (i > constrZoneHeight - 1 || i < 0 || j > constrZoneWidth - 1 || j < 0 || constructionZoneGM[i, j].CurrentPartType == CoreDataShop.PartType.cabin || (constructionZoneGM[i, j].CurrentPartType == CoreDataShop.PartType.Locked && !(constructionZoneGM[slot.PosI, slot.PosJ].allChildSlots.Contains(constructionZoneGM[i, j]))))
							{
								canRotate = false;
							}
							else
							{
								canRotate = canRotate && true;
							}
						}
					}

					return canRotate;
			}
		}

		/// <summary>
		/// A single-cell part may turn freely only when no occupied neighbour has a connector
		/// facing it. A multi-cell part uses the same footprint test as canRotateThisSlot.
		/// Single-cell parts that fail go to slotRotater instead.
		/// </summary>
		private bool canFreeSlotRotate(PartSlot slot)
		{
			var canFreeRotate = true;

			if (partManager.GetPartPref(slot.CurrentPartType).PartMatrix.Count == 0)
			{
				canFreeRotate = isRotationPossible(slot);
			}

			if (partManager.GetPartPref(slot.CurrentPartType).PartMatrix.Count > 0)
			{
				foreach (var matrixCell in partManager.GetPartPref(slot.CurrentPartType).PartMatrix)
				{
					var rotatedMatrix = matrixCell.GetCellByRotation(slot.GetRotatePosition + 90, matrixCell);
					var i = slot.PosI + rotatedMatrix.Yoffset;
					var j = slot.PosJ + rotatedMatrix.Xoffset;

					if (i > constrZoneHeight - 1 || i < 0 || j > constrZoneWidth - 1 || j < 0 || constructionZoneGM[i, j].CurrentPartType == CoreDataShop.PartType.cabin || (constructionZoneGM[i, j].CurrentPartType == CoreDataShop.PartType.Locked && !(slot.allChildSlots.Contains(constructionZoneGM[i, j]))))
					{
						canFreeRotate = false;
					}
					else
					{
						canFreeRotate = canFreeRotate && true;
					}
				}
			}

			return canFreeRotate;
		}

		/// <summary>
		/// Returns false as soon as one neighbour that holds a real part has a connector pointing
		/// at this cell. Row i+1 counts as the top side and column j+1 as the right side.
		/// </summary>
		private bool isRotationPossible(PartSlot slot)
		{
			if ((slot.PosI + 1 < constrZoneHeight && partTypeIsNoneLockedNull(constructionZoneGM[slot.PosI + 1, slot.PosJ]) && constructionZoneGM[slot.PosI + 1, slot.PosJ].BottomConnector) || (slot.PosI - 1 >= 0 && partTypeIsNoneLockedNull(constructionZoneGM[slot.PosI - 1, slot.PosJ]) && constructionZoneGM[slot.PosI - 1, slot.PosJ].TopConnector) || (slot.PosJ + 1 < constrZoneWidth && partTypeIsNoneLockedNull(constructionZoneGM[slot.PosI, slot.PosJ + 1]) && constructionZoneGM[slot.PosI, slot.PosJ + 1].LeftConnector) || (slot.PosJ - 1 >= 0 && partTypeIsNoneLockedNull(constructionZoneGM[slot.PosI, slot.PosJ - 1]) && constructionZoneGM[slot.PosI, slot.PosJ - 1].RightConnector))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// True when at least one side has a matching pair: this cell's connector and the
		/// neighbour's facing connector. The neighbour's type is not checked, so Locked cells,
		/// which carry their owning part's connectors, can count.
		/// </summary>
		private bool canConnect(PartSlot slot)
		{
			if ((slot.PosI + 1 < constrZoneHeight && constructionZoneGM[slot.PosI + 1, slot.PosJ].BottomConnector && constructionZoneGM[slot.PosI, slot.PosJ].TopConnector) ||
				(slot.PosI - 1 >= 0 && constructionZoneGM[slot.PosI - 1, slot.PosJ].TopConnector && constructionZoneGM[slot.PosI, slot.PosJ].BottomConnector) ||
				(slot.PosJ + 1 < constrZoneWidth && constructionZoneGM[slot.PosI, slot.PosJ + 1].LeftConnector && constructionZoneGM[slot.PosI, slot.PosJ].RightConnector) ||
				(slot.PosJ - 1 >= 0 && constructionZoneGM[slot.PosI, slot.PosJ - 1].RightConnector && constructionZoneGM[slot.PosI, slot.PosJ].LeftConnector))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when the target cell held something before, meaning the drop replaced a
		/// part. Dropping a cabin only moves the cabin block and always returns false.
		/// </summary>
		private bool pastePartToSlot(BtnPartSlot slot, PartDnd dndObject)
		{
			if (dndObject.CurrntPartType == CoreDataShop.PartType.cabin)
			{
				if (!checkCabinPosition(slot.PosI, slot.PosJ))
				{
					return false;
				}

				setCabinPosition(slot.PosI, slot.PosJ);

				return false;
			}

			var wasSwaped = constructionZoneGM[slot.PosI, slot.PosJ].CurrentPartType != CoreDataShop.PartType.None;
			var type = dndObject.CurrntPartType;

			// For a multi-cell part, the target's old part and its children are cleared first.
			// Then each rotated footprint cell gives back its part, loses its own children, is
			// marked Locked with the new part's connectors and rotation, and is recorded as a
			// child of the anchor.
			if (partManager.GetPartPref(type).PartMatrix.Count > 0)
			{
				var parentSlot = constructionZoneGM[slot.PosI, slot.PosJ];
				foreach (var allChildSlot in parentSlot.allChildSlots)
				{
					allChildSlot.ClearType();
				}
				parentSlot.allChildSlots.Clear();
				parentSlot.ClearType();

				for (int i = 0; i < partManager.GetPartPref(type).PartMatrix.Count; i++)
				{
					var rotatedMatrix = partManager.GetPartPref(type).PartMatrix[i].GetCellByRotation(dndObject.GetRotatePosition, partManager.GetPartPref(type).PartMatrix[i]);
					var slotInSlotChildArrays = constructionZoneGM[slot.PosI + rotatedMatrix.Yoffset, slot.PosJ + rotatedMatrix.Xoffset];

					// Passing the overwritten type to returnPart lowers its count and RoverMass;
					// cabin types are ignored there.
					returnPart(slotInSlotChildArrays.CurrentPartType);
					foreach (var allChildSlot in slotInSlotChildArrays.allChildSlots)
					{
						allChildSlot.ClearType();
					}
					slotInSlotChildArrays.allChildSlots.Clear();
					slotInSlotChildArrays.ClearType();

					slotInSlotChildArrays.SetType(CoreDataShop.PartType.Locked, getPartSideConnectors(type), dndObject.GetRotatePosition);


					constructionZoneGM[slot.PosI, slot.PosJ].allChildSlots.Add(slotInSlotChildArrays);
				}

				constructionZoneGM[slot.PosI, slot.PosJ].SetType(type, getPartSideConnectors(type), dndObject.GetRotatePosition);

				return wasSwaped;
			}
			else
			{
				var parentSlot = constructionZoneGM[slot.PosI, slot.PosJ];
				foreach (var allChildSlot in parentSlot.allChildSlots)
				{
					allChildSlot.ClearType();
				}
				parentSlot.allChildSlots.Clear();
				parentSlot.ClearType();

				constructionZoneGM[slot.PosI, slot.PosJ].SetType(type, getPartSideConnectors(type), dndObject.GetRotatePosition);

				// A single-cell part is then turned, along with its neighbours, until their
				// connectors meet where that is possible.
				rotateNearPart(constructionZoneGM[slot.PosI, slot.PosJ]);

				return wasSwaped;

			}
		}

		/// <summary>
		/// Clearing any cabin cell clears all four cells of the block at the stored cabin position.
		/// None and Locked cells, judged by the button's type, are ignored. This method does not
		/// change usedParts or RoverMass.
		/// </summary>
		private void clearSlot(BtnPartSlot slot)
		{
			if (constructionZoneGM[slot.PosI, slot.PosJ].CurrentPartType == CoreDataShop.PartType.cabin)
			{
				clearOldCabinPosition(slot.PosI, slot.PosJ);
			}
			else
			{
				var partType = slot.CurrentPartType;

				if (partType == CoreDataShop.PartType.None || partType == CoreDataShop.PartType.Locked)
				{
					return;
				}

				if (partManager.GetPartPref(partType).PartMatrix.Count > 0)
				{
					foreach (var allChildSlot in constructionZoneGM[slot.PosI, slot.PosJ].allChildSlots)
					{
						allChildSlot.ClearType();
					}

					constructionZoneGM[slot.PosI, slot.PosJ].allChildSlots.Clear();
				}
				constructionZoneGM[slot.PosI, slot.PosJ].ClearType();
			}
		}

		/// <summary>
		/// A blocked part stays as it is. A part that may turn freely takes one RotateSlot step;
		/// otherwise slotRotater keeps turning it until a connector meets a neighbour.
		/// </summary>
		private void rotateSlot(BtnPartSlot slot)
		{
			if (!canRotateThisSlot(slot))
			{
				return;
			}

			if (canFreeSlotRotate(constructionZoneGM[slot.PosI, slot.PosJ]))
			{
				constructionZoneGM[slot.PosI, slot.PosJ].RotateSlot(constructionZoneGM);
			}
			else
			{
				slotRotater(constructionZoneGM[slot.PosI, slot.PosJ]);
			}
		}

		/// <summary>
		/// Builds a new dictionary on each call, so callers may keep or change it. A type with no
		/// properties gets all four sides set to false.
		/// </summary>
		private Dictionary<CoreData.PartSide, bool> getPartSideConnectors(CoreDataShop.PartType partType)
		{
			var partProperties = partManager.GetPartProperties(partType);

			if (partProperties != null)
			{
				return new Dictionary<CoreData.PartSide, bool>()
				{{CoreData.PartSide.bottom, partProperties.Connectors.Bottom}, {CoreData.PartSide.top, partProperties.Connectors.Top}, {CoreData.PartSide.left, partProperties.Connectors.Left}, {CoreData.PartSide.right, partProperties.Connectors.Right}};
			}

			return new Dictionary<CoreData.PartSide, bool>()
			{{CoreData.PartSide.bottom, false}, {CoreData.PartSide.top, false}, {CoreData.PartSide.left, false}, {CoreData.PartSide.right, false}};
		}


		/// <summary>
		/// True only for a non-null slot whose type is neither None nor Locked, so cabin cells
		/// count as occupied.
		/// </summary>
		private bool partTypeIsNoneLockedNull(PartSlot slot)
		{
			if (slot == null)
			{
				return false;
			}

			return slot.CurrentPartType != CoreDataShop.PartType.None && slot.CurrentPartType != CoreDataShop.PartType.Locked;
		}

		/// <summary>
		/// Does nothing if no neighbour faces this cell. It also stops early when the cell is
		/// already connected, exactly one neighbour faces it and the slot reports one connection.
		/// Otherwise it rotates at least once, and at most five times, because the counter reaches
		/// 5 before the check `counte &lt;= 4` fails.
		/// </summary>
		private void slotRotater(PartSlot slot)
		{
			var connections = numberOfConnections(slot);
			if (connections == 0)
			{
				return;
			}
			if (canConnect(slot) && connections == 1 && slot.NumberOfConnection == 1)
			{
				return;
			}

			int counte = 0;
			do
			{
				slot.RotateSlot(constructionZoneGM);
				counte++;
			} while (!canConnect(slot) && counte <= 4);
		}

		/// <summary>
		/// True when secondSlot holds a real part, lies one step from firstSlot, and both cells
		/// have connectors facing each other. A null secondSlot gives false.
		/// </summary>
		private bool isNearParts(PartSlot firstSlot, PartSlot secondSlot)
		{
			if (partTypeIsNoneLockedNull(secondSlot))
			{
				if (secondSlot.PosI < constrZoneHeight && secondSlot.PosI >= 0 && secondSlot.PosJ < constrZoneWidth && secondSlot.PosJ >= 0)
				{
					if ((firstSlot.TopConnector && secondSlot.BottomConnector && firstSlot.PosI + 1 == secondSlot.PosI) || (firstSlot.BottomConnector && secondSlot.TopConnector && firstSlot.PosI - 1 == secondSlot.PosI) || (firstSlot.LeftConnector && secondSlot.RightConnector && firstSlot.PosJ - 1 == secondSlot.PosJ) || (firstSlot.RightConnector && secondSlot.LeftConnector && firstSlot.PosJ + 1 == secondSlot.PosJ))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Counts the occupied neighbours (0 to 4) whose connector faces this cell. This cell's own
		/// connectors are ignored.
		/// </summary>
		private int numberOfConnections(PartSlot slot)
		{
			var count = 0;
			if (slot.PosI + 1 < constrZoneHeight && partTypeIsNoneLockedNull(constructionZoneGM[slot.PosI + 1, slot.PosJ]) && constructionZoneGM[slot.PosI + 1, slot.PosJ].BottomConnector)
			{
				count++;
			}
			if (slot.PosI - 1 >= 0 && partTypeIsNoneLockedNull(constructionZoneGM[slot.PosI - 1, slot.PosJ]) && constructionZoneGM[slot.PosI - 1, slot.PosJ].TopConnector)
			{
				count++;
			}
			if (slot.PosJ + 1 < constrZoneWidth && partTypeIsNoneLockedNull(constructionZoneGM[slot.PosI, slot.PosJ + 1]) && constructionZoneGM[slot.PosI, slot.PosJ + 1].LeftConnector)
			{
				count++;
			}
			if (slot.PosJ - 1 >= 0 && partTypeIsNoneLockedNull(constructionZoneGM[slot.PosI, slot.PosJ - 1]) && constructionZoneGM[slot.PosI, slot.PosJ - 1].RightConnector)
			{
				count++;
			}

			return count;
		}

		/// <summary>
		/// Depth-first search. IsCovered marks the cells on the current path so cycles end, and it
		/// is reset on the way back so other paths can pass through the cell later. Empty or Locked
		/// cells, and any call made after the cabin is found, return at once.
		/// </summary>
		private void findingCabin(PartSlot cell, int index, ref bool wasFinded)
		{
			if (!partTypeIsNoneLockedNull(cell))
			{
				return;
			}
			if (wasFinded || cell.IsCovered)
			{
				return;
			}

			if (cell.CurrentPartType == CoreDataShop.PartType.cabin)
			{
				wasFinded = true;
				return;
			}

			cell.IsCovered = true;

			// Together with arrayJofDx this gives the four neighbour offsets: (0,+1), (0,-1),
			// (-1,0) and (+1,0).
			var arrayIofDx = new[]
			{
				0, 0, -1, 1
			};
			var arrayJofDx = new[]
			{
				1, -1, 0, 0
			};

			for (int i = 0; i < arrayIofDx.Length; i++)
			{
				var castSlot = GetPartSlot((cell.PosI + arrayIofDx[i]),( cell.PosJ + arrayJofDx[i]));
				// The search only moves to a neighbour when isNearParts confirms that the
				// connectors meet.
				if (!isNearParts(cell, castSlot))
				{
					continue;
				}
				findingCabin(castSlot, index, ref wasFinded);
			}

			if (cell != null)
			{
				cell.IsCovered = false;
			}

		}

		/// <summary>
		/// Turns the newly pasted part if it lacks a connector on some side, cannot turn freely and
		/// is not yet connected. Then each in-grid neighbour that meets the same two tests (missing
		/// a connector and not connected) is passed to slotRotater.
		/// </summary>
		private void rotateNearPart(PartSlot slot)
		{
			var isNearSlotRotated = false;
			if (notHaveAllConnectors(constructionZoneGM[slot.PosI, slot.PosJ]) && !canFreeSlotRotate(slot) && !canConnect(slot))
			{
				slotRotater(constructionZoneGM[slot.PosI, slot.PosJ]);
			}

			var arrIndexOfX = new[]
			{
				1, -1, 0, 0
			};

			var arrIndexOfY = new[]
			{
				0, 0, 1, -1
			};

			for (int i = 0; i < arrIndexOfX.Length; i++)
			{
				var slotIofFx = slot.PosI + arrIndexOfX[i];
				var slotJofFx = slot.PosJ + arrIndexOfY[i];
				if(slotIofFx< constrZoneHeight && slotIofFx>=0 && slotJofFx< constrZoneWidth && slotJofFx>=0 && notHaveAllConnectors(constructionZoneGM[slotIofFx, slotJofFx]) && !isNearSlotRotated && !canConnect(constructionZoneGM[slotIofFx,slotJofFx]))
				{
					slotRotater(constructionZoneGM[slotIofFx, slotJofFx]);
				}
			}
		}

		/// <summary>
		/// Parts with connectors on all four sides look the same at every rotation, so callers skip
		/// turning them.
		/// </summary>
		private bool notHaveAllConnectors(PartSlot slot)
		{
			return !(slot.BottomConnector && slot.TopConnector && slot.LeftConnector && slot.RightConnector);
		}

		/// <summary>
		/// RoverMass is reset first. The returnPart calls that follow still lower the counts, and
		/// the setter's clamp keeps the mass at 0. Every non-empty cell and its children are then
		/// cleared, and the cabin is rebuilt at its default place.
		/// </summary>
		private void clearConstructionZone()
		{
			RoverMass = 0;

			CoreData.CarConstructor.PreloadedRoverZoneIsClear = true;

			for (int i = 0; i < constrZoneHeight; i++)
			{
				for (int j = 0; j < constrZoneWidth; j++)
				{
					if (constructionZoneGM[i, j].CurrentPartType != CoreDataShop.PartType.None)
					{
						returnPart(constructionZoneGM[i, j].CurrentPartType);

						foreach (var allChildSlot in constructionZoneGM[i, j].allChildSlots)
						{
							allChildSlot.ClearType();
						}
						constructionZoneGM[i, j].allChildSlots.Clear();
						constructionZoneGM[i, j].ClearType();
					}
				}
			}

			setCabinPosition();
		}

		/// <summary>
		/// With no argument the game mode gets a null slot.
		/// </summary>
		private void saveConstructionZone(PartSlot slot = null)
		{
			CoreData.gameMode.SaveConstructionZone(constructionZoneGM, slot);
		}

		/// <summary>
		/// Detaches and removes every cell. Afterwards setCabinPosition creates fresh slots for the
		/// four cabin cells, because it builds new ones wherever a cell is null.
		/// </summary>
		public void NullConstructionZone()
		{
			for (var i = 0; i < constrZoneHeight; i++)
			{
				for (var j = 0; j < constrZoneWidth; j++)
				{
					if (constructionZoneGM[i, j] != null)
					{
						constructionZoneGM[i, j].WasUpdated -= slotWasUpdated;
					}

					constructionZoneGM[i, j] = null;
				}
			}
		}

		/// <summary>
		/// Raises the part type's count, creating it at 1 if needed, then adds the shop mass for
		/// that type.
		/// </summary>
		private void usePart(CoreDataShop.PartType partType)
		{
			if (usedParts.ContainsKey(partType))
			{
				usedParts[partType]++;
			}
			else
			{
				usedParts.Add(partType, 1);
			}

			RoverMass += CoreDataShop.GetPartMass(partType);

			PartWasUsed.Invoke(partType);
		}

		/// <summary>
		/// Cabins are never counted. A type that was never used changes nothing and fires no event.
		/// A used type fires PartWasUsed even when its count is already 0, but it only lowers the
		/// count and the mass while the count is above 0.
		/// </summary>
		private void returnPart(CoreDataShop.PartType partType)
		{
			if (partType == CoreDataShop.PartType.cabin)
			{
				return;
			}

			if (usedParts.ContainsKey(partType))
			{
				if (usedParts[partType] > 0)
				{
					RoverMass -= CoreDataShop.GetPartMass(partType);
					usedParts[partType]--;
				}

				PartWasUsed.Invoke(partType);
			}
		}

		private int getCountOfUsedPart(CoreDataShop.PartType partType)
		{
			if (usedParts.ContainsKey(partType))
			{
				return usedParts[partType];
			}
			return 0;
		}

		private struct Connections
		{
			public bool top;
			public bool bottom;
			public bool left;
			public bool right;

			public Connections(bool _top, bool _bottom, bool _left, bool _right)
			{
				top = _top;
				bottom = _bottom;
				left = _left;
				right = _right;
			}
		}

		/// <summary>
		/// The 2x2 block needs i+1 &lt; 5 and j+1 &lt; 10, so the corner must be at row 3 or lower
		/// and column 8 or lower. None of the four cells may be Locked, which includes the Locked
		/// lower cells of the current cabin; null cells are allowed.
		/// </summary>
		private bool checkCabinPosition(int i, int j)
		{
			if (i < 0 || j < 0 || i >= constrZoneHeight || j >= constrZoneWidth || j + 1 >= constrZoneWidth || i + 1 >= constrZoneHeight)
			{
				return false;
			}

			if ((constructionZoneGM[i, j] != null && constructionZoneGM[i, j].CurrentPartType == CoreDataShop.PartType.Locked) || (i < constrZoneHeight && constructionZoneGM[i + 1, j] != null && constructionZoneGM[i + 1, j].CurrentPartType == CoreDataShop.PartType.Locked) || (i < constrZoneHeight && j < constrZoneWidth && constructionZoneGM[i + 1, j + 1] != null && constructionZoneGM[i + 1, j + 1].CurrentPartType == CoreDataShop.PartType.Locked) ||
				(j < constrZoneWidth && constructionZoneGM[i, j + 1] != null && constructionZoneGM[i, j + 1].CurrentPartType == CoreDataShop.PartType.Locked))
			{
				return false;
			}

			return true;
		}

		private void setCabinPosition()
		{
			// With the grid sizes 5 and 10 this gives corner (2,4), so the cabin covers rows 2 to
			// 3 and columns 4 to 5.
			cabinPositionI = (int)System.Math.Floor(constrZoneHeight/2d);
			cabinPositionJ = (int)System.Math.Floor(constrZoneWidth/2d) - 1;

			setCabinPosition(cabinPositionI, cabinPositionJ);
		}

		/// <summary>
		/// An invalid corner leaves everything unchanged. Otherwise the two cells in row i become
		/// cabin cells (the cell at j+1 gets the extra 0 and true arguments), and the two in row
		/// i+1 become Locked. Null cells are created and subscribed. An existing cell first gives
		/// back its part, and if it anchors a multi-cell part, that part's footprint cells are
		/// cleared.
		/// </summary>
		private void setCabinPosition(int i, int j)
		{
			if (!checkCabinPosition(i, j))
			{
				return;
			}

			cabinPositionI = i;
			cabinPositionJ = j;

			if (constructionZoneGM[cabinPositionI, cabinPositionJ] == null)
			{
				var newSlot = new PartSlot(cabinPositionI, cabinPositionJ);
				newSlot.WasUpdated += slotWasUpdated;
				newSlot.SetType(CoreDataShop.PartType.cabin, getPartSideConnectors(CoreDataShop.PartType.cabin));
				constructionZoneGM[cabinPositionI, cabinPositionJ] = newSlot;
			}
			else
			{
				returnPart(constructionZoneGM[cabinPositionI, cabinPositionJ].CurrentPartType);
				var type = constructionZoneGM[cabinPositionI, cabinPositionJ].CurrentPartType;
				// The prefab null check covers types with no prefab, such as cells that are
				// already Locked or empty.
				if (partManager.GetPartPref(type) != null && partManager.GetPartPref(type).PartMatrix.Count > 0)
				{
					for (int i1 = 0; i1 < partManager.GetPartPref(type).PartMatrix.Count; i1++)
					{
						var rotatedMatrix = partManager.GetPartPref(type).PartMatrix[i1].GetCellByRotation(constructionZoneGM[cabinPositionI, cabinPositionJ].GetRotatePosition, partManager.GetPartPref(type).PartMatrix[i1]);
						var slotInSlotChildArrays = constructionZoneGM[cabinPositionI + rotatedMatrix.Yoffset, cabinPositionJ + rotatedMatrix.Xoffset];

						slotInSlotChildArrays.ClearType();
					}
				}
				constructionZoneGM[cabinPositionI, cabinPositionJ].SetType(CoreDataShop.PartType.cabin, getPartSideConnectors(CoreDataShop.PartType.cabin));
			}

			if (constructionZoneGM[cabinPositionI, cabinPositionJ + 1] == null)
			{
				var newSlot = new PartSlot(cabinPositionI, cabinPositionJ + 1);
				newSlot.WasUpdated += slotWasUpdated;
				newSlot.SetType(CoreDataShop.PartType.cabin, getPartSideConnectors(CoreDataShop.PartType.cabin), 0, true);
				constructionZoneGM[cabinPositionI, cabinPositionJ + 1] = newSlot;
			}
			else
			{
				returnPart(constructionZoneGM[cabinPositionI, cabinPositionJ + 1].CurrentPartType);
				var type = constructionZoneGM[cabinPositionI, cabinPositionJ + 1].CurrentPartType;
				if (partManager.GetPartPref(type) != null && partManager.GetPartPref(type).PartMatrix.Count > 0)
				{
					for (int i1 = 0; i1 < partManager.GetPartPref(type).PartMatrix.Count; i1++)
					{
						var rotatedMatrix = partManager.GetPartPref(type).PartMatrix[i1].GetCellByRotation(constructionZoneGM[cabinPositionI, cabinPositionJ + 1].GetRotatePosition, partManager.GetPartPref(type).PartMatrix[i1]);
						var slotInSlotChildArrays = constructionZoneGM[cabinPositionI + rotatedMatrix.Yoffset, (cabinPositionJ + 1) + rotatedMatrix.Xoffset];

						slotInSlotChildArrays.ClearType();
					}
				}
				constructionZoneGM[cabinPositionI, cabinPositionJ + 1].SetType(CoreDataShop.PartType.cabin, getPartSideConnectors(CoreDataShop.PartType.cabin), 0, true);
			}

			if (constructionZoneGM[cabinPositionI + 1, cabinPositionJ] == null)
			{
				var newSlot = new PartSlot(cabinPositionI + 1, cabinPositionJ);
				newSlot.WasUpdated += slotWasUpdated;
				newSlot.SetType(CoreDataShop.PartType.Locked, getPartSideConnectors(CoreDataShop.PartType.Locked));
				constructionZoneGM[cabinPositionI + 1, cabinPositionJ] = newSlot;
			}
			else
			{
				returnPart(constructionZoneGM[cabinPositionI + 1, cabinPositionJ].CurrentPartType);
				var type = constructionZoneGM[cabinPositionI + 1, cabinPositionJ].CurrentPartType;
				if (partManager.GetPartPref(type) != null && partManager.GetPartPref(type).PartMatrix.Count > 0)
				{
					for (int i1 = 0; i1 < partManager.GetPartPref(type).PartMatrix.Count; i1++)
					{
						var rotatedMatrix = partManager.GetPartPref(type).PartMatrix[i1].GetCellByRotation(constructionZoneGM[cabinPositionI + 1, cabinPositionJ].GetRotatePosition, partManager.GetPartPref(type).PartMatrix[i1]);
						var slotInSlotChildArrays = constructionZoneGM[(cabinPositionI + 1) + rotatedMatrix.Yoffset, cabinPositionJ + rotatedMatrix.Xoffset];

						slotInSlotChildArrays.ClearType();
					}
				}
				constructionZoneGM[cabinPositionI + 1, cabinPositionJ].SetType(CoreDataShop.PartType.Locked, getPartSideConnectors(CoreDataShop.PartType.Locked));
			}

			if (constructionZoneGM[cabinPositionI + 1, cabinPositionJ + 1] == null)
			{
				var newSlot = new PartSlot(cabinPositionI + 1, cabinPositionJ + 1);
				newSlot.WasUpdated += slotWasUpdated;
				newSlot.SetType(CoreDataShop.PartType.Locked, getPartSideConnectors(CoreDataShop.PartType.Locked));
				constructionZoneGM[cabinPositionI + 1, cabinPositionJ + 1] = newSlot;
			}
			else
			{
				returnPart(constructionZoneGM[cabinPositionI + 1, cabinPositionJ + 1].CurrentPartType);
				var type = constructionZoneGM[cabinPositionI + 1, cabinPositionJ + 1].CurrentPartType;
				if (partManager.GetPartPref(type) != null && partManager.GetPartPref(type).PartMatrix.Count > 0)
				{
					for (int i1 = 0; i1 < partManager.GetPartPref(type).PartMatrix.Count; i1++)
					{
						var rotatedMatrix = partManager.GetPartPref(type).PartMatrix[i1].GetCellByRotation(constructionZoneGM[cabinPositionI + 1, cabinPositionJ + 1].GetRotatePosition, partManager.GetPartPref(type).PartMatrix[i1]);
						var slotInSlotChildArrays = constructionZoneGM[(cabinPositionI + 1) + rotatedMatrix.Yoffset, (cabinPositionJ + 1) + rotatedMatrix.Xoffset];

						slotInSlotChildArrays.ClearType();
					}
				}
				constructionZoneGM[cabinPositionI + 1, cabinPositionJ + 1].SetType(CoreDataShop.PartType.Locked, getPartSideConnectors(CoreDataShop.PartType.Locked));
			}
		}

		/// <summary>
		/// Clears the four block cells at the stored cabin position; the arguments are not used to
		/// pick the cells.
		/// </summary>
		private void clearOldCabinPosition(int i, int j)
		{
			constructionZoneGM[cabinPositionI, cabinPositionJ].ClearType();
			constructionZoneGM[cabinPositionI, (cabinPositionJ + 1)].ClearType();
			constructionZoneGM[cabinPositionI + 1, cabinPositionJ].ClearType();
			constructionZoneGM[cabinPositionI + 1, cabinPositionJ + 1].ClearType();
		}
	}
}
