using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper;
using UnityEngine;

namespace Z.Data
{
    /// <summary>
    /// Loads the CSV tables that a config table lists (header "Name,Path", then a row per table,
    /// paths relative to Resources) and keeps each table's rows, header first, by name.
    /// </summary>
    public class DataManager : Singleton<DataManager>
    {
        private readonly Dictionary<string, List<string[]>> _tables = new Dictionary<string, List<string[]>>();

        public void Init(string configPath)
        {
            List<string[]> config = Load(configPath);
            for (int i = 1; i < config.Count; i++)
            {
                _tables[config[i][0]] = Load(config[i][1]);
            }
        }

        public List<string[]> GetTable(string tableName) => _tables[tableName];

        private static List<string[]> Load(string path)
        {
            var rows = new List<string[]>();
            using (var parser = new CsvParser(new StringReader(Resources.Load<TextAsset>(path).text), CultureInfo.InvariantCulture))
            {
                while (parser.Read()) rows.Add(parser.Record);
            }

            return rows;
        }
    }
}
