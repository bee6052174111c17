namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The equipment of one nature (internal or external).
    /// </summary>
    public class KeyMaterielNatureParameters : ParametersBase
    {
        public int NatureML { get; set; }

        public KeyMaterielNatureParameters(int natureML)
        {
            NatureML = natureML;
        }
    }
}
