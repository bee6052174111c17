using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelveRex.Mobile.Fensatro.Dto;

namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// A week of time entry on a worksite: Jours holds Monday to Sunday then the week's total
    /// (index 7), ListeLigne the sub-lines that split it over tasks (budget locations).
    /// </summary>
    public class WebLigneSaisie : WebObject
    {
        public ChantierDto Chantier { get; set; }

        public DateTime DateDebutSemaine { get; set; }

        public int Annee { get; set; }

        public int NumSemaine { get; set; }

        public string GuidChefChantier { get; set; }

        public string NiveauSd { get; set; }

        public string LibelleLigneChantier { get; set; }

        public IList<WebJour> Jours { get; set; } = new ObservableCollection<WebJour>();

        private IList<WebLigneSaisie> _listeLigne = new ObservableCollection<WebLigneSaisie>();
        public IList<WebLigneSaisie> ListeLigne
        {
            get => _listeLigne;
            set => SetProperty(ref _listeLigne, value);
        }
    }
}
