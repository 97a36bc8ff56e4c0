/*
 * Base WPF user control for application views. It takes its title and icon from app settings,
 * binds a view model as DataContext and loads that view model when the control loads. When it
 * unloads outside any window, it either caches the view or unloads the view model. Subclasses
 * configure it through InitializeView, whose property bag is applied by reflection, and reuse
 * helpers for open and save dialogs that remember the last folder per key, file reading,
 * numeric-key filtering and closing. IsCacheable, CacheKey and ViewModel are read by the unload
 * handler, so they must be set before the view leaves its window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Intel.NORLAVEX.Common.Commands;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Resources;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.ViewModels;
using Microsoft.Win32;

namespace Intel.NORLAVEX.Common.Views
{
    /// <summary>
    /// Subclasses attach their view model with SetViewModel. HideView and the cacheable unload
    /// branch both require ViewModel to be set.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ViewBase : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Defaults to empty, but the constructor always assigns it from the ApplicationTitle
        /// setting or from the fallback text.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string),
            typeof(ViewBase),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Stays null unless the ApplicationIconUrl setting holds a value.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource),
            typeof(ViewBase), new PropertyMetadata(null));

        /// <summary>
        /// The NaN default marks the size as not given; test it with double.IsNaN, since NaN never
        /// equals itself. The same holds for InitialHeight.
        /// </summary>
        public static readonly DependencyProperty InitialWidthProperty =
            DependencyProperty.Register("InitialWidth", typeof(double),
            typeof(ViewBase), new PropertyMetadata(Double.NaN));

        public static readonly DependencyProperty InitialHeightProperty =
            DependencyProperty.Register("InitialHeight", typeof(double),
            typeof(ViewBase), new PropertyMetadata(Double.NaN));
        #endregion

        #region Constructor
        /// <summary>
        /// Event handlers and CloseCommand are set up before the settings are read, so they exist
        /// even when the icon step returns early.
        /// </summary>
        public ViewBase()
        {
            Loaded += ViewBase_OnLoaded;
            Unloaded += ViewBase_OnUnloaded;

            // The can-execute predicate always returns true, so the command is always enabled and
            // runs DoClose, which by default calls HideView.
            CloseCommand = new DelegateCommand(DoClose, param => true);
            string titleProperty = ConfigurationManager.AppSettings["ApplicationTitle"];

            
            // AppSettings returns null for a missing key, so only an absent ApplicationTitle falls
            // back to the resource text; an empty value yields an empty title.
            Title = titleProperty ?? MainResources.UnknownAppTitleText;

            string iconProperty = ConfigurationManager.AppSettings["ApplicationIconUrl"];
                       
            // When IsEmpty reports the setting as empty, construction ends here and Icon keeps its
            // null default.
            if (iconProperty.IsEmpty())
                return;

            // The Uri(string) constructor accepts only absolute URIs and throws UriFormatException
            // for a relative one, which would abort construction of the view.
            BitmapImage iconUrl = new BitmapImage(new Uri(iconProperty));
            Icon = iconUrl;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Also forms part of the remembered-folder key in the file dialogs and part of the
        /// load-error message.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Convenience property to replace needing the (View)Resources collection
        /// </summary>
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// The view model this view is bound to.
        /// </summary>
        public ViewModelBase ViewModel { get; set; }

        public double InitialWidth
        {
            get { return (double)GetValue(InitialWidthProperty); }
            set { SetValue(InitialWidthProperty, value); }
        }

        public double InitialHeight
        {
            get { return (double)GetValue(InitialHeightProperty); }
            set { SetValue(InitialHeightProperty, value); }
        }

        /// <summary>
        /// Chooses the unload branch. When true, the view goes into the cache and its view model
        /// stays loaded; when false, the view model is unloaded.
        /// </summary>
        public bool IsCacheable { get; set; }

        /// <summary>
        /// True if this View was created, False if retrieved from the cache
        /// </summary>
        public bool FoundInCache { get; set; }

        /// <summary>
        /// Key under which ViewBase_OnUnloaded stores this view in CacheManager when IsCacheable is
        /// true.
        /// </summary>
        public string CacheKey { get; set; }
        #endregion

        #region Public and internal methods
        /// <summary>
        /// Closes the view's window only when the view model's TopView is a WPF Window; any other
        /// ITopView is left open. ViewModel must be non-null here.
        /// </summary>
        public void HideView()
        {
            var window = ViewModel.TopView as Window;
            if (window != null)
            {
                window.Close();
            }
        }

        public event EventHandler ViewPropertiesUpdated;

        /// <summary>
        /// Raises ViewPropertiesUpdated with the given sender, and does nothing when there are no
        /// subscribers.
        /// </summary>
        public void OnViewPropertiesUpdated(object sender, EventArgs e)
        {
            if (ViewPropertiesUpdated != null)
            {
                ViewPropertiesUpdated(sender, e);
            }
        }

        /// <summary>
        /// Use this method to set your views properties. 
        /// InitializationParameters will be passed to this View when you add it via Display.Add()
        /// </summary>
        /// <param name="propertyBag">The dictionary of parameters</param>
        public virtual void InitializeView(Dictionary<string, object> propertyBag)
        {
            SetViewProperties(propertyBag);
            // The properties are applied first, so subscribers to this event see the new values.
            OnViewPropertiesUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the view is removed from the cache.
        /// </summary>
        public virtual void RemovedFromCache()
        {
            // Passing true overrides the IsCacheable check in UnloadViewModel, so the view model
            // is unloaded even for a cacheable view.
            UnloadViewModel(true);
        }

        /// <summary>
        /// Returns the chosen path and fills data with the whole file; when the dialog is
        /// cancelled, both are null. Read errors from File.ReadAllBytes are not caught and reach
        /// the caller.
        /// </summary>
        public string GetBinaryFileContents(string caption, string filter, out byte[] data, string defaultDirectory = null)
        {
            // An out parameter must be assigned on every path, including the early return.
            data = null;
            string filename = ShowOpenFileDialog(caption, filter, defaultDirectory);
            if (filename == null)
            {
                return null;
            }

            data = File.ReadAllBytes(filename);

            return filename;
        }

        /// <summary>
        /// Builds on GetBinaryFileContents and decodes the bytes as UTF-8. Encoding.UTF8.GetString
        /// keeps a leading byte-order mark as a U+FEFF character.
        /// </summary>
        public string GetTextFileContents(string caption, string filter, out string data, string defaultDirectory = null)
        {
            data = null;
            byte[] fileContents;
            string filename = GetBinaryFileContents(caption, filter, out fileContents, defaultDirectory);
            // fileContents is null only when the dialog was cancelled, and in that case data stays
            // null.
            if (fileContents != null)
            {
                data = Encoding.UTF8.GetString(fileContents);
            }

            return filename;
        }

        /// <summary>
        /// Remembers the folder of the last chosen file under a per-key user setting. Without
        /// userSettingKey, the key joins Title and caption; for example, Title "Editor" and caption
        /// "Open" give "Editor-Open".
        /// </summary>
        public string ShowOpenFileDialog(string caption, string filter, string defaultDirectory, string userSettingKey = null)
        {
            string key = userSettingKey ?? String.Format("{0}-{1}", Title, caption);
            string initialDirectory = UserSettings.GetValue(key);

            // The remembered folder wins, and defaultDirectory is used only when nothing usable
            // was stored.
            initialDirectory = initialDirectory.IsEmpty() ? defaultDirectory : initialDirectory;

            var openFileDialog = new OpenFileDialog
            {
                Title = caption,
                Filter = filter,
                InitialDirectory = initialDirectory,
            };

            bool? dialogResult = openFileDialog.ShowDialog();
            // ShowDialog returns null or false when the user cancels; the method then returns null
            // without updating the setting.
            if (dialogResult == null || !dialogResult.Value)
            {
                return null;
            }

            // Stores only the folder, so the next dialog with this key opens there.
            UserSettings.SetValue(key, Path.GetDirectoryName(openFileDialog.FileName));
            return openFileDialog.FileName;
        }

        public string ShowSaveFileDialog(string caption, string filter, string defaultDirectory, string defaultFilename = null, string userSettingKey = null)
        {
            // Uses the same key scheme as ShowOpenFileDialog, so an open dialog and a save dialog
            // with the same Title and caption share one remembered folder.
            string key = userSettingKey ?? String.Format("{0}-{1}", Title, caption);

            string initialDirectory = UserSettings.GetValue(key);

            initialDirectory = initialDirectory.IsEmpty() ? defaultDirectory : initialDirectory;

            var saveFileDialog = new SaveFileDialog
            {
                Title = caption,
                Filter = filter,
                InitialDirectory = initialDirectory,
                FileName = defaultFilename,
            };

            bool? dialogResult = saveFileDialog.ShowDialog();
            if (dialogResult == null || !dialogResult.Value)
            {
                return null;
            }

            UserSettings.SetValue(key, Path.GetDirectoryName(saveFileDialog.FileName));
            return saveFileDialog.FileName;
        }

        /// <summary>
        /// The base answer is false; subclasses override it to respond when their parent window is
        /// closing.
        /// </summary>
        public virtual bool OnParentWindowClosing()
        {
            return false;
        }

        /// <summary>
        /// Empty hook for subclasses that react to changes in the parent window's state.
        /// </summary>
        public virtual void OnParentWindowStateChanged(WindowState windowState)
        {
        }

        #endregion


        #region Virtual methods
        /// <summary>
        /// Virtual so that a subclass can add checks or cleanup around HideView; CloseCommand calls
        /// this method.
        /// </summary>
        protected virtual void DoClose(object param)
        {
            HideView();
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// The amount of time that a View is cached.
        /// </summary>
        protected TimeSpan? ViewModelCacheExpiration { get; set; }

        protected IMessageBoxService MessageBoxService
        {
            get
            {
                // Resolved from ServiceLocator on every access rather than stored.
                return ServiceLocator.Get<IMessageBoxService>();
            }
        }

        /// <summary>
        /// Sets design mode on the view model before exposing it. It then publishes the view model
        /// as ViewModel, as DataContext and as the ViewModel resource, so code, bindings and
        /// resource lookups all reach the same instance. Passing null clears all three.
        /// </summary>
        protected void SetViewModel(ViewModelBase viewModel)
        {
            if (viewModel != null)
            {
                viewModel.IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);
            }

            ViewModel = viewModel;
            DataContext = viewModel;
            //set the viewmodel resource.
            Resources["ViewModel"] = ViewModel;
        }

        //returns the window hosting this view
        public ITopView GetTopView()
        {
            // Returns null when the view is not in a window or when the window does not implement
            // ITopView.
            return Window.GetWindow(this) as ITopView;
        }

        /// <param name="propretyBag">use a Dictionary with string key because you can script it in Xaml</param>
        protected void SetViewProperties(Dictionary<string, object> propretyBag)
        {
            // A null bag is ignored.
            if (propretyBag == null)
            {
                return;
            }

            // The runtime type is used so that properties and fields declared by subclasses are
            // found.
            Type myType = GetType();
            propretyBag.Apply(bagProperty =>
            {
                // A key ending in "Property" names a public static field, inherited ones included
                // through FlattenHierarchy, and its value becomes a resource key. For example,
                // {"TitleProperty", "AppTitle"} makes Title follow the resource named AppTitle.
                if (bagProperty.Key.EndsWith("Property"))
                {
                    //attached properties are accessed differently.
                    var property = myType.GetField(bagProperty.Key, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                    if (property != null)
                    {
                        // The cast throws InvalidCastException if the named field is not a
                        // DependencyProperty.
                        var dependencyProperty = (DependencyProperty)property.GetValue(this);
                        if (dependencyProperty != null)
                        {
                            SetResourceReference(dependencyProperty, bagProperty.Value);
                        }
                    }
                }
                else
                {
                    // Any other key names a public property; keys with no matching property are
                    // skipped silently.
                    var myProperty = myType.GetProperty(bagProperty.Key);
                    if (myProperty != null)
                    {
                        // Non-string values are assigned as they are; PropertyInfo.SetValue throws
                        // ArgumentException when the type does not fit.
                        if (!(bagProperty.Value is string))
                        {
                            myProperty.SetValue(this, bagProperty.Value, null);
                        }
                        else if (myProperty.PropertyType.IsEquivalentTo(typeof(string)))
                        {
                            // A string value for a string property is assigned unchanged.
                            myProperty.SetValue(this, bagProperty.Value, null);
                        }

                        else if (myProperty.PropertyType.IsEquivalentTo(typeof(bool)))
                        {
                            // Boolean.Parse accepts "true" or "false" in any letter case and
                            // throws FormatException for anything else.
                            myProperty.SetValue(this, Boolean.Parse((string)bagProperty.Value), null);
                        }

                        else if (myProperty.PropertyType.IsEquivalentTo(typeof(long?)))
                        {
                            // Only long? properties get numeric parsing, so "42" becomes 42. A
                            // string for any other property type, including int or plain long, is
                            // skipped.
                            myProperty.SetValue(this, long.Parse((string)bagProperty.Value), null);
                        }

                    }
                }
            });
        }

        /// <summary>
        /// Non-forced unload, so a cacheable view keeps its view model loaded.
        /// </summary>
        protected virtual void UnloadViewModel()
        {
            UnloadViewModel(false);
        }

        /// <summary>
        /// Called when this view should unload it's data
        /// </summary>
        /// <param name="forceUnload">If true, the ViewModel is unloaded even when this view is cacheable.
        /// If it is false, the ViewModel is only unloaded when this view is not cacheable.
        /// </param>
        protected virtual void UnloadViewModel(bool forceUnload)
        {
            // For example, IsCacheable true with forceUnload false keeps the view model, while
            // IsCacheable false or forceUnload true unloads it. A null ViewModel is ignored.
            if (ViewModel != null && (!IsCacheable || forceUnload))
            {
                ViewModel.Unload();
            }
        }

        #endregion

        /// <summary>
        /// Relies on Key.D0 to D9 and Key.NumPad0 to NumPad9 each being contiguous in the WPF Key
        /// enum, so two range checks cover the top-row and keypad digits.
        /// </summary>
        private static bool IsNumberKey(Key inKey)
        {
            if (inKey < Key.D0 || inKey > Key.D9) {
                if (inKey < Key.NumPad0 || inKey > Key.NumPad9) {
                    return false;
                } 
            } 
            return true;
        }

        #region Event Handlers
        /// <summary>
        /// Casts sender to TextBox, so it may be attached only to TextBox key events; it applies
        /// the text on every key release.
        /// </summary>
        protected void TextBox_OnKeyUp_ApplyChanges(object sender, KeyEventArgs e)
        {
            ((TextBox)sender).ApplyChanges();
        }

        /// <summary>
        /// Allows digits plus Backspace, Delete, Left and Right. Every other key, including Tab, is
        /// marked handled, which stops further handling of that key event.
        /// </summary>
        protected void TextBox_OnAllowOnlyNumbers(object sender, KeyEventArgs e)
        {
            bool keyIsOk = IsNumberKey(e.Key) ||
                           e.Key == Key.Back ||
                           e.Key == Key.Delete ||
                           e.Key == Key.Left ||
                           e.Key == Key.Right;
            e.Handled = !keyIsOk;
        }

        /// <summary>
        /// Loads the view model each time Loaded fires while this handler is attached. Any
        /// exception is swallowed; outside the designer it is also reported in an error message
        /// box.
        /// </summary>
        private void ViewBase_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ViewModel != null)
                {
                    ViewModel.Load();
                }
            }
            catch (Exception ex)
            {
                // Title defaults to empty rather than null, so the type name is used only when
                // Title was set to null.
                var viewName = Title ?? GetType().Name;
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    MessageBoxService.ShowError(ErrorResources.DataErrorCaptionText, String.Format(ErrorResources.ErrorLoadingDataText, viewName), ex);
                                               
                }
            }
        }

        private void ViewBase_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // While the control is still attached to a window, the handler returns without
            // caching, unloading or detaching its handlers.
            if (Window.GetWindow(this) != null)
            {
                return;
            }
            if (IsCacheable)
            {
                // The message is built inside a lambda, so the string is formatted only if Logs
                // evaluates it.
                Logs.Debug(() => String.Format(LogResources.HidingCachedViewText, ViewModel != null ? ViewModel.GetType().FullName : GetType().FullName));
                // Without a ViewModelCacheExpiration, the view is cached for new TimeSpan(0, 10,
                // 0), which is 10 minutes. ViewModel is dereferenced on the next line, so a
                // cacheable view needs one.
                CacheManager.AddItemToCache(CacheKey, this, ViewModelCacheExpiration ?? new TimeSpan(0, 10, 0));
                ViewModel.IsInActiveView = false;
            }
            else
            {
                Logs.Debug(() => String.Format(LogResources.UnloadingViewText, ViewModel != null ? ViewModel.GetType().FullName : GetType().FullName));
                // Calls the virtual non-forced overload; with IsCacheable false, this unloads the
                // view model.
                UnloadViewModel();
            }

            // Both handlers are removed after the first unload outside a window. A view reused
            // later, for example from the cache, therefore no longer loads its view model or
            // caches itself on these events.
            Loaded -= ViewBase_OnLoaded;
            Unloaded -= ViewBase_OnUnloaded;
        }

      
        #endregion
    }
}
