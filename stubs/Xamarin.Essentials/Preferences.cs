// Stand-in for Xamarin.Essentials Preferences and VersionTracking (served, but off a device every call throws).
// A key-value store kept in preferences.xml in the app's data folder, so a restarted app sees it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object trava = new object();

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Ler(key, "bool"), out var valor) ? valor : defaultValue;

        public static string Get(string key, string defaultValue) => Ler(key, "string") ?? defaultValue;

        public static void Set(string key, bool value) => Gravar(key, "bool", value ? "true" : "false");

        public static void Set(string key, string value) => Gravar(key, value == null ? null : "string", value);

        public static void Remove(string key) => Gravar(key, null, null);

        static string Arquivo => Path.Combine(FileSystem.AppDataDirectory, "preferences.xml");

        static XDocument Abrir() => File.Exists(Arquivo) ? XDocument.Load(Arquivo) : new XDocument(new XElement("map"));

        static string Ler(string key, string tipo)
        {
            lock (trava)
                return Abrir().Root.Elements(tipo).FirstOrDefault(e => (string)e.Attribute("name") == key)?.Value;
        }

        // A null type removes the key.
        static void Gravar(string key, string tipo, string value)
        {
            lock (trava)
            {
                var doc = Abrir();
                doc.Root.Elements().Where(e => (string)e.Attribute("name") == key).Remove();
                if (tipo != null)
                    doc.Root.Add(new XElement(tipo, new XAttribute("name", key), value));
                doc.Save(Arquivo);
            }
        }
    }

    // Versions seen are kept in versiontracking.txt in the data folder; the app's version and build are one number here.
    public static class VersionTracking
    {
        static readonly Lazy<bool> primeira = new Lazy<bool>(() =>
        {
            var versao = (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName().Version.ToString();
            var arquivo = Path.Combine(FileSystem.AppDataDirectory, "versiontracking.txt");
            var vistas = File.Exists(arquivo) ? File.ReadAllLines(arquivo) : new string[0];
            if (!vistas.Contains(versao))
                File.AppendAllLines(arquivo, new[] { versao });
            return !vistas.Contains(versao);
        });

        public static bool IsFirstLaunchForCurrentVersion => primeira.Value;

        public static bool IsFirstLaunchForCurrentBuild => primeira.Value;
    }
}
