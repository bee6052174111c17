namespace WelveRex.Mobile.Fensatro.Enum
{
    /// <summary>
    /// A labour line of a company employee, or of a temporary worker booked as a sub-contract.
    /// </summary>
    public enum PointageLaborLineType : short
    {
        LIGNE_SAISIE_TYPE_SALARIE = 0,
        LIGNE_SAISIE_TYPE_SOUS_TACHE = 1
    }
}
