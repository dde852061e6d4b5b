/*
 * Shows a storage device's temperature and health summary. Setting Temperature or Endurance
 * triggers a static property-changed callback, which unboxes the new value and hands it to an
 * instance handler. The handler writes text into a TextBlock declared in the XAML. Any exception
 * along the way is swallowed, so a failure leaves the previous text on screen. Temperature is
 * shown in both Celsius and Fahrenheit, while Endurance is mapped by
 * ICStorageEnduranceRule.ToLevel to a health level and then to a resource string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GBT_Comm_Fun;
using Gigabyte.IC.Data;
using Gigabyte.IC.Data.Storage;
using MB.CPNT.Internal.Utilities;
using Microsoft.Win32;

namespace MB.CPNT.Internal.Storage
{
    /// <summary>
    /// StorageStatusPanel.xaml 的交互逻辑
    /// </summary>
    public partial class StorageStatusPanel : UserControl
    {
        #region Fields
        /// <summary>
        /// The callback fires only when the value changes, so setting 0.0 first leaves the
        /// TextBlock with its XAML text.
        /// </summary>
        public static readonly DependencyProperty TemperatureProperty = DependencyProperty.Register("Temperature", typeof(double), typeof(StorageStatusPanel), new PropertyMetadata(0.0, OnTemperaturePropertyChanged));
        /// <summary>
        /// Starts Collapsed, and no code here changes it; the host has to set it.
        /// </summary>
        public static readonly DependencyProperty TemperatureVisibilityProperty = DependencyProperty.Register("TemperatureVisibility", typeof(Visibility), typeof(StorageStatusPanel), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// The default has to be the float literal 0.0f, because WPF rejects a default whose type
        /// differs from the registered float type.
        /// </summary>
        public static readonly DependencyProperty EnduranceProperty = DependencyProperty.Register("Endurance", typeof(float), typeof(StorageStatusPanel), new PropertyMetadata(0.0f, OnEndurancePropertyChanged));
        /// <summary>
        /// Caption texts default to English and can be overridden by the host.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(StorageStatusPanel), new PropertyMetadata("STATUS"));
        public static readonly DependencyProperty HealthTitleProperty = DependencyProperty.Register("HealthTitle", typeof(string), typeof(StorageStatusPanel), new PropertyMetadata("Health"));
        public static readonly DependencyProperty TemperatureTitleProperty = DependencyProperty.Register("TemperatureTitle", typeof(string), typeof(StorageStatusPanel), new PropertyMetadata("Temperature"));
        public static readonly DependencyProperty LifeRemainingTitleProperty = DependencyProperty.Register("LifeRemainingTitle", typeof(string), typeof(StorageStatusPanel), new PropertyMetadata("ESTIMATED LIFE REMAINING"));
        #endregion

        #region Constructors
        public StorageStatusPanel()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Properties
        public double Temperature
        {
            get { return (double)this.GetValue(TemperatureProperty); }
            set { this.SetValue(TemperatureProperty, value); }
        }
        public Visibility TemperatureVisibility
        {
            get { return (Visibility)this.GetValue(TemperatureVisibilityProperty); }
            set { this.SetValue(TemperatureVisibilityProperty, value); }
        }
        public float Endurance
        {
            get { return (float)this.GetValue(EnduranceProperty); }
            set { this.SetValue(EnduranceProperty, value); }
        }
        public string Header
        {
            get { return (string)this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }
        public string HealthTitle
        {
            get { return (string)this.GetValue(HealthTitleProperty); }
            set { this.SetValue(HealthTitleProperty, value); }
        }
        public string TemperatureTitle
        {
            get { return (string)this.GetValue(TemperatureTitleProperty); }
            set { this.SetValue(TemperatureTitleProperty, value); }
        }
        public string LifeRemainingTitle
        {
            get { return (string)this.GetValue(LifeRemainingTitleProperty); }
            set { this.SetValue(LifeRemainingTitleProperty, value); }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Formats a Celsius value with its Fahrenheit equivalent on a second line. For example, 40
        /// gives 1.8 * 40 + 32 = 104, shown as 40.0°C and 104.0°F. Invariant culture keeps the
        /// decimal point a dot in every locale. Always returns true.
        /// </summary>
        private bool HandleOnTemperaturePropertyChanged(double newArgs)
        {
            bool isCompleted = true;
            string temperatureText = string.Empty;
            double temperatureInCelsius = 0;
            double temperatureInFahrenheit = 0;

            temperatureInCelsius = newArgs;

            temperatureInFahrenheit = 1.8 * temperatureInCelsius + 32;

            temperatureText = string.Format("{0}°C{1}{2}°F", temperatureInCelsius.ToString("F1", System.Globalization.CultureInfo.InvariantCulture),
                                                                     Environment.NewLine, 
                                                                     temperatureInFahrenheit.ToString("F1", System.Globalization.CultureInfo.InvariantCulture));
            this.TemperatureValueTextBlock.Text = temperatureText;

            return isCompleted;
        }
        /// <summary>
        /// Turns the endurance figure into a health label by mapping it to a level and then looking
        /// up that level's display text.
        /// </summary>
        private bool HandleOnEndurancePropertyChanged(float newArgs)
        {
            bool isCompleted = true;
            string healthString = string.Empty;
            ICStorageHealthLevels healthLevel = ICStorageHealthLevels.Good;

            #region note
            // input: Endurance
            healthLevel = ICStorageEnduranceRule.ToLevel(newArgs);

            // output: HealthLevel
            #endregion

            switch (healthLevel)
            {
                // FindResource searches this element, its ancestors and the application resources,
                // and it throws when the key is missing. That exception is swallowed by the
                // callback, so the old health text remains.
                case ICStorageHealthLevels.Good:
                    healthString = (string)this.FindResource("SSD_SUMMARY_GOOD");
                    break;
                case ICStorageHealthLevels.Caution:
                    healthString = (string)this.FindResource("SSD_SUMMARY_CAUTION");
                    break;
                case ICStorageHealthLevels.Bad:
                    healthString = (string)this.FindResource("SSD_SUMMARY_BAD");
                    break;
                // A level outside the three listed cases shows the fixed English word Good.
                default:
                    healthString = "Good";
                    break;
            }
            // An empty resource string falls back to the enum name, for example Caution.
            if (string.IsNullOrEmpty(healthString))
            {
                healthString = healthLevel.ToString();
            }

            this.HealthValueTextBlock.Text = healthString;

            return isCompleted;
        }
        #endregion

        #region UI Events
        private void StorageStatusPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // do nothing
        }
        private void StorageStatusPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            // do nothing
        }
        #endregion

        #region DependencyProperty Events
        /// <summary>
        /// The property type is fixed to double, so the unboxing matches; the try mainly guards the
        /// handler's TextBlock update.
        /// </summary>
        private static void OnTemperaturePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageStatusPanel instance = null;
            double newArgs = 0;

            instance = obj as StorageStatusPanel;

            if (instance == null)
            {
                return;
            }

            try
            {
                newArgs = (double)args.NewValue;

                instance.HandleOnTemperaturePropertyChanged(newArgs);
            }
            catch (Exception)
            {
                // do nothing
            }
        }
        /// <summary>
        /// Same pattern as the temperature callback, unboxing the float value and hiding any
        /// failure from the property system.
        /// </summary>
        private static void OnEndurancePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageStatusPanel instance = null;
            float newArgs = 0;

            instance = obj as StorageStatusPanel;

            if (instance == null)
            {
                return;
            }

            try
            {
                newArgs = (float)args.NewValue;

                instance.HandleOnEndurancePropertyChanged(newArgs);
            }
            catch (Exception)
            {
                // do nothing
            }
        }
        #endregion
    }
}
