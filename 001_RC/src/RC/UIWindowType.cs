namespace RC
{
    /// <summary>The sets of scene objects GameMode.SwitchObjectsTo shows for a window.</summary>
    public static class UIWindowType
    {
        /// <summary>The main menu: every mode-specific object is hidden.</summary>
        public const int MENU_MAIN = GameModeManager.OBJECT_FOR_TURN_OFF;
    }
}
