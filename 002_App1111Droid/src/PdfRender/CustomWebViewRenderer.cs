/*
 * A custom WebView renderer that, when attached to a CustomWebView, downloads a PDF from the
 * server's getPtPDF endpoint to external storage and shows it in the bundled pdf.js viewer. A
 * loading dialog stays up for a one-second pause plus the download. Any failure along the way,
 * including one in the base renderer, is reported with a single alert.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.OS;
using Android.Webkit;
using App1111.Client;
using App1111.Controllers;
using App1111.Droid.PdfRender;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Environment = Android.OS.Environment;

[assembly: ExportRenderer(typeof(CustomWebView), typeof(CustomWebViewRenderer))]
namespace App1111.Droid.PdfRender
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        protected override async void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            try
            {
                base.OnElementChanged(e);

                using (var dialog = UserDialogs.Instance.Loading("Mise à jour..."))
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));

                    // When the renderer is detached, NewElement is null, so only the one-second
                    // dialog runs.
                    if (e.NewElement != null)
                    {
                        var targetPath = Environment.ExternalStorageDirectory.Path + "/FitnessProgSolmeNo.pdf";
                        using (var client = new WebClient())
                        {
                            client.QueryString.Add("authString", App1111.Helpers.Helpers.GetAuthString());
                            // The download is awaited without blocking the UI thread, and the
                            // viewer is only loaded once the whole PDF is written.
                            await client.DownloadFileTaskAsync(DataController.ServerUrl + "getPtPDF", targetPath);
                        }

                        var customWebView = Element as CustomWebView;

                        Control.Settings.AllowUniversalAccessFromFileURLs = false;
                        Control.Settings.AllowFileAccess = true;
                        // The viewer page is itself a file URL, so it needs file-URL access to
                        // read the downloaded PDF.
                        Control.Settings.AllowFileAccessFromFileURLs = true;
                        Control.Settings.AllowContentAccess = true;
                        var url = String.Format("file:///android_asset/pdfjs/web/viewer.html?file={0}", String.Format("file:///{0}", WebUtility.UrlEncode(targetPath)));

						Control.LoadUrl(url);
                    }
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Impossible de charger le programme, veuillez réessayer plus tard");
            }
        }
    }
}
