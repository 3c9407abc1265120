using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EasyPay.Tool
{
    /// <summary>
    /// Hands out the key/value store of the current user.
    /// </summary>
    public static class LocalDataFactory
    {
        public static LocalData GetLocalDataByCurrentEnv()
        {
            return new LocalData(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EasyPay", "localdata.txt"));
        }
    }

    /// <summary>
    /// A small key/value store kept in a file, one key=value a line.
    /// </summary>
    public class LocalData
    {
        private readonly string _path;

        public LocalData(string path)
        {
            _path = path;
        }

        public void SetValue(string key, string value)
        {
            var values = File.Exists(_path)
                ? File.ReadAllLines(_path).Select(line => line.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2).ToDictionary(pair => pair[0], pair => pair[1])
                : new Dictionary<string, string>();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllLines(_path, values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }
}
