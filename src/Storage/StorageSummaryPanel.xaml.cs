/*
 * Shows a summary of one storage drive: identity fields from Scheme, power-on hours from
 * PowerOnTime, and the visibility of the average erase count row. Each of these three dependency
 * properties has a static change callback. The callback checks that the target is a
 * StorageSummaryPanel, casts the new value and calls an instance handler that writes straight into
 * named text blocks. Any exception in that path is swallowed. The remaining properties hold label
 * texts with English defaults and have no callback in this code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Gigabyte.IC.Data.Storage;

namespace MB.CPNT.Internal.Storage
{
    /// <summary>
    /// StorageSummaryPanel.xaml 的互動邏輯
    /// </summary>
    public partial class StorageSummaryPanel : UserControl
    {
        /// <summary>
        /// Dependency property for Scheme
        /// </summary>
        public static readonly DependencyProperty SchemeProperty =
            DependencyProperty.Register("Scheme", typeof(ICStorageDiskDriveInfo), typeof(StorageSummaryPanel),
                new PropertyMetadata(new ICStorageDiskDriveInfo(), OnSchemePropertyChanged));
        /// <summary>
        /// Dependency property for PowerOnTime
        /// </summary>
        public static readonly DependencyProperty PowerOnTimeProperty =
            DependencyProperty.Register("PowerOnTime", typeof(float), typeof(StorageSummaryPanel),
                new PropertyMetadata((float)0, OnPowerOnTimePropertyChanged));
        /// <summary>
        /// Dependency property for AverageEraseCount
        /// </summary>
        public static readonly DependencyProperty AverageEraseCountProperty =
            DependencyProperty.Register("AverageEraseCount", typeof(int), typeof(StorageSummaryPanel),
                new PropertyMetadata(0));
        /// <summary>
        /// Dependency property for AverageEraseCountVisibility
        /// </summary>
        public static readonly DependencyProperty AverageEraseCountVisibilityProperty =
            DependencyProperty.Register("AverageEraseCountVisibility", typeof(Visibility), typeof(StorageSummaryPanel),
                new PropertyMetadata(Visibility.Hidden, OnAverageEraseCountVisibilityPropertyChanged));

        /// <summary>
        /// Dependency property for Header
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("SUMMARY"));
        /// <summary>
        /// Dependency property for DriveHeader
        /// </summary>
        public static readonly DependencyProperty DriveHeaderProperty =
            DependencyProperty.Register("DriveHeader", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("DRIVE"));
        /// <summary>
        /// Dependency property for FeatureHeader
        /// </summary>
        public static readonly DependencyProperty FeatureHeaderProperty =
            DependencyProperty.Register("FeatureHeader", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("FEATURE"));
        /// <summary>
        /// Dependency property for ModelTitle
        /// </summary>
        public static readonly DependencyProperty ModelTitleProperty =
            DependencyProperty.Register("ModelTitle", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("Model"));
        /// <summary>
        /// Dependency property for FirmwareVersionTitle
        /// </summary>
        public static readonly DependencyProperty FirmwareVersionTitleProperty =
            DependencyProperty.Register("FirmwareVersionTitle", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("Firmware Version"));
        /// <summary>
        /// Dependency property for SerialNumberTitle
        /// </summary>
        public static readonly DependencyProperty SerialNumberTitleProperty =
            DependencyProperty.Register("SerialNumberTitle", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("Serial Number"));
        /// <summary>
        /// Dependency property for DriveLetterTitle
        /// </summary>
        public static readonly DependencyProperty DriveLetterTitleProperty =
            DependencyProperty.Register("DriveLetterTitle", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("Drive Letter"));
        /// <summary>
        /// Dependency property for PowerOnTimeTitle
        /// </summary>
        public static readonly DependencyProperty PowerOnTimeTitleProperty =
            DependencyProperty.Register("PowerOnTimeTitle", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("Power-On Time"));
        /// <summary>
        /// Dependency property for PowerOnTimeUnit
        /// </summary>
        public static readonly DependencyProperty PowerOnTimeUnitProperty =
            DependencyProperty.Register("PowerOnTimeUnit", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("Hour(s)"));

        /// <summary>
        /// Dependency property for AverageEraseCountTitle
        /// </summary>
        public static readonly DependencyProperty AverageEraseCountTitleProperty =
            DependencyProperty.Register("AverageEraseCountTitle", typeof(string), typeof(StorageSummaryPanel),
                new PropertyMetadata("Average Erase Count"));
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageSummaryPanel" /> class.
        /// </summary>
        public StorageSummaryPanel()
        {
            // Creates the named text blocks that the change handlers write into.
            InitializeComponent();
        }

        /// <summary>
        /// Setting a different drive runs OnSchemePropertyChanged. The registered default is one
        /// ICStorageDiskDriveInfo instance shared by every panel, and WPF raises no callback for a
        /// default value, so the text blocks keep their XAML content until Scheme is first set.
        /// </summary>
        public ICStorageDiskDriveInfo Scheme
        {
            get => (ICStorageDiskDriveInfo)GetValue(SchemeProperty);
            // SetValue raises the callback only when the new value differs from the current one,
            // so setting the same instance again does not refresh the text.
            set => SetValue(SchemeProperty, value);
        }

        /// <summary>
        /// Shown rounded to a whole number. As with Scheme, the default of 0 raises no callback, so
        /// the value text block is filled only once a non-zero value is set, or zero after a
        /// non-zero one.
        /// </summary>
        public float PowerOnTime
        {
            get => (float)GetValue(PowerOnTimeProperty);
            set => SetValue(PowerOnTimeProperty, value);
        }

        /// <summary>
        /// Has no change callback here, so setting it updates nothing from this code-behind.
        /// </summary>
        public int AverageEraseCount
        {
            get => (int)GetValue(AverageEraseCountProperty);
            set => SetValue(AverageEraseCountProperty, value);
        }

        /// <summary>
        /// Defaults to Hidden, which keeps the row's layout space. The callback runs only when a
        /// different value is set, so the text blocks keep their XAML visibility until then.
        /// </summary>
        public Visibility AverageEraseCountVisibility
        {
            get => (Visibility)GetValue(AverageEraseCountVisibilityProperty);
            set => SetValue(AverageEraseCountVisibilityProperty, value);
        }

        /// <summary>
        /// Header and the title and unit properties below are plain stores with English defaults;
        /// nothing in this class reacts when they change.
        /// </summary>
        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string DriveHeader
        {
            get => (string)GetValue(DriveHeaderProperty);
            set => SetValue(DriveHeaderProperty, value);
        }

        public string FeatureHeader
        {
            get => (string)GetValue(FeatureHeaderProperty);
            set => SetValue(FeatureHeaderProperty, value);
        }

        public string ModelTitle
        {
            get => (string)GetValue(ModelTitleProperty);
            set => SetValue(ModelTitleProperty, value);
        }

        public string FirmwareVersionTitle
        {
            get => (string)GetValue(FirmwareVersionTitleProperty);
            set => SetValue(FirmwareVersionTitleProperty, value);
        }

        public string SerialNumberTitle
        {
            get => (string)GetValue(SerialNumberTitleProperty);
            set => SetValue(SerialNumberTitleProperty, value);
        }

        public string DriveLetterTitle
        {
            get => (string)GetValue(DriveLetterTitleProperty);
            set => SetValue(DriveLetterTitleProperty, value);
        }

        public string PowerOnTimeTitle
        {
            get => (string)GetValue(PowerOnTimeTitleProperty);
            set => SetValue(PowerOnTimeTitleProperty, value);
        }

        public string PowerOnTimeUnit
        {
            get => (string)GetValue(PowerOnTimeUnitProperty);
            set => SetValue(PowerOnTimeUnitProperty, value);
        }

        public string AverageEraseCountTitle
        {
            get => (string)GetValue(AverageEraseCountTitleProperty);
            set => SetValue(AverageEraseCountTitleProperty, value);
        }

        /// <summary>
        /// Handles the on power on time property changed.
        /// </summary>
        private bool HandleOnPowerOnTimePropertyChanged(float newArgs)
        {
            var isHandled = true;
            var strPowerOnTimeText = string.Empty;

            // Zero is written as "0" directly. Any other value goes through "F0", which rounds to
            // a whole number with no group separators, so 12.6 shows as "13" and 1234.4 as "1234".
            if (newArgs == 0)
                strPowerOnTimeText = "0";
            else
                strPowerOnTimeText = string.Format("{0}", newArgs.ToString("F0", CultureInfo.InvariantCulture));

            // Written directly into the named text block each time PowerOnTime changes.
            SmartPowerOnTimeValueTextBlock.Text = strPowerOnTimeText;

            // Always true; the static callback ignores the result.
            return isHandled;
        }

        /// <summary>
        /// Handles the on scheme property changed: the drive's model, firmware, serial number,
        /// drive letters (joined with ", ") and controller features.
        /// </summary>
        private bool HandleOnSchemePropertyChanged(ICStorageDiskDriveInfo newArgs)
        {
            var isHandled = true;
            // Every field below falls back to an empty string when the drive, its
            // IdentifyDeviceData or the field itself is null, so a null Scheme blanks the whole
            // drive section.
            var identifyDeviceData = newArgs?.IdentifyDeviceData;

            // ModelNumber, FirmwareRevision and SerialNumber are shown exactly as
            // IdentifyDeviceData holds them, with no trimming.
            DiskModelValueTextBlock.Text = identifyDeviceData?.ModelNumber ?? string.Empty;
            DiskFirmwareVersionValueTextBlock.Text = identifyDeviceData?.FirmwareRevision ?? string.Empty;
            DiskSerialNumberValueTextBlock.Text = identifyDeviceData?.SerialNumber ?? string.Empty;
            // An absent DriveLetter or Drive leaves the letter text empty rather than throwing.
            DiskDriveLetterValueTextBlock.Text = newArgs?.DriveLetter?.Drive == null ? string.Empty : string.Join(", ", newArgs.DriveLetter.Drive);
            // Features come from ControllerFunction.Text and are blank if either
            // ControllerFunction or its Text is null.
            FeatureeValueTextBlock.Text = identifyDeviceData?.ControllerFunction?.Text ?? string.Empty;

            return isHandled;
        }

        /// <summary>
        /// Handles the on average erase count visibility property changed.
        /// </summary>
        private bool HandleOnAverageEraseCountVisibilityPropertyChanged(Visibility newArgs)
        {
            var isHandled = true;

            // Title and value get the same Visibility, so the row shows or hides as one.
            SmartAverageEraseCountTitleTextBlock.Visibility = newArgs;
            SmartAverageEraseCountValueTextBlock.Visibility = newArgs;

            return isHandled;
        }

        /// <summary>
        /// Handles the Loaded event of the StorageSummaryPanel control.
        /// </summary>
        private void StorageSummaryPanel_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Handles the Unloaded event of the StorageSummaryPanel control.
        /// </summary>
        private void StorageSummaryPanel_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Called when [PowerOnTime property changed].
        /// </summary>
        private static void OnPowerOnTimePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageSummaryPanel _handler = null;
            var _targetValue = (float)0;

            // Callbacks are static and shared by every panel, so the target is recovered from obj;
            // anything that is not a StorageSummaryPanel is ignored.
            _handler = obj as StorageSummaryPanel;

            if (_handler == null)
                return;

            // Any exception from the cast or the handler is discarded. A failed update leaves the
            // text as it was, and the code that set the property sees no error.
            try
            {
                // Unboxes the new value. The property is registered as float, so WPF stores only
                // float values here.
                _targetValue = (float)args.NewValue;

                _handler.HandleOnPowerOnTimePropertyChanged(_targetValue);
            }
            catch (Exception)
            {
                /* DO NOTHING */
            }
        }

        /// <summary>
        /// Called when [Scheme property changed].
        /// </summary>
        private static void OnSchemePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageSummaryPanel _handler = null;

            // As in the other callbacks, a target that is not a panel is ignored.
            _handler = obj as StorageSummaryPanel;

            if (_handler == null)
                return;

            // Follows the same rule as the PowerOnTime callback: exceptions are swallowed.
            try
            {
                // The as-cast turns a null or non-drive value into null, which the handler shows
                // as blank fields.
                _handler.HandleOnSchemePropertyChanged(args.NewValue as ICStorageDiskDriveInfo);
            }
            catch (Exception)
            {
                /* DO NOTHING */
            }
        }

        /// <summary>
        /// Called when [AverageEraseCountVisibility property changed].
        /// </summary>
        private static void OnAverageEraseCountVisibilityPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageSummaryPanel _handler = null;
            // Never used as is: the unboxed new value replaces it before the handler runs.
            var _targetValue = Visibility.Visible;

            _handler = obj as StorageSummaryPanel;

            if (_handler == null)
                return;

            try
            {
                _targetValue = (Visibility)args.NewValue;

                // Applies to both text blocks; Collapsed removes the row's space, while Hidden
                // keeps it.
                _handler.HandleOnAverageEraseCountVisibilityPropertyChanged(_targetValue);
            }
            catch (Exception)
            {
                /* DO NOTHING */
            }
        }
    }
}
