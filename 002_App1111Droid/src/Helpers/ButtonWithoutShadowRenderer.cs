/*
 * Registered as the Android renderer for every Xamarin.Forms Button, it draws buttons flat by
 * clearing the native view's elevation once the base renderer has created it.
 */
using App1111.Helpers;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(Button), typeof(App1111.Droid.Helpers.ButtonWithoutShadowRenderer))]
namespace App1111.Droid.Helpers
{
    public class ButtonWithoutShadowRenderer : Xamarin.Forms.Platform.Android.ButtonRenderer
    {
        protected override void OnElementChanged(
        Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Control.Elevation = 0;
            }
        }
    }   
}
