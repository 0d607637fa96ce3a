using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalvato.Page
{
	/// <summary>
	/// Page that hides the default back button and signals the native layer, through
	/// CallToNativeMethod, when to show its own.
	/// </summary>
	public class BackableContentPage : ContentPage
	{
		public event EventHandler CallToNativeMethod;

		/// <summary>
		/// True from OnAppearing to OnDisappearing.
		/// </summary>
		bool appeared;

		protected override void OnAppearing()
		{
			appeared = true;
			NavigationPage.SetHasBackButton(this, false);
			base.OnAppearing();
			AddBackButton();
		}

		protected override void OnDisappearing()
		{
			appeared = false;
			base.OnDisappearing();
			RaiseCallToNativeMethod(false);
		}


		public async void RaiseCallToNativeMethod(Boolean active)
		{
			// The state is carried as NewValue 1.0 or 0.0. OldValue is always 0.0.
			var value = active ? 1.0: 0.0;

			if(CallToNativeMethod != null)
			{
				CallToNativeMethod.Invoke(this, new ValueChangedEventArgs(0.0, value));
			}
		}

		public async void AddBackButton()
		{
			// The delay lets the page finish appearing before the native side is signalled.
			// Sending false and then true makes the native layer see an off-to-on change even if
			// it was already on. A page that has disappeared meanwhile sends nothing.
			await Task.Delay(500);
			if (!appeared) return;
			RaiseCallToNativeMethod(false);
			RaiseCallToNativeMethod(true);

		}
	}
}
