/*
 * A platform effect, exported under the resolution group and effect name below, that paints an
 * attached native Android button in the shared green style colour and sets the background back to
 * white when the effect is detached.
 */
using System;
using App1111.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

[assembly: ResolutionGroupName("AC_EFFECT")]
[assembly: ExportEffect(typeof(App1111.Droid.Helpers.CatEffect), "CatEffect")]
namespace App1111.Droid.Helpers
{
    public class CatEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                // Other control types are left unchanged when the effect attaches.
                if (Control is Android.Widget.Button)
                {
                    Control.SetBackgroundColor(StyleResource.GalneTecGreenColor.ToAndroid());
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Cannot set property on attached control. Error: " + ex.Message);
            }
        }

        protected override void OnDetached()
        {
            Control.SetBackgroundColor(Android.Graphics.Color.White);
        }
    }
}
