namespace DOE
{
    /// <summary>
    /// Kind of a tween creator. The numbers index DOETweenCreators.Makers and are stored in
    /// DOEData.Type, so the order must not change.
    /// </summary>
    public enum DOETweenCreatorTypes
    {
        RandMove = 0,
        RandLocalMove = 1,
        RandRotate = 2,
        RandLocalRotate = 3,
        RandScale = 4,
        RandFade = 5,
        Fade = 6,
        Scale = 7,
    }
}
