namespace WelveRex.Mobile.Fensatro.Converters.Fensatro
{
    /// <summary>
    /// A budget location as shown to the user: it is stored as "C$$-" followed by the location.
    /// </summary>
    public class EmplacementBudgetConverter : CodeToSanitizedCodeConverter
    {
    }
}
