/*
 * Supplies the captions, message and button labels of the secure erase warning and result dialogs.
 * Each text is looked up as a string resource from the given element and falls back to built-in
 * English text.
 */
using System.Windows;

namespace MB.CPNT.Internal.Storage
{
    /// <summary>The secure erase dialog texts, from the element's language resources.</summary>
    internal static class StorageText
    {
        /// <summary>
        /// TryFindResource searches the element, its ancestors and then the application's
        /// resources; a null element, a missing key or a non-string resource all give the fallback.
        /// </summary>
        private static string Find(FrameworkElement element, string key, string fallback)
        {
            return element?.TryFindResource(key) as string ?? fallback;
        }

        public static void GetSecureEraseWarningText(FrameworkElement element, out string caption, out string text)
        {
            caption = Find(element, "SSD_SECURE_ERASE_WARNING_CAPTION", "Secure Erase");
            text = Find(element, "SSD_SECURE_ERASE_WARNING_TEXT", "All data on this drive will be erased. Continue?");
        }

        public static void GetSecureEraseWarningButtonText(FrameworkElement element, out string yesText, out string noText)
        {
            yesText = Find(element, "SSD_SECURE_ERASE_YES", "Yes");
            noText = Find(element, "SSD_SECURE_ERASE_NO", "No");
        }

        public static void GetSecureEraseResultText(FrameworkElement element, bool succeeded, out string caption, out string text)
        {
            // The result dialog reuses the warning caption key, so both dialogs share one title.
            caption = Find(element, "SSD_SECURE_ERASE_WARNING_CAPTION", "Secure Erase");
            text = succeeded ? Find(element, "SSD_SECURE_ERASE_SUCCEEDED", "Secure erase completed.")
                : Find(element, "SSD_SECURE_ERASE_FAILED", "Secure erase failed.");
        }
    }
}
