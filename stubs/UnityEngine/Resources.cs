// A stand-in for the engine's Resources and AssetBundle, written from what the project's scripts call:
// Resources reads the files under Host.ResourcesPath, an AssetBundle the entries of a zip.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>Loads Resources/&lt;path&gt;.&lt;any extension&gt;; the same file gives the same object.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        /// <summary>The folder a path names, matched case-insensitively as the engine does, or null.</summary>
        static string Folder(string path)
        {
            string dir = Host.ResourcesPath;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (dir == null || !Directory.Exists(dir)) return null;
                dir = Array.Find(Directory.GetDirectories(dir), d => Same(Path.GetFileName(d), part));
            }
            return dir;
        }

        static Object Get(string file)
        {
            Object o;
            if (!cache.TryGetValue(file, out o) || !o)
                cache[file] = o = Assets.Make(Path.GetFileNameWithoutExtension(file), Path.GetExtension(file), File.ReadAllBytes(file));
            return o;
        }

        public static Object Load(string path, Type type)
        {
            int cut = path.LastIndexOf('/');
            string dir = Folder(path.Substring(0, Math.Max(cut, 0))), name = path.Substring(cut + 1);
            if (dir == null) return null;
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (!Same(Path.GetFileNameWithoutExtension(f), name)) continue;
                Object o = Get(f);
                if (type.IsInstanceOfType(o)) return o;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>Everything of the type in the folder and its subfolders, in path order.</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> r = new List<Object>();
            string dir = Folder(path);
            if (dir == null) return r.ToArray();
            string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                Object o = Get(f);
                if (type.IsInstanceOfType(o)) r.Add(o);
            }
            return r.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }

        /// <summary>
        /// The empty body frees nothing and returns void. Unity's version releases unreferenced
        /// assets and returns an AsyncOperation to wait on.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>A zip of asset files, found by path without extension (or by file name).</summary>
    public class AssetBundle : Object
    {
        Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal AssetBundle(byte[] zip)
        {
            using (ZipArchive z = new ZipArchive(new MemoryStream(zip)))
                foreach (ZipArchiveEntry e in z.Entries)
                {
                    if (e.FullName.EndsWith("/")) continue;
                    MemoryStream m = new MemoryStream();
                    using (Stream s = e.Open()) s.CopyTo(m);
                    entries[e.FullName] = m.ToArray();
                }
        }

        Object Get(string entry)
        {
            Object o;
            if (!loaded.TryGetValue(entry, out o) || !o)
                loaded[entry] = o = Assets.Make(Path.GetFileNameWithoutExtension(entry), Path.GetExtension(entry), entries[entry]);
            return o;
        }

        static string Bare(string entry) { int dot = entry.LastIndexOf('.'); return dot > entry.LastIndexOf('/') ? entry.Substring(0, dot) : entry; }

        List<string> Find(string name)
        {
            List<string> r = new List<string>(), shortNames = new List<string>();
            foreach (string e in entries.Keys)
            {
                if (string.Equals(Bare(e), name, StringComparison.OrdinalIgnoreCase)) r.Add(e);
                else if (string.Equals(Path.GetFileNameWithoutExtension(e), name, StringComparison.OrdinalIgnoreCase)) shortNames.Add(e);
            }
            return r.Count > 0 ? r : shortNames;
        }

        public Object LoadAsset(string name, Type type)
        {
            foreach (string e in Find(name))
            {
                Object o = Get(e);
                if (type.IsInstanceOfType(o)) return o;
            }
            return null;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> r = new List<Object>();
            List<string> keys = new List<string>(entries.Keys);
            keys.Sort(StringComparer.Ordinal);
            foreach (string e in keys)
            {
                Object o = Get(e);
                if (type.IsInstanceOfType(o)) r.Add(o);
            }
            return r.ToArray();
        }

        /// <summary>Forgets the entries; with true also destroys what was loaded from them.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in loaded.Values)
                    if (o) Destroy(o);
            entries.Clear();
            loaded.Clear();
        }
    }
}
