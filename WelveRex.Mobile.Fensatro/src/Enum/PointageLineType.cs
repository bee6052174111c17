namespace WelveRex.Mobile.Fensatro.Enum
{
    /// <summary>
    /// Whether a time-entry line books labour or equipment.
    /// </summary>
    public enum PointageLineType : short
    {
        LINE_TYPE_LABOUR = 0,
        LINE_TYPE_EQUIPMENT = 1
    }
}
