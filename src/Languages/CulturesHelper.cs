/*
 * Maps a requested locale name to one of nine supported cultures and to the path of that culture's
 * string-resource dictionary. It also fetches localized warning and error texts from an element's
 * resources. ToFileName first tries the name as given through CheckSupport, then tries it through
 * InternalToLocalName's alias mapping, and falls back to en-US. The static Get*Text methods each
 * build a two-key table and pass it to RetrieveText, which fills the caller's dictionary with the
 * texts it finds. Name comparisons are case-sensitive and use en-US culture rules.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace MB.CPNT.Internal.Languages
{
    public class CulturesHelper
    {
        /// <summary>
        /// Resource keys passed to TryFindResource by the Get*Text methods; a key with no matching
        /// non-blank string is left out of the result.
        /// </summary>
        public const string TXT_KEY_COMMON_WARNING = "COMMON_WARNING";
        public const string TXT_KEY_ERROR_MESSAGE_EXPORT_FAILED = "ERROR_MESSAGE_EXPORT_FAILED";
        public const string TXT_KEY_ERROR_MESSAGE_IMPORT_FAILED_INCORRECT_FORMAT = "ERROR_MESSAGE_IMPORT_FAILED_INCORRECT_FORMAT";
        public const string TXT_KEY_ERROR_MESSAGE_IMPORT_FAILED_INCOMPATIBLE = "ERROR_MESSAGE_IMPORT_FAILED_INCOMPATIBLE";

        /// <summary>
        /// Already carries the "component/" segment, so appending it after "ProjectName;" yields a
        /// WPF pack-style path relative to the assembly.
        /// </summary>
        private const string TXT_FOLDER = "component/Languages";
        /// <summary>
        /// The fallback culture; its resource file name has no locale suffix.
        /// </summary>
        private const string TXT_DEFAULT_LOCAL_NAME = "en-US";
        private const string TXT_PREFIX_FILE_NAME = "StringResources";
        private const string TXT_LOCAL_NAME_TRADITIONAL_CHINESE = "zh-TW";
        private const string TXT_LOCAL_NAME_SIMPLIFIED_CHINESE = "zh-CN";
        private const string TXT_LOCAL_NAME_GERMAN = "de-DE";
        private const string TXT_LOCAL_NAME_SPANISH = "es-ES";
        private const string TXT_LOCAL_NAME_FRENCH = "fr-FR";
        private const string TXT_LOCAL_NAME_JAPANESE = "ja-JP";
        private const string TXT_LOCAL_NAME_KOREAN = "ko-KR";
        private const string TXT_LOCAL_NAME_RUSSIAN = "ru-RU";

        /// <summary>
        /// Used as the assembly part of the resource path that ToFileName builds.
        /// </summary>
        public string ProjectName { get; private set; }

        /// <summary>
        /// ToFileName accepts any name added here as given and points it at
        /// StringResources.&lt;name&gt;.xaml.
        /// </summary>
        public List<string> SupportedCultures { get; private set; }


        public CulturesHelper()
        {
            ProjectName = "MB.CPNT.Internal";
            SupportedCultures = new List<string>();
            SupportedCultures.Add(TXT_DEFAULT_LOCAL_NAME);
            SupportedCultures.Add(TXT_LOCAL_NAME_TRADITIONAL_CHINESE);
            SupportedCultures.Add(TXT_LOCAL_NAME_SIMPLIFIED_CHINESE);
            SupportedCultures.Add(TXT_LOCAL_NAME_GERMAN);
            SupportedCultures.Add(TXT_LOCAL_NAME_SPANISH);
            SupportedCultures.Add(TXT_LOCAL_NAME_FRENCH);
            SupportedCultures.Add(TXT_LOCAL_NAME_JAPANESE);
            SupportedCultures.Add(TXT_LOCAL_NAME_KOREAN);
            SupportedCultures.Add(TXT_LOCAL_NAME_RUSSIAN);
        }

        /// <summary>
        /// For example, "de-DE" passes CheckSupport and gives
        /// /MB.CPNT.Internal;component/Languages/StringResources.de-DE.xaml. "zh-CHT" fails the
        /// check, and InternalToLocalName maps it to "zh-TW". "it-IT" and "de-de" fall back to
        /// "en-US", whose file is /MB.CPNT.Internal;component/Languages/StringResources.xaml. Both
        /// outputs are always set to non-empty values.
        /// </summary>
        public void ToFileName(string sourceLocaleName, out string destinationLocaleName, out string destinationFileName)
        {
            CultureInfo defaultCultureInfo = new CultureInfo(TXT_DEFAULT_LOCAL_NAME);
            string localeName = string.Empty;

            destinationLocaleName = string.Empty;
            destinationFileName = string.Empty;

            if (CheckSupport(sourceLocaleName))
            {
                localeName = sourceLocaleName;
            }
            else
            {
                // Reached only for names that are not supported as given; apart from the en-US
                // fallback, only the aliases zh-CHT and zh-CHS map to a supported culture here.
                localeName = InternalToLocalName(sourceLocaleName);
                // The alias mapping and SupportedCultures are separate lists, so the mapped name
                // is checked again before use.
                if (!CheckSupport(localeName))
                {
                    localeName = TXT_DEFAULT_LOCAL_NAME;
                }
            }

            destinationLocaleName = localeName;
            // The default culture uses the unsuffixed StringResources.xaml, so it is handled
            // before the general suffixed format.
            if (string.Compare(localeName, TXT_DEFAULT_LOCAL_NAME, false, defaultCultureInfo) == 0)
            {
                destinationFileName = string.Format("/{0};{1}/{2}.xaml", this.ProjectName, TXT_FOLDER, TXT_PREFIX_FILE_NAME);
                return;
            }

            destinationFileName = string.Format("/{0};{1}/{2}.{3}.xaml", this.ProjectName, TXT_FOLDER, TXT_PREFIX_FILE_NAME, localeName);
        }

        /// <summary>
        /// Returns without change when keyValuePairs is null. Otherwise it empties the dictionary
        /// and refills it with whichever of the COMMON_WARNING and ERROR_MESSAGE_EXPORT_FAILED
        /// texts the element can find. The reference is never reassigned, so the caller's instance
        /// is filled in place.
        /// </summary>
        public static void GetErrorExportFailedText(FrameworkElement targetFrameworkElement, ref Dictionary<string, string> keyValuePairs)
        {
            List<string> keyTable = null;
            if (keyValuePairs == null)
            {
                return;
            }

            if (keyValuePairs.Count > 0)
            {
                keyValuePairs.Clear();
            }

            keyTable = new List<string>();
            keyTable.Add(TXT_KEY_COMMON_WARNING);
            keyTable.Add(TXT_KEY_ERROR_MESSAGE_EXPORT_FAILED);

            RetrieveText(targetFrameworkElement, keyTable, ref keyValuePairs);
        }

        /// <summary>
        /// Follows the same steps as GetErrorExportFailedText, with the incorrect-format import key
        /// as the second entry.
        /// </summary>
        public static void GetErrorImportFailedIncorrectFormatText(FrameworkElement targetFrameworkElement, ref Dictionary<string, string> keyValuePairs)
        {
            List<string> keyTable = null;
            if (keyValuePairs == null)
            {
                return;
            }

            if (keyValuePairs.Count > 0)
            {
                keyValuePairs.Clear();
            }

            keyTable = new List<string>();
            keyTable.Add(TXT_KEY_COMMON_WARNING);
            keyTable.Add(TXT_KEY_ERROR_MESSAGE_IMPORT_FAILED_INCORRECT_FORMAT);

            RetrieveText(targetFrameworkElement, keyTable, ref keyValuePairs);
        }

        /// <summary>
        /// Follows the same steps as GetErrorExportFailedText, with the incompatible import key as
        /// the second entry.
        /// </summary>
        public static void GetErrorImportFailedIncompatibleText(FrameworkElement targetFrameworkElement, ref Dictionary<string, string> keyValuePairs)
        {
            List<string> keyTable = null;
            if (keyValuePairs == null)
            {
                return;
            }

            if (keyValuePairs.Count > 0)
            {
                keyValuePairs.Clear();
            }

            keyTable = new List<string>();
            keyTable.Add(TXT_KEY_COMMON_WARNING);
            keyTable.Add(TXT_KEY_ERROR_MESSAGE_IMPORT_FAILED_INCOMPATIBLE);

            RetrieveText(targetFrameworkElement, keyTable, ref keyValuePairs);
        }

        public static void GetProfileDefaultDescription(int newKeyIndex, out string defaultDescription)
        {
            int i = 0;
            if (newKeyIndex >= 0)
            {
                i++;
            }
            else
            {
                i = 1;
            }

            defaultDescription = string.Format("Profile {0}", i);
        }

        /// <summary>
        /// TryFindResource searches the element's resource scope and returns null for a missing
        /// key, and a null element throws on the first lookup. The cast expects each found resource
        /// to be a string. Missing or blank texts are skipped, so a caller that indexes the
        /// dictionary directly can hit KeyNotFoundException.
        /// </summary>
        private static void RetrieveText(FrameworkElement targetFrameworkElement, List<string> keyTable, ref Dictionary<string, string> keyValuePairs)
        {
            string result = string.Empty;
            if (keyValuePairs == null)
            {
                return;
            }

            if (keyValuePairs.Count > 0)
            {
                keyValuePairs.Clear();
            }

            // keyTable must hold distinct keys, because a key found twice would make Add throw.
            foreach (string searchKey in keyTable)
            {
                result = (string)targetFrameworkElement.TryFindResource(searchKey);
                if (!string.IsNullOrEmpty(result) && !string.IsNullOrWhiteSpace(result))
                {
                    keyValuePairs.Add(searchKey, result);
                }
            }
        }

        /// <summary>
        /// Runs a linear, case-sensitive match against SupportedCultures, so "en-US" matches and
        /// "en-us" does not. Null or blank names return false.
        /// </summary>
        private bool CheckSupport(string newLocaleName)
        {
            bool result = false;
            string supportedCulture = string.Empty;
            CultureInfo defaultCultureInfo = new CultureInfo(TXT_DEFAULT_LOCAL_NAME);

            if (string.IsNullOrEmpty(newLocaleName) || string.IsNullOrWhiteSpace(newLocaleName))
            {
                return result;
            }

            for (int i = 0; i < SupportedCultures.Count; i++)
            {
                supportedCulture = SupportedCultures[i];
                result = string.Compare(newLocaleName, supportedCulture, false, defaultCultureInfo) == 0;
                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Maps each exact supported name to itself and the legacy .NET names zh-CHT and zh-CHS to
        /// zh-TW and zh-CN. Anything else, including null, becomes en-US.
        /// </summary>
        private string InternalToLocalName(string newLocaleName)
        {
            CultureInfo defaultCultureInfo = new CultureInfo(TXT_DEFAULT_LOCAL_NAME);
            string finalLocalName = string.Empty;

            if (string.Compare(newLocaleName, TXT_LOCAL_NAME_TRADITIONAL_CHINESE, false, defaultCultureInfo) == 0 ||
                string.Compare(newLocaleName, "zh-CHT", false, defaultCultureInfo) == 0)
            {
                finalLocalName = TXT_LOCAL_NAME_TRADITIONAL_CHINESE;
            }
            else if (string.Compare(newLocaleName, TXT_LOCAL_NAME_SIMPLIFIED_CHINESE, false, defaultCultureInfo) == 0 ||
                string.Compare(newLocaleName, "zh-CHS", false, defaultCultureInfo) == 0)
            {
                finalLocalName = TXT_LOCAL_NAME_SIMPLIFIED_CHINESE;
            }
            else if (string.Compare(newLocaleName, TXT_LOCAL_NAME_GERMAN, false, defaultCultureInfo) == 0)
            {
                finalLocalName = TXT_LOCAL_NAME_GERMAN;
            }
            else if (string.Compare(newLocaleName, TXT_LOCAL_NAME_SPANISH, false, defaultCultureInfo) == 0)
            {
                finalLocalName = TXT_LOCAL_NAME_SPANISH;
            }
            else if (string.Compare(newLocaleName, TXT_LOCAL_NAME_FRENCH, false, defaultCultureInfo) == 0)
            {
                finalLocalName = TXT_LOCAL_NAME_FRENCH;
            }
            else if (string.Compare(newLocaleName, TXT_LOCAL_NAME_JAPANESE, false, defaultCultureInfo) == 0)
            {
                finalLocalName = TXT_LOCAL_NAME_JAPANESE;
            }
            else if (string.Compare(newLocaleName, TXT_LOCAL_NAME_KOREAN, false, defaultCultureInfo) == 0)
            {
                finalLocalName = TXT_LOCAL_NAME_KOREAN;
            }
            else if (string.Compare(newLocaleName, TXT_LOCAL_NAME_RUSSIAN, false, defaultCultureInfo) == 0)
            {
                finalLocalName = TXT_LOCAL_NAME_RUSSIAN;
            }
            else
            {
                finalLocalName = TXT_DEFAULT_LOCAL_NAME;
            }

            return finalLocalName;
        }
    }
}
