/*
 * Fills in a hub's description when the cell gets a new binding context. The context is cast to a
 * hub, its localized entries are fetched by hub id through the home page's data access, and the
 * entry for the app's "language" property is picked. That entry's Desc is then copied onto the
 * hub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.View.uc
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UCIHubCell : StackLayout
	{
		
		/// <summary>
		/// Desc is written back onto this bound object itself.
		/// </summary>
		renrelor.web.IHub hub;
		IEnumerable<renrelor.web.IHubLocalizeInfo> hubLocalizeInfos;
		renrelor.web.IHubLocalizeInfo currentIHubPreviewLocalizeInfo; 

		public UCIHubCell()
		{
			InitializeComponent();
		}

        protected override void OnBindingContextChanged()
        {
            try
            {
                hub = (renrelor.web.IHub)BindingContext;
                hubLocalizeInfos = Page.HomePage.dataAccess.GetIHubLocalizeInfoFromHubId(hub.Id);
                // The query runs lazily, once for Count() and again for First(). If "language" is
                // not set, ToUpper() throws and the catch swallows it.
                IEnumerable<renrelor.web.IHubLocalizeInfo> currentIHubPreviewLocaleCollection = hubLocalizeInfos
                        .Where(hubLocalize => hubLocalize.Lang.ToUpper() == (Xamarin.Forms.Application.Current.Properties["language"] as string).ToUpper());
                // Languages match in any casing. When no entry matches the chosen language, fall
                // back to the "en" entry. If that is missing too, First() throws and Desc is left
                // unchanged.
                if (currentIHubPreviewLocaleCollection.Count() > 0)
                {
                    currentIHubPreviewLocalizeInfo = currentIHubPreviewLocaleCollection.First();
                }
                else
                {
                    currentIHubPreviewLocalizeInfo = hubLocalizeInfos.Where(hubLocalize => hubLocalize.Lang.ToUpper() == "EN").First();
                }
                hub.Desc = currentIHubPreviewLocalizeInfo.Desc;
            }
            catch (Exception)
            {

            }
            // This runs after the try block, so base handling still happens when the lookup fails.
            base.OnBindingContextChanged();
        }
    }
}
