/*
 * Delivery note with its detail lines, built on ObjectDto. Every setter returns early when the new
 * value equals the current one, and otherwise stores it (dates after conversion) and calls
 * RaisePropertyChanged with the property's name. Strings compare ordinally, so a change of case
 * alone counts as a change, while null and null count as equal. Both dates start at
 * DateTime.UtcNow through initialisers that skip the setters, while later assignments go through a
 * UTC-then-local-offset conversion. Detail lines live in LignesDetail as LigneBLDto items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelveRex.Mobile.Fensatro.Dto
{
  public class BonLivraisonDto : ObjectDto, IBonLivraisonDto
  {
    /// <summary>
    /// Starts at -1, not 0; assigning -1 before any other value returns early and raises nothing.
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
        // Converts to UTC, then adds the local offset of the incoming value, so the stored Kind is
        // always Utc. In a UTC+2 zone, 10:00 Local becomes 08:00 Utc and then 10:00 Utc, whereas
        // 10:00 Utc stays 10:00 and then becomes 12:00 Utc. The equality check above compares
        // ticks only, ignoring Kind, against the already converted stored value.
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
        // Same conversion as DateBon, so the UTC+2 example there applies unchanged.
        dateLivraisonPrevue = TimeZoneInfo.ConvertTimeToUtc(value).Add(TimeZoneInfo.Local.GetUtcOffset(value));
        RaisePropertyChanged("DateLivraisonPrevue");

      }
    }

    private bool receptionTotale;
    public bool ReceptionTotale
    {
      get => receptionTotale;
      set
      {
        if (receptionTotale == value)
          return;

        receptionTotale = value;
        RaisePropertyChanged("ReceptionTotale");
      }
    }



    #region LignesDetail
    /// <summary>
    /// Defaults to an empty ObservableCollection, so readers see null only if a caller assigns
    /// null. Adding or removing items changes the collection in place and does not pass through
    /// this setter.
    /// </summary>
    private IList<LigneBLDto> _lignesDetail = new ObservableCollection<LigneBLDto>();
    public IList<LigneBLDto> LignesDetail
    {
      get => _lignesDetail;
      set
      {
        // List and ObservableCollection do not override Equals, so this is reference identity:
        // assigning a different list holding the same items still stores it and raises
        // LignesDetail.
        if (Equals(_lignesDetail, value))
          return;

        _lignesDetail = value;
        RaisePropertyChanged("LignesDetail");
      }
    }

    #endregion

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

    private double totalFRF;
    public double TotalFRF
    {
      get => totalFRF;
      set
      {
        // Exact double comparison: 0.1 + 0.2 differs from 0.3 and so raises, and NaN never equals
        // itself, so assigning NaN raises every time.
        if (totalFRF == value)
          return;

        totalFRF = value;
        RaisePropertyChanged("TotalFRF");
      }
    }
  }
}
