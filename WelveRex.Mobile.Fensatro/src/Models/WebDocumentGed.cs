/*
 * Holds a document's descriptive fields on top of WebObject. Every setter first compares the
 * incoming value with its backing field and returns early when they match. Only a differing value
 * reaches the inherited SetProperty, which stores it.
 */
using System;

namespace WelveRex.Mobile.Fensatro.Models
{
    public class WebDocumentGed : WebObject
    {
        private string _nom = "";
        public string Nom
        {
            get => _nom;
            set
            {
                // The comparison is ordinal and case-sensitive, so changing "Doc" to "doc" still
                // counts as a change and is stored.
                if (string.Equals(_nom, value, StringComparison.Ordinal)) return;
                SetProperty(ref _nom, value);
            }
        }
        private string _renduGuid = "";

        public string RenduGUID
        {
            get => _renduGuid;
            set
            {
                if (string.Equals(_renduGuid, value, StringComparison.Ordinal)) return;
                SetProperty(ref _renduGuid, value);
            }
        }
        private string _extension = "";

        public string Extension
        {
            get => _extension;
            set
            {
                if (string.Equals(_extension, value, StringComparison.Ordinal)) return;
                SetProperty(ref _extension, value);
            }
        }

        /// <summary>
        /// Starts as a new WebKey rather than null, so readers get an object before any assignment.
        /// </summary>
        private WebKey _codeCreateur = new WebKey();
        public WebKey CodeCreateur
        {
            get => _codeCreateur;
            set
            {
                // Static object.Equals returns true for the same reference or two nulls, returns
                // false when only one side is null, and otherwise calls Equals on the current
                // WebKey.
                if (Equals(_codeCreateur, value)) return;
                SetProperty(ref _codeCreateur, value);
            }
        }
        /// <summary>
        /// Defaults to midnight of the local day on which the object is constructed.
        /// </summary>
        private System.DateTime _dateDerniereModification = DateTime.Today;
        public System.DateTime DateDerniereModification
        {
            get => _dateDerniereModification;
            set
            {
                if (_dateDerniereModification.Equals(value)) return;
                SetProperty(ref _dateDerniereModification, value);
            }
        }

        private string _classification = "";
        public string Classification
        {
            get => _classification;
            set
            {
                if (string.Equals(_classification, value, StringComparison.Ordinal)) return;
                SetProperty(ref _classification, value);
            }
        }
    }
}
