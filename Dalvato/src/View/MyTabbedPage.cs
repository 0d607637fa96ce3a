/*
 * Relabels the first toolbar item whenever the selected tab changes, using the menu labels for the
 * language stored in the application properties.
 */
using System.Linq;
using Dalvato.renrelor.web;
using Dalvato.Page;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Dalvato.View
{
    public class MyTabbedPage : TabbedPage
    {


        protected override void OnCurrentPageChanged()
        {

            base.OnCurrentPageChanged();

            MenuLabels menuLabels = null;
            if (HomePage.dataAccess != null)
            {
                var labelSets = HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string);
                if (labelSets != null)
                {
                    // Only the last label set survives the loop, and an empty result leaves the
                    // text unchanged.
                    foreach (var labels in labelSets)
                    {
                        menuLabels = labels;
                    }
                }

                if (menuLabels != null)
                {
                    // Needs at least one toolbar item, or ElementAt throws.
                    ToolbarItems.ElementAt(0).Text = menuLabels.PrdText;
                }

            }

            


        }



    }
}
