// Stand-in for the maker's cloud registration and sync services: the rows of each entity set, one
// JSON file per set under $DALBETRO_HOME/cloud (default: a folder in the temp directory), so a
// second run, or a second context (another device of the family), sees what the first one wrote.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Data.Services.Client.InProcessService
{
    internal sealed class RowStore
    {
        private readonly string _folder;
        private readonly Dictionary<string, List<JObject>> _sets = new Dictionary<string, List<JObject>>(StringComparer.Ordinal);
        private readonly Dictionary<string, List<JObject>> _byType = new Dictionary<string, List<JObject>>(StringComparer.Ordinal);
        private readonly HashSet<string> _changed = new HashSet<string>(StringComparer.Ordinal);

        public RowStore()
        {
            var home = Environment.GetEnvironmentVariable("DALBETRO_HOME");
            if (string.IsNullOrWhiteSpace(home))
            {
                home = Path.Combine(Path.GetTempPath(), "DalbeTro");
            }
            _folder = Path.Combine(home, "cloud");
        }

        /// <summary>The rows of one set, read from disk on first use in this request.</summary>
        public List<JObject> Set(string name)
        {
            List<JObject> rows;
            if (_sets.TryGetValue(name, out rows))
            {
                return rows;
            }
            rows = new List<JObject>();
            var path = PathOf(name);
            if (File.Exists(path))
            {
                using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                {
                    rows.AddRange(JArray.Load(reader).OfType<JObject>());
                }
            }
            _sets[name] = rows;
            return rows;
        }

        /// <summary>Names of every set stored so far.</summary>
        public IEnumerable<string> SetNames()
        {
            var names = new HashSet<string>(_sets.Keys, StringComparer.Ordinal);
            if (Directory.Exists(_folder))
            {
                foreach (var file in Directory.GetFiles(_folder, "*.json"))
                {
                    names.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
            return names;
        }

        /// <summary>Rows of one entity type across the entity sets (read once per request: queries only read).</summary>
        public List<JObject> OfType(string typeName)
        {
            List<JObject> rows;
            if (!_byType.TryGetValue(typeName, out rows))
            {
                rows = SetNames()
                    .Where(n => !n.StartsWith("_", StringComparison.Ordinal))
                    .SelectMany(n => Set(n))
                    .Where(r => (string)r[EntityModel.TypeField] == typeName)
                    .ToList();
                _byType[typeName] = rows;
            }
            return rows;
        }

        public JObject Find(string set, string key)
        {
            return key == null ? null : Set(set).FirstOrDefault(r => (string)r[EntityModel.KeyField] == key);
        }

        public void Changed(string set)
        {
            Set(set);
            _changed.Add(set);
        }

        /// <summary>Writes the changed sets back to disk.</summary>
        public void Commit()
        {
            if (_changed.Count == 0)
            {
                return;
            }
            Directory.CreateDirectory(_folder);
            foreach (var name in _changed)
            {
                var path = PathOf(name);
                var temp = path + ".tmp";
                File.WriteAllText(temp, new JArray(_sets[name]).ToString(Formatting.Indented));
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.Move(temp, path);
            }
            _changed.Clear();
        }

        private string PathOf(string name)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return Path.Combine(_folder, name + ".json");
        }
    }
}
