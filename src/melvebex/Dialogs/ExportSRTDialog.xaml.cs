/*
 * Runs an SRT subtitle export when the window loads. It first sends an analytics event without
 * waiting for it, then renders all blocks through the task pane. Next it posts an export request
 * and polls the returned task's status until the export completes, the export fails, or a status
 * call returns non-OK. A completed export's download link is stored in DownloadUrl for the caller
 * to read after the dialog closes. Each handled outcome shows a message, pauses two seconds and
 * closes with a DialogResult that reflects success.
 */
using Soldevik;
using Serilog;
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
namespace melvebex.Dialogs
{
    /// <summary>
    /// Interaction logic for ExportSRTDialog.xaml
    /// </summary>
    public partial class ExportSRTDialog : Window
    {
        /// <summary>
        /// Assigned only when polling reports COMPLETED; otherwise it keeps its previous value.
        /// </summary>
        public string DownloadUrl { get; set; }

        public ExportSRTDialog()
        {
            InitializeComponent();
            Soldevik.Globals.LOG_FUNCTION("ExportSRTDialog");
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Soldevik.Globals.LOG_FUNCTION("Window_Loaded");
            string jsonString;
            MixPanelHelper mixPanelHelper = new MixPanelHelper();
            MixPanelRequest mixPanelRequest = mixPanelHelper.CreateEventForExportSRT();
            // Web defaults use camelCase names when serializing and case-insensitive matching when
            // deserializing, so the same options fit both the request bodies and the status
            // parsing.
            JsonSerializerOptions options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            jsonString = JsonSerializer.Serialize(mixPanelRequest, options);
            // A separate local is captured so that reassigning jsonString later cannot change what
            // the background post sends.
            string mixPanelJson = jsonString;
            // The lambda does not await the call, so loading goes on at once without waiting for
            // the post.
            _ = Task.Run(() => { APIHelper.PostMixPanelEventsAsync(mixPanelJson); });

            // Stays true on the path where the export response is OK but has no string taskId.
            bool status = true;
            bool rendered = await CurrentContext.Get().TaskPaneControl.RenderAllBlocks();
            if (rendered == false)
            {
                TextBlockStatus.Text = "Render failed!";
                Log.Warning("Render failed! There are issues in few sub blocks");
                status = false;
                // Leaves the message visible briefly before the window closes.
                await Task.Delay(2000);
                WindowClose(status);
                return;
            }

            var requestBody = new
            {
                modelType = "SINGLE_SRT",
                isDownloadLimitReached = false,
                customPronunciations = false,
                scope = "PROJECT",
                fileExportResolution = "BLOCK"
            };

            jsonString = JsonSerializer.Serialize(requestBody,options);
            HttpResponse response = await APIHelper.ExportTranscriptionFileAsync(jsonString);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                using var jsonDocument = JsonDocument.Parse(response.Content);
                JsonElement jsonElement = jsonDocument.RootElement;
                if (jsonElement.TryGetProperty("taskId", out var propertyTaskId) && propertyTaskId.ValueKind == JsonValueKind.String)
                {
                    string taskId = propertyTaskId.GetString();
                    DownloadProjectStatusResponse downloadProjectStatusResponse = null;

                    // Polls back to back for as long as each status call returns OK.
                    do
                    {
                        response = await APIHelper.ExportTextFileStatusAsync(taskId);
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // Parsing runs off the UI thread; the await resumes on the UI thread,
                            // so TextBlockStatus can be updated afterwards.
                            downloadProjectStatusResponse = await Task.Run(()=> { return JsonSerializer.Deserialize<DownloadProjectStatusResponse>(response.Content, options); });
                            if (downloadProjectStatusResponse.exportStatus == GenericStatus.COMPLETED)
                            {
                                TextBlockStatus.Text = "Export completed! Downloading file...";

                                Log.Verbose(downloadProjectStatusResponse.DownloadUrl);
                                DownloadUrl = downloadProjectStatusResponse.DownloadUrl;
                                status = true;
                                break;
                            }
                        }
                        // The null-conditional covers a first status call that is not OK, where
                        // nothing has been parsed yet. For example, a 500 on the first poll leaves
                        // this null, the loop ends, and the check below reports it.
                        if (downloadProjectStatusResponse?.exportStatus == GenericStatus.FAILED)
                        {
                            TextBlockStatus.Text = "Export failed!";
                            Log.Warning("export failed");
                            status = false;
                            break;
                            // show label of failure & then close the dialog with fail status
                        }
                    } while (response.StatusCode == HttpStatusCode.OK);
                    // Breaks on COMPLETED or FAILED leave the response OK, so this fires only when
                    // the loop ended on a failed status call.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        TextBlockStatus.Text = "Request failed! Please try again";
                        status = false;
                        Log.Warning($"ExportTextFileStatusAsync failed with error = {response.StatusCode}");
                        // show label of failure & then close the dialog with fail status

                    }
                }
            }
            else 
            {
                TextBlockStatus.Text = "Request failed! Please try again";
                Log.Warning($"ExportTranscriptionFileAsync failed with error = {response.StatusCode}");
                status = false;
                // show label of failure & then close the dialog with fail status
            }
            await Task.Delay(2000);
            WindowClose(status);
        }
        /// <summary>
        /// Sets DialogResult on the hosting window so that ShowDialog returns status to the caller;
        /// WPF allows this only on a window that was opened with ShowDialog.
        /// </summary>
        private void WindowClose(bool status)
        {
            Window wnd = Window.GetWindow(this);
            if (wnd !=null)
            {
                wnd.DialogResult = status;
                wnd.Close();
            }
        }
    }
}
