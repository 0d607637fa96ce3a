/*
 * Builds a two-tab page with its tabs at the bottom on Android. The first tab wraps a QRCodePage
 * and the second a SupportPage, each inside its own ContentPage, with upper-case titles taken from
 * the menu labels for the stored language.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;


namespace Dalvato.Page
{
	public class ServicesTabs: Xamarin.Forms.TabbedPage
	{
		private Dalvato.renrelor.web.MenuLabels menuLabels = null;

		public ServicesTabs()
		{
			// Each returned label overwrites the field, so only the last one supplies the tab
			// titles.
			foreach (Dalvato.renrelor.web.MenuLabels label in HomePage.dataAccess.GetMenuLabelFromLanguage(Xamarin.Forms.Application.Current.Properties ["language"] as string)) {
				this.menuLabels = label;
			}

			Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement(On<Xamarin.Forms.PlatformConfiguration.Android>(), ToolbarPlacement.Bottom);
			ContentPage qrPage = new ContentPage { Content = new QRCodePage() };

			qrPage.IconImageSource = "ico_qr_on.png";
			qrPage.Title = this.menuLabels.QrText.ToUpper();
			ContentPage supportPage = new ContentPage { Content = new SupportPage() };
			supportPage.IconImageSource = "ico_prd_on.png";
			supportPage.Title = this.menuLabels.SupText.ToUpper();

			Children.Add(qrPage);
			Children.Add(supportPage);
		}
	}
}
