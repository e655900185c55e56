/*
 * Shows one content item as HTML in a web view, with in-page search, reading styles, version
 * switching, bookmarking, sharing and purchase actions. Assigning EContent sets the
 * BindingContext; when that changes, the handler runs FetchContent on a background task.
 * FetchContent refreshes the models, gets an HTML stream from a ContentProcessor, loads it into
 * the web view on the main thread, fills the version button and logs the access. Link taps in the
 * page are cancelled and routed through GoToUrl, which opens a list page or a new page, or fills
 * this page. The static Show overloads refresh a content item and push a new page for it.
 */
using Newtonsoft.Json;
using QRModels.ViewModels;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using ObvoRio.ViewModels.Processors;
using Serilog;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityContent : ContentPageBase
    {
        private IContent _EContent;
        private CustomControls.FabButton fabButton;
        /// <summary>
        /// Assigning EContent is how content gets loaded: the new BindingContext raises
        /// BindingContextChanged, which starts FetchContent. The version button relies on this by
        /// assigning the chosen version.
        /// </summary>
        public IContent EContent { get => _EContent; set {
                _EContent = value;
                BindingContext = value;
            }
        }

        /// <summary>
        /// Set from the content's HasVersions when the page is built by Show or filled by GoToUrl.
        /// </summary>
        public bool ShowVersion { get; set; }

        /// <summary>
        /// Replaced in the constructor by the persisted options. The style callbacks change this
        /// same instance and persist it, and it is passed to each ContentProcessor, so later
        /// fetches use the current style.
        /// </summary>
        private ContentStyleOptions options = new ContentStyleOptions();
        /// <summary>
        /// Passed to GetStream in FetchContent. It defaults to Fetch, and pages opened from the
        /// list built in GoToUrl receive the action given there.
        /// </summary>
        private ContentAction _action;

        public EntityContent(bool showVersion = false, ContentAction action = ContentAction.Fetch, bool useModals = false)
        {
            InitializeComponent();
            _action = action;
            // Every link tap inside the page goes through ContentView_Navigating.
            contentView.Navigating += ContentView_Navigating;
            contentView.Navigated += ContentView_Navigated;
            ShowVersion = showVersion;
            options = QR.Instance.Plugins.GetContentStyleOptions();

            // Stays hidden until FetchContent finds more than one version. Picking a
            // RuleInfoViewModel reassigns EContent, which reloads the page, and FetchContent's
            // finally clears the busy state set here.
            fabButton = new CustomControls.FabButton()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(5),
                IsVisible = false,
                OnItemSelected = (o) =>
                {
                    SetBusy(true);
                    if(o is RuleInfoViewModel versionContent)
                        EContent = versionContent;
                }
            };
            grid.Children.Add(fabButton);
            this.searchBar.TextChanged += SearchBar_TextChanged;
            styles.OnClose = new Action(() =>
            {
                popup.IsOpen = false;
            });

            // Each style callback applies the change through a JavaScript function in the loaded
            // page, then stores the value in options and persists it.
            styles.OnFontSizeChanged = new Action<string>(async (string fontClass) =>
            {
                await contentView.EvaluateJavaScriptAsync($"setFontSize('{fontClass}')");
                options.fontSize = fontClass;
                QR.Instance.Plugins.PersistContentStyleOptions(options);
            });

            styles.OnStyleSelected = new Action<string>(async (string style) =>
            {
                // The style is lowercased for the script call and for the stored value, so the
                // persisted value matches what the page received.
                await contentView.EvaluateJavaScriptAsync($"setFontClass('{style.ToLower()}')");
                options.styleClass = style.ToLower();
                QR.Instance.Plugins.PersistContentStyleOptions(options);
            });

            styles.OnColorSelected = new Action<string>(async (string colorClass) =>
            {
                await contentView.EvaluateJavaScriptAsync($"setColorClass('{colorClass}')");
                options.colorClass = colorClass;
                QR.Instance.Plugins.PersistContentStyleOptions(options);
            });

            this.BindingContextChanged += EntityContent_BindingContextChanged;
        }

        private void ContentView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            QR.Instance.Logger.Info($"Navigated to {e.Url}");
        }

        /// <summary>
        /// Returns early when EContent is null. The busy flags on the page and on the content are
        /// cleared in FetchContent's finally. Task.Run moves the fetch off the UI thread, so
        /// FetchContent marshals its UI updates back with MainThread.
        /// </summary>
        private async void EntityContent_BindingContextChanged(object sender, EventArgs e)
        {
            if (EContent == null)
                return;
            SetBusy(true);
            EContent.IsBusy = true;
            await System.Threading.Tasks.Task.Run(async () =>
            {
                await FetchContent();
            });
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // JsonConvert.SerializeObject produces a quoted, escaped JavaScript string literal, so
            // quotes in the search text cannot break the script. Null becomes "", and typing abc
            // calls findText("abc").
            await contentView.EvaluateJavaScriptAsync($"findText({JsonConvert.SerializeObject(e.NewTextValue ?? string.Empty)})");
        }

        /// <summary>
        /// Refreshes the models in the background, then builds and pushes the page on the main
        /// thread. Setting EContent on the new page starts its own fetch, which calls RefreshModels
        /// again. Any failure is logged and shown as an alert, and IsBusy is reset in the finally
        /// block.
        /// </summary>
        public static async System.Threading.Tasks.Task Show(IContent content)
        {
            try
            {
                QR.Instance.Logger.Debug("Showing Content - " + content.ShortTitle);
                content.IsBusy = true;
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    await content.RefreshModels();
                });

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    var page = new EntityContent(content.HasVersions)
                    {
                        EContent = content
                    };
                    await Shell.Current.Navigation.PushAsync(page);
                });
            }
            catch(Exception exe)
            {
                QR.Instance.Logger.Error(exe.ToString());
                QR.Instance.Alert.Error("Error", exe.Message);
            }
            finally
            {
                content.IsBusy = false;
            }
        }

        /// <summary>
        /// Uses the HTML stream format and shows only the first result. An empty result does
        /// nothing. Errors here are alerted but not logged, and Show(IContent) handles its own
        /// errors.
        /// </summary>
        public static async System.Threading.Tasks.Task Show(string url)
        {
            try
            {
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    var contentProcessor = new ContentProcessor(StreamFormat.HTML);
                    var contents = await contentProcessor.GetContent(new Uri(url));
                    if (contents.Count > 0)
                    {
                        await Show(contents.First());
                    }
                });
            }
            catch(Exception exe)
            {
                QR.Instance.Alert.Error("Error", exe.Message);
            }
        }

        public async System.Threading.Tasks.Task<bool> GoToUrl(string url, ContentAction action = ContentAction.Fetch)
        {
            if (url.StartsWith("file:///"))
                return false;
            try
            {
                QR.Instance.Logger.Info($"GoToUrl - {url}, {action}");
                var contentProcessor = new ContentProcessor(StreamFormat.CONTENT, options);
                // UriKind.Absolute makes a relative URL throw, which the catch below turns into
                // the toast.
                var contents = await contentProcessor.GetContent(new Uri(url, UriKind.Absolute));
                if (contents != null && contents.Any())
                {
                    if (contents.Count > 1)
                    {
                        // Items that are not OMInfoViewModel become null entries, and the
                        // selection handler skips null.
                        var page = new OMStaticListPage(contents.Select(c => c as OMInfoViewModel).ToList())
                        {
                            OnEntitySelected = async o =>
                            {
                                if (o is not null)
                                {
                                    var c = o as IContent;
                                    // Each selected item opens its own page with the action that
                                    // was passed to GoToUrl.
                                    var page = new EntityContent(c.HasVersions, action)
                                    {
                                        EContent = c
                                    };
                                    await Shell.Current.Navigation.PushAsync(page);
                                }
                            }
                        };

                        await Shell.Current.Navigation.PushAsync(page, true);
                    }
                    else
                    {
                        var content = contents.First();
                        // If this page already shows content, the result opens in a new page
                        // through Show, which always uses the Fetch action.
                        if (EContent != null)
                        {
                            await Show(content);
                            return true;
                        }
                        else
                        {
                            // This page is still empty, so it is filled in place, and the EContent
                            // assignment starts the fetch.
                            ShowVersion = content.HasVersions;
                            EContent = content;
                        }
                    }
                    return true;
                }
                else
                {
                    QR.Instance.Plugins.Alert.LongToast("Information", $"Content not available");
                }
            }
            catch (Exception)
            {
                QR.Instance.Plugins.Alert.LongToast("Information", $"Content not available");
            }
            return false;
        }
        
        private async void ContentView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            e.Cancel = true;
            SetBusy(true);
            await GoToUrl(e.Url, ContentAction.GoIToX);
            SetBusy(false);
        }

        
        private async System.Threading.Tasks.Task FetchContent()
        {
            // Holds a ContentException so the error view is built after the catch blocks, where it
            // can await the main-thread call.
            Exception handledException = null;
            try
            {
                try
                {
                    await EContent.RefreshModels();
                    var contentProcessor = new ContentProcessor(StreamFormat.CONTENT, options);
                    // The stream reflects the current style options and the page's action.
                    Stream htmlStream = await contentProcessor.GetStream(EContent, _action);
                    try
                    {
                        var wvs = new HtmlWebViewSource();
                        using (StreamReader sr = new StreamReader(htmlStream))
                        {
                            wvs.Html = await sr.ReadToEndAsync();
                            // The caller runs inside Task.Run, so the web view and button changes
                            // must be made on the main thread.
                            await MainThread.InvokeOnMainThreadAsync(async ()=>
                            {
                                contentView.Source = wvs;
                                if(EContent is RuleInfoViewModel rivm)
                                {
                                    if (fabButton != null)
                                    {
                                        // Hidden first so versions from earlier content do not
                                        // stay visible. Versions 3, 2 and 1 give three items,
                                        // newest first, and show the button. A single version
                                        // keeps it hidden.
                                        fabButton.IsVisible = false;
                                        var versions = await rivm.GetVersions();
                                        
                                        var items = versions.OrderByDescending(v => v.Version).Select(v => v as object).ToList();

                                        fabButton.Items = items;
                                        if (items?.Count > 1)
                                            fabButton.IsVisible = true;
                                    }
                                    await rivm.RefreshGIDs();
                                }
                                
                            });
                            // The view count and the access log are updated only after the HTML
                            // has loaded. Exceptions from them go to the general catch.
                            EContent.ViewCount++;
                            await QR.Instance.LogFeatureAccess($"{EContent.Entity} Access", new FeatureContext()
                            {
                                ID = EContent.PID,
                                Title = EContent.ShortTitle,
                                SubjectName = EContent.Subject,
                                Entity = EContent.Entity.ToString(),
                                CurrentPlan = SubscriptionManager.Instance.Scheme.ToString()
                            });
                        }
                    }
                    finally
                    {
                        // Runs even when reading or loading fails, so the stream is always
                        // released.
                        if (htmlStream is not null)
                        {
                            await htmlStream.DisposeAsync();
                        }
                    }
                }
                catch(ContentException ce)
                {
                    handledException = ce;
                }
                catch (Exception exe)
                {
                    // Other failures are logged and alerted, but the page keeps whatever it showed
                    // before. Alert is null-checked here.
                    QR.Instance.Logger.Error(exe, exe.Message);
                    QR.Instance.Plugins.Alert?.Error("Error", exe.Message);
                }

                if(handledException != null)
                {
                    var ce = handledException as ContentException;
                    QR.Instance.Logger.Error(ce, ce.Message);

                    // Replaces the page with the error message: the web view, search and version
                    // areas are hidden and the message container is shown.
                    await MainThread.InvokeOnMainThreadAsync(()=>
                    {
                        contentView.Source = new HtmlWebViewSource() { Html = $"<div style='font-size:1.5em; font-style:italic;color:red; margin:0 auto;vertical-align:middle;text-align:center'>{ce.Message}</div>" };
                        contentView.IsVisible = false;
                        messageContainer.IsVisible = true;
                        versionContainer.IsVisible = false;
                        contentViewGroup.IsVisible = false;
                        message.Text = ce.Message;
                        search.IsVisible = false;
                    });
                }
            }
            finally
            {
                // Clears the busy flags even after an error, matching the ones set in
                // EntityContent_BindingContextChanged.
                EContent.IsBusy = false;
                SetBusy(false);
            }
        }

        /// <summary>
        /// The sheet's choices depend on state: the bookmark label follows IsBookmarked, download
        /// needs CanDownload, and share needs a non-empty ShareUrl. Both bookmark choices call the
        /// same Bookmark method. Cancel matches none of the branches.
        /// </summary>
        private async void btnSettingsClicked(object sender, EventArgs e)
        {
            var bookMarkText = EContent.IsBookmarked() ? "Remove Bookmark" : "Bookmark";
            List<string> buttons = new List<string>();
            buttons.Add(bookMarkText);
            
            if(EContent.CanDownload)
                buttons.Add("Request Download");

            buttons.Add("Change Style");
            if (!string.IsNullOrEmpty(EContent.ShareUrl))
            {
                buttons.Add("Share");
            }

            var action = await DisplayActionSheet("Content Actions", "Cancel", null, buttons.ToArray());
            if(action == "Bookmark")
            {
                await EContent.Bookmark();
            }
            if(action == "Remove Bookmark")
            {
                await EContent.Bookmark();
            }
            if(action == "Request Download")
            {
                EContent.RequestDownloadCommand.Execute(null);
            }
            if(action == "Change Style")
            {
                ChangeStyle();
            }
            if(action == "Share")
            {
                await ShareContent();
            }
        }

        private void ChangeStyle()
        {
            popup.IsOpen = true;
        }

        /// <summary>
        /// Share Link opens ShareUrl in the system browser. Share PDF fetches a PDF stream, writes
        /// it to a fixed cache file that FileMode.Create overwrites each time, and passes that file
        /// to the share sheet.
        /// </summary>
        async Task ShareContent()
        {
            var shareAction = await DisplayActionSheet("Share Actions", "Cancel", null, "Share Link", "Share PDF");
            if (shareAction == null || shareAction == "Cancel")
            {
                return;
            }

            if (shareAction == "Share Link")
            {
                await Browser.OpenAsync(EContent.ShareUrl,
                new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredControlColor = Color.Blue,
                    PreferredToolbarColor = Color.Black
                });
            }
            else
            {
                var stream = await new ContentProcessor(StreamFormat.PDF).GetStream(EContent, ContentAction.Fetch);

                var filePath = Path.Combine(FileSystem.CacheDirectory, $"SharedFile.pdf");
                using (var fileStream = new FileStream(filePath, FileMode.Create))
                {
                    stream.CopyTo(fileStream);
                }

                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = $"Share {EContent.Entity} - {EContent.ShortTitle}",
                    File = new ShareFile(filePath)
                });
            }
        }

        private async void btnUpgrade_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new SubscriptionPage());
        }

        private void btnPayDownload_Clicked(object sender, EventArgs e)
        {
            // This button passes the content itself as the command parameter, while the settings
            // sheet passes null.
            EContent.RequestDownloadCommand.Execute(EContent);
        }

        private async void btnPurchaseAccess_Clicked(object sender, EventArgs e)
        {
            // Returns only when consumables are disabled and the content cannot be purchased;
            // either flag alone lets the purchase go on.
            if (!Plugins.GetEnvConfig().EnableIAPConsumables && !EContent.CanPurchaseAccess)
                return;
            // Choosing an option runs PurchaseAccessCommand with the choice and closes the modal.
            // Cancelling only closes it.
            var page = new ChoicePickerPage($"Purchase Access -" + EContent.Subject, EContent.IAPRefAccess, async (c) =>
            {
                EContent.PurchaseAccessCommand.Execute(c);
                await Shell.Current.Navigation.PopModalAsync();

            }, async () =>
            {
                await Shell.Current.Navigation.PopModalAsync();
            });

            await Shell.Current.Navigation.PushModalAsync(page);
        }

        private async void btnGOIDec_Clicked(object sender, EventArgs e)
        {
            // The as cast yields null when the content is not a RuleInfoViewModel.
            var gOIDecisions = new GOIDecisionsPage(EContent as RuleInfoViewModel);
            await Shell.Current.Navigation.PushAsync(gOIDecisions);
        }

        private async void btnShareClicked(object sender, EventArgs e)
        {
            await ShareContent();
        }

        private async void btnViewSources_Clicked(object sender, EventArgs e)
        {
            var gOIDecisionsPage = new SourcesPage();
            await Shell.Current.Navigation.PushModalAsync(gOIDecisionsPage);
        }
    }
}
