namespace WelveRex.Mobile.Fensatro.Enum
{
    /// <summary>
    /// The kind of value a rubric takes.
    /// </summary>
    public enum RubriqueType : short
    {
        Booleen = 0,
        Decimal = 1,
        Entier = 2,
        Texte = 3
    }
}
