namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// A rubric as the web service lists it.
    /// </summary>
    public class WebRubrique : WebObject
    {
    }
}
