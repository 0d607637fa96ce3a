/*
 * Hosts a master-detail shell whose menu is a MasterPageCS and whose detail is a navigation stack.
 * The starting detail depends on the "firstLaunch" property: ProductsPage when it exists,
 * CountryPage otherwise. update repeats that construction after login. changePage or a menu
 * selection swaps the detail, and each of these paths resets the flow direction on the shell, the
 * menu and the detail.
 */
using System;
using Dalvato.renrelor.web;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.Page
{
	public class MainPageCS : MasterDetailPage
	{ 
        private MasterPageCS masterPage;
		public MainPageCS(TabbedPage page)
		{
			LayoutDir = 1;

            masterPage = new MasterPageCS();
			Master = masterPage;
			MasterBehavior = MasterBehavior.Popover;
			MasterBehavior = MasterBehavior.SplitOnLandscape;

			
			if(Application.Current.Properties.ContainsKey("firstLaunch")){
				Detail = new NavigationPage(new ContentPage{Content = new ProductsPage()});
			}
			else{
				Detail = new NavigationPage(new ContentPage() { Content = new CountryPage() });
			}
            
            // The handler must be attached here and again in update, because update replaces
            // masterPage and the new list has no handler until one is added.
            masterPage.ListView.ItemSelected += OnItemSelected;
            
			FlowDirection=FlowDirection.LeftToRight;
			Master.FlowDirection = FlowDirection.LeftToRight;
			Detail.FlowDirection = FlowDirection.LeftToRight;
			
		}

		
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                Detail = new NavigationPage((ContentPage)Activator.CreateInstance(item.TargetType.GetType()));
                // Clearing the selection lets the same entry be chosen again. It also raises
                // ItemSelected once more with a null item, which the check above ignores.
                masterPage.ListView.SelectedItem = null;
                // Closes the popover menu after navigating.
                IsPresented = false;
				FlowDirection=FlowDirection.RightToLeft;	
				Master.FlowDirection = FlowDirection.LeftToRight;
				Detail.FlowDirection = FlowDirection.LeftToRight;
            }
        }

		/// <summary>
		/// Builds a fresh menu and detail from the current properties, so whatever detail
		/// navigation stack existed before is discarded.
		/// </summary>
		public void update(){
			masterPage = new MasterPageCS();
			Master = masterPage;

				if(Application.Current.Properties.ContainsKey("firstLaunch")){
					Detail = new NavigationPage(new ContentPage{Content = new ProductsPage()});
				}
				else{
					Detail = new NavigationPage(new ContentPage() { Content = new CountryPage() });
				}

            masterPage.ListView.ItemSelected += OnItemSelected;

			FlowDirection=FlowDirection.LeftToRight;
			Master.FlowDirection = FlowDirection.LeftToRight;
			Detail.FlowDirection = FlowDirection.LeftToRight;
		}
        public void changePage(ContentPage page)
        {
            Detail = new NavigationPage(page);
			FlowDirection=FlowDirection.RightToLeft;	
			Master.FlowDirection = FlowDirection.LeftToRight;
			Detail.FlowDirection = FlowDirection.LeftToRight;
        }
        public int LayoutDir { get; set; }

 
        /// <summary>
        /// Equals a DisplayAlert replacement method. Needs to be used on Multi Platform Android
        /// for Text direction issues.
        /// </summary>
        /// <returns>Task</returns>
        /// <param name="title">title of the alert</param>
        /// <param name="message">message of the alert</param>
        /// <param name="positiveActionLabel">positive action message</param> 
        public async Task DisplayAlertPopupAsync(string title, string message, string positiveActionLabel)
        {
            // Direction is forced to left-to-right only while the alert is awaited. Afterwards it
            // is set to right-to-left, whatever its value was before the call.
            FlowDirection = FlowDirection.LeftToRight;
            await DisplayAlert(title, message, positiveActionLabel);
            FlowDirection = FlowDirection.RightToLeft;
        }
	}
}
