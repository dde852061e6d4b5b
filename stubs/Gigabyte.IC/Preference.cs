// Stand-in for the maker's Gigabyte.IC.Profile preference store (not to be had): called members
// only. Each application's profiles live as XML files in one folder: index.xml holds the entries
// (ICFileInfoIndex), and {KeyIndex}.xml the configuration saved under each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Gigabyte.IC.Profile
{
    public static class ICXmlGenerater
    {
        public static void SerializeObjectToXML<T>(T value, string filePath)
        {
            using (var stream = File.Create(filePath))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }

        public static T SerializeObjectFromXML<T>(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }

    public class ICFunctionSimplePreference<T> where T : class
    {
        /// <summary>Folder under which each application gets its profile folder.</summary>
        public static string RootFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MB.CPNT.Internal", "Profiles");

        private readonly string m_folder;

        public ICFunctionSimplePreference(ICAPPTypes app)
        {
            m_folder = Path.Combine(RootFolder, app.ToString());
        }

        private string IndexPath
        {
            get { return Path.Combine(m_folder, "index.xml"); }
        }

        private string ConfigPath(ICFileInfoIndex item)
        {
            return Path.Combine(m_folder, item.KeyIndex + ".xml");
        }

        private List<ICFileInfoIndex> ReadIndex()
        {
            return File.Exists(IndexPath) ? ICXmlGenerater.SerializeObjectFromXML<List<ICFileInfoIndex>>(IndexPath) : new List<ICFileInfoIndex>();
        }

        private bool WriteIndex(List<ICFileInfoIndex> items)
        {
            Directory.CreateDirectory(m_folder);
            ICXmlGenerater.SerializeObjectToXML(items, IndexPath);
            return true;
        }

        public void Read(ref List<ICFileInfoIndex> items)
        {
            items.AddRange(ReadIndex());
        }

        /// <summary>Saves the configuration under the entry, adding or replacing the entry.</summary>
        public bool Add(ICFileInfoIndex item, T config)
        {
            if (item == null || config == null)
            {
                return false;
            }
            List<ICFileInfoIndex> items = ReadIndex();
            int index = ICFileInfoIndex.IndexOfPrimaryKey(items, item);
            if (index >= 0)
            {
                items[index] = (ICFileInfoIndex)item.Clone();
            }
            else
            {
                items.Add((ICFileInfoIndex)item.Clone());
            }
            WriteIndex(items);
            ICXmlGenerater.SerializeObjectToXML(config, ConfigPath(item));
            return true;
        }

        public bool ReadProfile(ICFileInfoIndex item, out T config)
        {
            config = null;
            if (item == null || !File.Exists(ConfigPath(item)))
            {
                return false;
            }
            config = ICXmlGenerater.SerializeObjectFromXML<T>(ConfigPath(item));
            return true;
        }

        /// <summary>Writes the entry's fields and makes it the only selected one.</summary>
        public bool UpdateGroup(ICFileInfoIndex item)
        {
            List<ICFileInfoIndex> items = ReadIndex();
            int index = ICFileInfoIndex.IndexOfPrimaryKey(items, item);
            if (index < 0)
            {
                return false;
            }
            items[index] = (ICFileInfoIndex)item.Clone();
            if (item.IsSelected)
            {
                items.Where((entry, i) => i != index).ToList().ForEach(entry => entry.IsSelected = false);
            }
            return WriteIndex(items);
        }

        public bool RemoveGroup(ICFileInfoIndex item)
        {
            List<ICFileInfoIndex> items = ReadIndex();
            int index = ICFileInfoIndex.IndexOfPrimaryKey(items, item);
            if (index < 0)
            {
                return false;
            }
            items.RemoveAt(index);
            File.Delete(ConfigPath(item));
            return WriteIndex(items);
        }

        /// <summary>Saves the source entry's configuration under the destination entry.</summary>
        public bool CopyGroup(ICFileInfoIndex source, ICFileInfoIndex destination)
        {
            T config;
            return ReadProfile(source, out config) && Add(destination, config);
        }
    }
}

namespace Gigabyte.IC.Profile
{
    /// <summary>The profile store for panels that save one configuration per device: a list under each entry.</summary>
    public class ICFunctionPreference<T> where T : class
    {
        private readonly ICFunctionSimplePreference<List<T>> m_store;

        public ICFunctionPreference(ICAPPTypes app)
        {
            m_store = new ICFunctionSimplePreference<List<T>>(app);
        }

        public void Read(ref List<ICFileInfoIndex> items)
        {
            m_store.Read(ref items);
        }

        public bool Add(ICFileInfoIndex item, List<T> configs)
        {
            return m_store.Add(item, configs);
        }

        /// <summary>Fills the list with the configurations saved under the entry.</summary>
        public bool ReadProfile(ICFileInfoIndex item, ref List<T> configs)
        {
            List<T> saved;
            if (!m_store.ReadProfile(item, out saved))
            {
                return false;
            }
            configs.AddRange(saved);
            return true;
        }

        public bool UpdateGroup(ICFileInfoIndex item)
        {
            return m_store.UpdateGroup(item);
        }

        public bool RemoveGroup(ICFileInfoIndex item)
        {
            return m_store.RemoveGroup(item);
        }

        public bool CopyGroup(ICFileInfoIndex source, ICFileInfoIndex destination)
        {
            return m_store.CopyGroup(source, destination);
        }
    }
}
