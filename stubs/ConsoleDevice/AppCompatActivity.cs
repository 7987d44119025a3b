// Stand-in for Android's AppCompatActivity, the base class of the first commit's SaveAndLoad_Android,
// so that file compiles here as it is. Nothing of Android runs here.
namespace Android.Support.V7.App
{
    public class AppCompatActivity
    {
    }
}
