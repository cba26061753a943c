using System;
using System.IO;
using System.Xml.Serialization;
using ConverteIVACaixa2026.Models;

namespace ConverteIVACaixa2026.Helpers
{
    /// <summary>Saves and loads a <see cref="SessionConfig"/> as plain XML.</summary>
    public static class SessionConfigHelper
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SessionConfig));

        /// <summary>The last session lives in the user's application data.</summary>
        public static string LastSessionPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ConverteIVACaixa2026", "UltimaSessao.xml");

        public static void SaveToFile(SessionConfig cfg, string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            using (var w = File.Create(path))
                Serializer.Serialize(w, cfg);
        }

        /// <summary>Null when the file is missing or is not a saved configuration.</summary>
        public static SessionConfig LoadFromFile(string path)
        {
            try
            {
                using (var r = File.OpenRead(path))
                    return (SessionConfig)Serializer.Deserialize(r);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void SaveLastSession(SessionConfig cfg) => SaveToFile(cfg, LastSessionPath);

        public static SessionConfig LoadLastSession() => LoadFromFile(LastSessionPath);
    }
}
