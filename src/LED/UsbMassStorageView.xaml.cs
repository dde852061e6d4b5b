/*
 * A WPF UserControl exposing two dependency properties that can be bound from XAML: LightPattern,
 * default None, and DisplayLocation, default Dock.Top. On a change WPF calls a static callback,
 * which checks that the sender is this control type and casts the new value. The callback then
 * passes the value to the matching instance handler and discards any exception, so the set still
 * completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MB.CPNT.Internal.LED
{
    /// <summary>
    /// UsbMassStorageView.xaml 的互動邏輯
    /// </summary>
    public partial class UsbMassStorageView : UserControl
    {
        /// <summary>
        /// Light Pattern
        /// </summary>
        public static readonly DependencyProperty LightPatternProperty = DependencyProperty.Register("LightPattern",
                typeof(UsbMiscLightPatterns),
                typeof(UsbMassStorageView),
                new PropertyMetadata(UsbMiscLightPatterns.None, OnLightPatternPropertyChanged));

        /// <summary>
        /// Display Location
        /// </summary>
        public static readonly DependencyProperty DisplayLocationProperty = DependencyProperty.Register("DisplayLocation",
                typeof(Dock),
                typeof(UsbMassStorageView),
                new PropertyMetadata(Dock.Top, OnDisplayLocationPropertyChanged));


        #region Public_Property

        /// <summary>
        /// Light Pattern
        /// </summary>
        public UsbMiscLightPatterns LightPattern
        {
            get { return (UsbMiscLightPatterns)GetValue(LightPatternProperty); }
            set { SetValue(LightPatternProperty, value); }
        }

        /// <summary>
        /// Display Location
        /// </summary>
        public Dock DisplayLocation
        {
            get { return (Dock)GetValue(DisplayLocationProperty); }
            set { SetValue(DisplayLocationProperty, value); }
        }
        #endregion

        /// <summary>
        /// InitializeComponent loads the XAML part of the control and has to run before its named
        /// elements are used.
        /// </summary>
        public UsbMassStorageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Receives the already-cast pattern; WPF calls the change callback only when a new value
        /// differs from the old one, so the initial default None never reaches it.
        /// </summary>
        private void HandleOnLightPatternPropertyChanged(UsbMiscLightPatterns newLightPattern)
        {
        }

        private void HandleOnDisplayLocationPropertyChanged(Dock newDisplayLocation)
        {
        }

        private static void OnLightPatternPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UsbMassStorageView theControl = null;
            UsbMiscLightPatterns newLightPattern = UsbMiscLightPatterns.None;

            // A failed as-cast yields null, so the callback ignores any object that is not a
            // UsbMassStorageView.
            theControl = obj as UsbMassStorageView;

            if (theControl == null)
            {
                return;
            }

            try
            {
                // WPF rejects values of the wrong type at SetValue, so this cast holds; the catch
                // therefore covers exceptions from the handler, which are discarded without
                // notice.
                newLightPattern = (UsbMiscLightPatterns)args.NewValue;

               
                theControl.HandleOnLightPatternPropertyChanged(newLightPattern);
            }
            catch (Exception)
            {
               
            }
        }

        private static void OnDisplayLocationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UsbMassStorageView theControl = null;
            Dock newDisplayLocation = Dock.Top;

            theControl = obj as UsbMassStorageView;

            if (theControl == null)
            {
                return;
            }

            try
            {
                // Follows the same path as the light-pattern callback: the Dock value goes
                // straight to its handler and any exception stops here.
                newDisplayLocation = (Dock)args.NewValue;

                theControl.HandleOnDisplayLocationPropertyChanged(newDisplayLocation);
            }
            catch (Exception)
            {
            }
        }
      
    }
}
