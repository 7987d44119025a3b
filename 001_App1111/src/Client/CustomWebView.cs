/*
 * A WebView with an extra bindable string property, Uri, which binds two-way by default and starts
 * as null. The attribute keeps all of its members from being stripped by the linker.
 */
using Xamarin.Forms;

namespace App1111.Client
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(CustomWebView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
