namespace WelveRex.Mobile.Fensatro.Enum
{
    /// <summary>
    /// Indexes of the week-end in a line's days (0 is Monday).
    /// </summary>
    public enum DiversJoursInfo
    {
        DAY_SATURDAY_ID = 5,
        DAY_SUNDAY_ID = 6
    }
}
