namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The employees of one nature (company or temporary).
    /// </summary>
    public class KeySalarieNatureParameters : ParametersBase
    {
        public int NatureMO { get; set; }

        public KeySalarieNatureParameters(int natureMO)
        {
            NatureMO = natureMO;
        }
    }
}
