namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A worksite by its code.
    /// </summary>
    public class ChantierParameters : ParametersBase
    {
        public string Code { get; set; }
    }
}
