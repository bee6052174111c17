namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A user by its code.
    /// </summary>
    public class UtilisateurParameters : ParametersBase
    {
        public string Code { get; set; }
    }
}
