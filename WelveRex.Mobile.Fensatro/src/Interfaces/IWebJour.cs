/*
 * Describes one day of entry: its date and cost, three collections of WebRubriqueImpl, and day and
 * night hours. It also holds morning and evening start and end times, and three materiel slots.
 * Each slot has a quantity, a unit, a unit dossier code and a list of conversions. The properties
 * numbered 1 to 3 repeat the same four members per slot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IWebJour
    {
        WebMoney Cout { get; set; }

        System.DateTime DateJour { get; set; }
        ObservableCollection<WebRubriqueImpl> SaisieRubrique { get; set; }
        ObservableCollection<WebRubriqueImpl> SaisieActivite { get; set; }
        ObservableCollection<WebRubriqueImpl> SaisieActivites2 { get; set; }
        double HeuresNuit { get; set; }
        double HeuresJour { get; set; }
        /// <summary>
        /// This is the only read-only member here, so callers cannot assign the total through this
        /// interface.
        /// </summary>
        double HeuresTotales { get; }
        /// <summary>
        /// Each time of day is split into an hour property and a minute property, both double, as
        /// with StartMorningH and StartMorningM.
        /// </summary>
        double StartMorningH { get; set; }
        bool IsModifiable { get; set; }
        bool IsMateriel { get; set; }
        double StartMorningM { get; set; }
        double EndMorningH { get; set; }
        double EndMorningM { get; set; }
        double StartEveningH { get; set; }
        double StartEveningM { get; set; }
        double EndEveningH { get; set; }
        double EndEveningM { get; set; }
        double QuantiteMateriel1 { get; set; }
        double QuantiteMateriel2 { get; set; }
        double QuantiteMateriel3 { get; set; }
        string UniteMateriel1 { get; set; }
        string UniteMateriel2 { get; set; }
        string UniteMateriel3 { get; set; }
        string CodeDossierUniteMateriel1 { get; set; }
        string CodeDossierUniteMateriel2 { get; set; }
        string CodeDossierUniteMateriel3 { get; set; }
        IList<string> ConvertUnite1 { get; set; }
        IList<string> ConvertUnite2 { get; set; }
        IList<string> ConvertUnite3 { get; set; }
    }
}
