/*
 * Models one cell of a grid-shaped construction zone: its part type, its rotation in 90-degree
 * steps, connector flags on four sides, and the child cells covered by a part that spans several
 * cells. SetType copies the connectors and rotates them to match the rotation. SetLockedType
 * changes only the type and leaves the connectors alone, and ClearType resets everything. Each
 * change fires WasUpdated so that listeners can redraw the cell. RotateSlot turns the slot by 90
 * degrees, frees its old child cells, then marks each cell of the part's rotated footprint as
 * Locked and records it as a child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC.DataItem
{

public class PartSlot
  {

    public bool TopConnector;
    public bool BottomConnector;
    public bool LeftConnector;
    public bool RightConnector;

    /// <summary>
    /// Count of sides with a connector, taken before rotation; rotating only moves flags between
    /// sides, so the count stays valid.
    /// </summary>
    public int NumberOfConnection;

    public int PosI;
    public int PosJ;
    public bool IsCovered;

    private CoreDataShop.PartType partType;
    public CoreDataShop.PartType CurrentPartType
    {
      get
      {
        return this.partType;
      }
    }
    private float rotatePosition;
    public float GetRotatePosition
    {
      get
      {
        return this.rotatePosition;
      }
    }
    
    private bool imageHidden;
    public bool ImageHidden
    {
      get
      {
        return this.imageHidden;
      }
    }
    
    /// <summary>
    /// Starts as an empty lambda so it can be invoked without a null check; listeners attach with
    /// +=.
    /// </summary>
    public Action<PartSlot> WasUpdated = (PartSlot partSlot) => { };
    /// <summary>
    /// Cells covered by this slot's part. RotateSlot fills this list, and SetType and SetLockedType
    /// refresh each entry.
    /// </summary>
    public List<PartSlot> allChildSlots = new List<PartSlot>();

    public PartSlot(int posI, int posJ)
    {
      this.PosI = posI;
      this.PosJ = posJ;
    }

    public void SetType(CoreDataShop.PartType partType, Dictionary<CoreData.PartSide, bool> connectors, float rotatePosition = 0f, bool hideImage = false)
    {
      this.rotatePosition = rotatePosition;
      this.imageHidden = hideImage;

      // Only logs a warning; if a side is missing, the indexing just below throws
      // KeyNotFoundException.
      if (connectors.Count < 4)
      {
        Debug.LogWarning("PartSlot.SetType : Type of part: " + partType + " have not connectors.");
      }

      TopConnector = connectors[CoreData.PartSide.top];
      BottomConnector = connectors[CoreData.PartSide.bottom];
      LeftConnector = connectors[CoreData.PartSide.left];
      RightConnector = connectors[CoreData.PartSide.right];

      NumberOfConnection = 0;
      foreach (var connector in connectors)
      {
        if (connector.Value)
        {
          NumberOfConnection ++;
        }
      }

      this.partType = partType;

      // Connectors are copied unrotated first, then turned to match; e.g. rotatePosition 180
      // applies two single steps.
      this.rotatePartConnectors();

      // Owner first, then children, so views of covered cells redraw after the owner changes.
      WasUpdated(this);

      if (this.allChildSlots != null && this.allChildSlots.Count > 0)
      {
        foreach (var childSlot in this.allChildSlots)
        {
          childSlot.WasUpdated(childSlot);
        }
      }

    }

    public void SetLockedType(CoreDataShop.PartType partType, float rotatePosition = 0f, bool hideImage = false)
    {
      this.rotatePosition = rotatePosition;
      this.imageHidden = hideImage;

      this.partType = partType;

      WasUpdated(this);

      if (this.allChildSlots != null && this.allChildSlots.Count > 0)
      {
        foreach (var childSlot in this.allChildSlots)
        {
          childSlot.WasUpdated(childSlot);
        }
      }
    }

    public void ClearType()
    {
      this.partType = CoreDataShop.PartType.None;
      this.rotatePosition = 0;
      this.imageHidden = false;

      TopConnector = false;
      BottomConnector = false;
      LeftConnector = false;
      RightConnector = false;

      WasUpdated(this);
    }

    public void RotateSlot(PartSlot[,] constructionZoneGM)
    {
      // Adds 90 and turns connectors one step, then wraps at 360: 270 becomes 360, then 0.
      this.rotatePosition += 90f;

      this.rotateConnectorsOnce();

      if (this.rotatePosition >= 360)
      {
        this.rotatePosition = 0;
      }

      // Clears the old footprint before the new rotated one is computed; ClearType does not
      // recurse into the children's own children.
      foreach (var child in this.allChildSlots)
      {
        child.ClearType();
      }

      this.allChildSlots.Clear();

      // Locked and None cells have no prefab footprint, so only the slot itself is redrawn.
      if (this.CurrentPartType != CoreDataShop.PartType.Locked && this.CurrentPartType != CoreDataShop.PartType.None)
      {
        var partCarPref = GameController.Instance.partManager.GetPartPref(this.CurrentPartType);

        foreach (var matrixCell in partCarPref.PartMatrix)
        {
          var matrixCellRotated = matrixCell.GetCellByRotation(this.GetRotatePosition, matrixCell);

          // Row is PosI plus Yoffset and column is PosJ plus Xoffset; the rotated footprint must
          // fit inside the grid, or the array access throws IndexOutOfRangeException.
          var partSlotGM = constructionZoneGM[PosI + matrixCellRotated.Yoffset, PosJ + matrixCellRotated.Xoffset];
          
          // Returns whatever part occupied the covered cell to the rover data model before it is
          // locked.
          GameController.Instance.roverDataModel.ReturnPart(partSlotGM.CurrentPartType);

          // Another slot's children under this cell are cleared, but cells already claimed by this
          // slot's new footprint are kept.
          foreach (var childSlot in partSlotGM.allChildSlots)
          {
            if (!this.allChildSlots.Contains(childSlot))
            {
              childSlot.ClearType();
            }
          }

          partSlotGM.allChildSlots.Clear();

          // Keeps the covered cell's own rotation; only its type becomes Locked.
          partSlotGM.SetLockedType(CoreDataShop.PartType.Locked, partSlotGM.rotatePosition, hideImage: false);

          this.allChildSlots.Add(constructionZoneGM[PosI + matrixCellRotated.Yoffset, PosJ + matrixCellRotated.Xoffset]);

          partSlotGM.WasUpdated(partSlotGM);
        }
      }

      WasUpdated(this);
    }

    private void rotatePartConnectors()
    {
      // Step count is rotatePosition / 90, truncated: 270 gives 3 steps, and 100 would give 1.
      for (int i = 0; i < (int)(rotatePosition/90); i++)
      {
        this.rotateConnectorsOnce();
      }
    }

    /// <summary>
    /// One step takes each flag from the next side clockwise: new Top = old Right, Right = old
    /// Bottom, Bottom = old Left, Left = old Top. E.g. a part with only Top set ends with only Left
    /// set.
    /// </summary>
    private void rotateConnectorsOnce()
    {
      bool[] connectors = new bool[] { TopConnector, RightConnector, BottomConnector, LeftConnector };
      
      bool tmp = connectors[0];
      
      for (int i = 0; i < connectors.Length - 1; i++)
      {
        connectors[i] = connectors[i + 1];
      }
      
      connectors[connectors.Length - 1] = tmp;
      
      TopConnector = connectors[0];
      RightConnector = connectors[1];
      BottomConnector = connectors[2];
      LeftConnector = connectors[3];
    }
  }
}
