/*
 * Replaces the default Entry renderer on Android so that every text entry gets the bordered
 * drawable as its background and a fixed inner padding.
 */
using Android.Content;
using Android.Support.V4.Content.Res;
using App1111;
using App1111.Droid.Helpers;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(MyAndroidEntry))]
namespace App1111.Droid.Helpers
{
    public class MyAndroidEntry : Xamarin.Forms.Platform.Android.EntryRenderer
    {
        public MyAndroidEntry(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // Padding is given as left, top, right and bottom in raw pixels, so the 50-pixel
                // left inset is not scaled by screen density.
                Control.SetPadding(50, 23, 0, 23);
                Control.SetBackground(ResourcesCompat.GetDrawable(Resources, Resource.Drawable.EntryBorder, null));
            }
        }
    }
}
