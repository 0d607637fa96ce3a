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

		protected override void OnAppearing()
		{
			NavigationPage.SetHasBackButton(this, false);
			base.OnAppearing();
			AddBackButton();
		}

		protected override void OnDisappearing()
		{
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
			// it was already on.
			await Task.Delay(500);
			RaiseCallToNativeMethod(false);
			RaiseCallToNativeMethod(true);

		}
	}
}
