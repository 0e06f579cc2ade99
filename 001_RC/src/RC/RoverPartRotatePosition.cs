namespace RC
{
    /// <summary>
    /// Rotation of a part in the rover grid, in degrees as CellData.RotatePosition keeps it; top is
    /// the unrotated position that empty cells are saved with.
    /// </summary>
    public enum RoverPartRotatePosition
    {
        top = 0
    }
}
