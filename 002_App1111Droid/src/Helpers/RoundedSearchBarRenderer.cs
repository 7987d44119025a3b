/*
 * Replaces the default SearchBar renderer on Android, giving every native search view the light
 * grey bordered drawable as its background after the base renderer has created it.
 */
using Android.Content;
using Android.Support.V4.Content.Res;
using App1111.Droid.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly:ExportRenderer(typeof(SearchBar),typeof(RoundedSearchBarRenderer))]
namespace App1111.Droid.Helpers
{
    internal class RoundedSearchBarRenderer : SearchBarRenderer
    {
        public RoundedSearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            // Control is null until the base renderer has built the native view.
            if (Control != null)
            {
                Control.SetBackground(ResourcesCompat.GetDrawable(Resources, Resource.Drawable.lightgray_border, null));
            }
        }
    }
}
