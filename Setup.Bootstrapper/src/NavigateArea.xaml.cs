/*
 * A navigation bar for installer pages. For four buttons (Back, Next, Cancel and StartInstall) it
 * exposes content, enabled state, visibility and command as dependency properties, so a page can
 * set or bind them. It shows a UAC shield icon beside StartInstall when UAC is on and the icon can
 * be loaded. Its hyperlink handlers open link targets in a separate process.
 */
namespace Setup.Bootstrapper 
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Diagnostics;
    using System.Windows.Navigation;

    /// <summary>
    /// Interaction logic for NavigateArea.xaml
    /// </summary>
    public partial class NavigateArea : UserControl
    {
        public NavigateArea()
        {
            InitializeComponent();
            // Both lines evaluate the same two checks. The shield image is cached after its first
            // successful load, but IsUacEnabled reads the registry on each call. If either check
            // fails, the icon is collapsed and its Source is set to null.
            btnIconStartInstall.Visibility = UacHelper.UacHelper.IsUacEnabled() && (UacHelper.UacHelper.ShieldBitmapSource != null) ? Visibility.Visible : Visibility.Collapsed;
            btnIconStartInstall.Source = UacHelper.UacHelper.IsUacEnabled() && (UacHelper.UacHelper.ShieldBitmapSource != null) ? UacHelper.UacHelper.ShieldBitmapSource : null;
        }

        /// <summary>
        /// Only the Content properties get metadata, with an empty-string default. The IsEnabled,
        /// Visibility and Command properties have no metadata, so they fall back to the type
        /// defaults: false, Visible and null.
        /// </summary>
        public static readonly DependencyProperty ButtonBackContentProperty = DependencyProperty.Register("ButtonBackContent", typeof(String), typeof(NavigateArea), new PropertyMetadata(""));
        public string ButtonBackContent
        {
            get { return (String)GetValue(ButtonBackContentProperty); }
            set { SetValue(ButtonBackContentProperty, value); }
        }

        /// <summary>
        /// Reads false until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty ButtonBackIsEnabledProperty = DependencyProperty.Register("ButtonBackIsEnabled", typeof(Boolean), typeof(NavigateArea));
        public bool ButtonBackIsEnabled
        {
            get { return (bool)GetValue(ButtonBackIsEnabledProperty); }
            set { SetValue(ButtonBackIsEnabledProperty, value); }
        }

        /// <summary>
        /// Defaults to Visible, the first value of the Visibility enum.
        /// </summary>
        public static readonly DependencyProperty ButtonBackVisibilityProperty = DependencyProperty.Register("ButtonBackVisibility", typeof(Visibility), typeof(NavigateArea));
        public Visibility ButtonBackVisibility
        {
            get { return (Visibility)GetValue(ButtonBackVisibilityProperty); }
            set { SetValue(ButtonBackVisibilityProperty, value); }
        }

        /// <summary>
        /// Stays null until a command is assigned or bound.
        /// </summary>
        public static readonly DependencyProperty ButtonBackCommandProperty = DependencyProperty.Register("ButtonBackCommand", typeof(ICommand), typeof(NavigateArea));
        public ICommand ButtonBackCommand
        {
            get { return (ICommand)GetValue(ButtonBackCommandProperty); }
            set { SetValue(ButtonBackCommandProperty, value); }
        }

        public static readonly DependencyProperty ButtonNextContentProperty = DependencyProperty.Register("ButtonNextContent", typeof(String), typeof(NavigateArea), new PropertyMetadata(""));
        public string ButtonNextContent
        {
            get { return (String)GetValue(ButtonNextContentProperty); }
            set { SetValue(ButtonNextContentProperty, value); }
        }

        /// <summary>
        /// Like the Back group, Next has an empty-string content default and no explicit default
        /// for the rest, so this reads false until it is set.
        /// </summary>
        public static readonly DependencyProperty ButtonNextIsEnabledProperty = DependencyProperty.Register("ButtonNextIsEnabled", typeof(Boolean), typeof(NavigateArea));
        public bool ButtonNextIsEnabled
        {
            get { return (bool)GetValue(ButtonNextIsEnabledProperty); }
            set { SetValue(ButtonNextIsEnabledProperty, value); }
        }

        public static readonly DependencyProperty ButtonNextVisibilityProperty = DependencyProperty.Register("ButtonNextVisibility", typeof(Visibility), typeof(NavigateArea));
        public Visibility ButtonNextVisibility
        {
            get { return (Visibility)GetValue(ButtonNextVisibilityProperty); }
            set { SetValue(ButtonNextVisibilityProperty, value); }
        }
 
        public static readonly DependencyProperty ButtonNextCommandProperty = DependencyProperty.Register("ButtonNextCommand", typeof(ICommand), typeof(NavigateArea));
        public ICommand ButtonNextCommand
        {
            get { return (ICommand)GetValue(ButtonNextCommandProperty); }
            set { SetValue(ButtonNextCommandProperty, value); }
        }

        /// <summary>
        /// The Cancel properties follow the same pattern: empty-string content, false enabled
        /// state, Visible and a null command until assigned.
        /// </summary>
        public static readonly DependencyProperty ButtonCancelContentProperty = DependencyProperty.Register("ButtonCancelContent", typeof(String), typeof(NavigateArea), new PropertyMetadata(""));
        public string ButtonCancelContent
        {
            get { return (String)GetValue(ButtonCancelContentProperty); }
            set { SetValue(ButtonCancelContentProperty, value); }
        }

        public static readonly DependencyProperty ButtonCancelIsEnabledProperty = DependencyProperty.Register("ButtonCancelIsEnabled", typeof(Boolean), typeof(NavigateArea));
        public bool ButtonCancelIsEnabled
        {
            get { return (bool)GetValue(ButtonCancelIsEnabledProperty); }
            set { SetValue(ButtonCancelIsEnabledProperty, value); }
        }

        public static readonly DependencyProperty ButtonCancelVisibilityProperty = DependencyProperty.Register("ButtonCancelVisibility", typeof(Visibility), typeof(NavigateArea));
        public Visibility ButtonCancelVisibility
        {
            get { return (Visibility)GetValue(ButtonCancelVisibilityProperty); }
            set { SetValue(ButtonCancelVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ButtonCancelCommandProperty = DependencyProperty.Register("ButtonCancelCommand", typeof(ICommand), typeof(NavigateArea));
        public ICommand ButtonCancelCommand
        {
            get { return (ICommand)GetValue(ButtonCancelCommandProperty); }
            set { SetValue(ButtonCancelCommandProperty, value); }
        }
        
        /// <summary>
        /// The StartInstall properties cover the button only; the shield icon beside it is
        /// controlled separately through ButtonStartInstallIconVisibility.
        /// </summary>
        public static readonly DependencyProperty ButtonStartInstallContentProperty = DependencyProperty.Register("ButtonStartInstallContent", typeof(String), typeof(NavigateArea), new PropertyMetadata(""));
        public string ButtonStartInstallContent
        {
            get { return (String)GetValue(ButtonStartInstallContentProperty); }
            set { SetValue(ButtonStartInstallContentProperty, value); }
        }

        public static readonly DependencyProperty ButtonStartInstallIsEnabledProperty = DependencyProperty.Register("ButtonStartInstallIsEnabled", typeof(Boolean), typeof(NavigateArea));
        public bool ButtonStartInstallIsEnabled
        {
            get { return (bool)GetValue(ButtonStartInstallIsEnabledProperty); }
            set { SetValue(ButtonStartInstallIsEnabledProperty, value); }
        }

        public static readonly DependencyProperty ButtonStartInstallVisibilityProperty = DependencyProperty.Register("ButtonStartInstallVisibility", typeof(Visibility), typeof(NavigateArea));
        public Visibility ButtonStartInstallVisibility
        {
            get { return (Visibility)GetValue(ButtonStartInstallVisibilityProperty); }
            set { SetValue(ButtonStartInstallVisibilityProperty, value); }
        }
        
        /// <summary>
        /// A null command by default, so the button has nothing to run until one is bound.
        /// </summary>
        public static readonly DependencyProperty ButtonStartInstallCommandProperty = DependencyProperty.Register("ButtonStartInstallCommand", typeof(ICommand), typeof(NavigateArea));
        public ICommand ButtonStartInstallCommand
        {
            get { return (ICommand)GetValue(ButtonStartInstallCommandProperty); }
            set { SetValue(ButtonStartInstallCommandProperty, value); }
        }

        /// <summary>
        /// This is a plain CLR property, not a dependency property. It reads and writes the icon's
        /// Visibility directly, cannot be a binding target, and can override the choice made in the
        /// constructor.
        /// </summary>
        public Visibility ButtonStartInstallIconVisibility { get { return btnIconStartInstall.Visibility; } set { btnIconStartInstall.Visibility = value; } }

        /// <summary>
        /// Starts a process from the link's absolute URI. Handled is set only when the start
        /// succeeds. Any exception is swallowed, leaving the event unhandled and showing no error.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch { }

        }

        private void HyperlinkLocalPath_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
                e.Handled = true;
            }
            catch { }
        }

    }
}
