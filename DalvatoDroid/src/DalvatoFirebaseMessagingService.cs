/*
 * Receives Firebase Cloud Messaging token refreshes and forwards each new token to the shared
 * Forms code through MessagingCenter.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Util;
using Firebase.Messaging;

namespace Dalvato.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class DalvatoFirebaseMessagingService : FirebaseMessagingService
    {

        readonly string TAG = "MyFirebaseIIDService";

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            Android.Util.Log.Debug(TAG, "Refreshed token: " + token);
            StoreTokenAndSendToServer(token);
        }

        void StoreTokenAndSendToServer(string token)
        {
            // Subscribers must listen for "firebaseToken" with sender type Application and a
            // string argument, or they will not receive the token.
            Xamarin.Forms.MessagingCenter.Send<Xamarin.Forms.Application, string>(Xamarin.Forms.Application.Current, "firebaseToken", token);
        }
    }
}
