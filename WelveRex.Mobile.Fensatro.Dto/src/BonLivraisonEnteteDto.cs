/*
 * Header-only delivery note on ObjectDto, sharing the codes, type, status, state and two dates of
 * BonLivraisonDto. It has no LignesDetail, ReceptionTotale or TotalFRF, and adds DateLivraison and
 * IsTotalementRapproche. Each setter returns early on an equal value and otherwise stores it and
 * calls RaisePropertyChanged with the property's name; strings compare ordinally. All three dates
 * begin at DateTime.UtcNow through initialisers that skip the setters, and every later assignment
 * passes through the same UTC-then-local-offset conversion.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Dto
{
  public class BonLivraisonEnteteDto : ObjectDto, IBonLivraisonDto
  {
    /// <summary>
    /// -1 until assigned; an explicit -1 set before any other value is swallowed by the equality
    /// check.
    /// </summary>
    private int _typeDeBon = -1;
    private DateTime dateBon = DateTime.UtcNow;
    private string _niveauSd;

    public int TypeDeBon
    {
      get => _typeDeBon;
      set
      {
        if (_typeDeBon == value)
          return;

        _typeDeBon = value;
        RaisePropertyChanged("TypeDeBon");
      }
    }

    public string NiveauSd
    {
      get => _niveauSd;
      set
      {
        // Ordinal comparison: "A" and "a" differ and raise, while assigning null over null returns
        // early.
        if (string.Equals(_niveauSd, value, StringComparison.Ordinal))
          return;
        _niveauSd = value;
        RaisePropertyChanged("NiveauSd");
      }
    }

    private string _codeChantier;
    public string CodeChantier
    {
      get => _codeChantier;
      set
      {
        if (string.Equals(_codeChantier, value, StringComparison.Ordinal))
          return;
        _codeChantier = value;
        RaisePropertyChanged("CodeChantier");
      }
    }

    private string _codeFournisseur;
    public string CodeFournisseur
    {
      get => _codeFournisseur;
      set
      {
        if (string.Equals(_codeFournisseur, value, StringComparison.Ordinal))
          return;
        _codeFournisseur = value;
        RaisePropertyChanged("CodeFournisseur");
      }
    }

    private string _codeExterne;
    public string CodeExterne
    {
      get => _codeExterne;
      set
      {
        if (string.Equals(_codeExterne, value, StringComparison.Ordinal))
          return;
        _codeExterne = value;
        RaisePropertyChanged("CodeExterne");
      }
    }

    private string _typeDeBonLitteral;
    public string TypeDeBonLitteral
    {
      get => _typeDeBonLitteral;
      set
      {
        if (string.Equals(_typeDeBonLitteral, value, StringComparison.Ordinal))
          return;
        _typeDeBonLitteral = value;
        RaisePropertyChanged("TypeDeBonLitteral");
      }
    }

    public DateTime DateBon
    {
      get => dateBon;
      set
      {
        if (DateTime.Equals(dateBon, value))
          return;
        // Keeps the value converted to UTC and shifted by the local offset of the input. At UTC+1,
        // 09:00 Local is stored as 09:00 with Kind Utc, while 09:00 Utc is stored as 10:00 Utc.
        // DateTime.Equals above compares ticks only, ignoring Kind.
        dateBon = TimeZoneInfo.ConvertTimeToUtc(value).Add(TimeZoneInfo.Local.GetUtcOffset(value));
        RaisePropertyChanged("DateBon");
      }
    }

    private DateTime dateLivraisonPrevue = DateTime.UtcNow;
    public DateTime DateLivraisonPrevue
    {
      get => dateLivraisonPrevue;
      set
      {
        if (DateTime.Equals(dateLivraisonPrevue, value))
          return;
        // Same conversion as DateBon.
        dateLivraisonPrevue = TimeZoneInfo.ConvertTimeToUtc(value).Add(TimeZoneInfo.Local.GetUtcOffset(value));
        RaisePropertyChanged("DateLivraisonPrevue");
      }
    }

    private int _statutTransport;
    public int StatutTransport
    {
      get => _statutTransport;
      set
      {
        if (_statutTransport == value)
          return;
        _statutTransport = value;
        RaisePropertyChanged("StatutTransport");
      }
    }

    private string _codeReceptionneur;
    public string CodeReceptionneur
    {
      get => _codeReceptionneur;
      set
      {
        if (string.Equals(_codeReceptionneur, value, StringComparison.Ordinal))
          return;
        _codeReceptionneur = value;
        RaisePropertyChanged("CodeReceptionneur");
      }
    }

    private int etat;
    public int Etat
    {
      get => etat;
      set
      {
        if (etat == value)
          return;
        etat = value;
        RaisePropertyChanged("Etat");
      }
    }

    /// <summary>
    /// Like the other dates, begins at the current UTC time without going through the conversion in
    /// the setter.
    /// </summary>
    private DateTime dateLivraison = DateTime.UtcNow;
    public DateTime DateLivraison
    {
      get => dateLivraison;
      set
      {
        if (DateTime.Equals(dateLivraison, value))
          return;
        // Same conversion as DateBon; a local time skipped by a daylight-saving change is invalid,
        // and ConvertTimeToUtc throws ArgumentException for it.
        dateLivraison = TimeZoneInfo.ConvertTimeToUtc(value).Add(TimeZoneInfo.Local.GetUtcOffset(value));
        RaisePropertyChanged("DateLivraison");
      }
    }

    private bool _isTotalementRapproche;
    public bool IsTotalementRapproche
    {
      get => _isTotalementRapproche;
      set
      {
        // Plain bool comparison, so only an actual flip of the flag raises IsTotalementRapproche.
        if (_isTotalementRapproche == value)
          return;
        _isTotalementRapproche = value;
        RaisePropertyChanged("IsTotalementRapproche");
      }
    }
  }
}
