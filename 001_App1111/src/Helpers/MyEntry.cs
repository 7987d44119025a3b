using Xamarin.Forms;

namespace App1111.Helpers
{
    /// <summary>
    /// The sign-in page's entry; the Android head restyles every Entry.
    /// </summary>
    public class MyEntry : Entry
    {
    }
}
