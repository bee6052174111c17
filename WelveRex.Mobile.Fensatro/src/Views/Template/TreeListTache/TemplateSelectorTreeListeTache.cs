/*
 * Picks each Syncfusion tree node's row layout from the Classe text of the IWebTache in its
 * Content, reusing two templates built once.
 */
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Template.TreeListTache
{
    public class TemplateSelectorTreeListeTache : DataTemplateSelector
    {
        private readonly DataTemplate _templateTitre;
        private readonly DataTemplate _templateOuvrage;

        public TemplateSelectorTreeListeTache()
        {
            _templateTitre = new DataTemplate(typeof(TreeListTemplateTacheTitre));
            _templateOuvrage = new DataTemplate(typeof(TreeListTemplateTacheOuvrage));
        }
        
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items that aren't tree nodes or hold no IWebTache get no template.
            var tache = (item as TreeViewNode)?.Content as Interfaces.IWebTache;
            if (item == null || tache == null)
                return null;

            // Matching is exact and case-sensitive, and any other Classe returns null.
            return tache.Classe switch
            {
                "Ouvrage" => _templateOuvrage,
                "Titre" => _templateTitre,
                _ => null,
            };
        }
    }
}
