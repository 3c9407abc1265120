/*
 * Keeps a small usage allowance (daily count, used count, last time) in a JSON file under the
 * user's Personal folder and exposes it for binding. The constructor builds the path, creates the
 * folder and a default file when missing, then Load reads the file into the static shared model.
 * Each setter of DailyCount, LastTime and UsedCount writes into that model's field by reference,
 * announces Remain and saves the whole model back to the file. Create, Load and Save serialize
 * their file access on one lock object per instance.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace AudioClips.DeskTop.NF.ViewModels
{
    public class ConfigViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public static string _configPath;

        /// <summary>
        /// Shared by all instances and null until Load runs; the plain getters dereference it
        /// directly, while Remain falls back to 0 through the null checks.
        /// </summary>
        private static ConfigModel _config;

        public int DailyCount
        {
            get => _config.DailyCount;
            // The ref goes straight to the field inside the shared model, so the new value lands
            // in _config itself before OnPropertyChanged saves it.
            set => OnPropertyChanged(ref _config.DailyCount, value, nameof(Remain));
        }
        public DateTime LastTime
        {
            get => _config.LastTime;
            set => OnPropertyChanged(ref _config.LastTime, value, nameof(Remain));
        }

        public int Remain
        {
            get
            {
                // Clamped at zero so overuse never shows a negative count: DailyCount 3 and
                // UsedCount 5 give -2, so 0 is returned; DailyCount 3 and UsedCount 1 give 2.
                if ((_config?.DailyCount ?? 0) - (_config?.UsedCount ?? 0) >= 0)
                    return (_config?.DailyCount ?? 0) - (_config?.UsedCount ?? 0);
                else
                    return 0;
            }
        }

        public int UsedCount
        {
            get => _config.UsedCount;
            set => OnPropertyChanged(ref _config.UsedCount, value, nameof(Remain));
        }

        #region 对目标文件进行一次加锁；以免文件读取错误；
        /// <summary>
        /// 临界区结构，防止多线程操作唯一性；
        /// </summary>
        private object _locker { get; } = new object();

        #endregion 对目标文件进行一次加锁；以免文件读取错误；
        public ConfigViewModel()
        {
            _configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AudioClipData\\config.conf");
            var fileInfo = new FileInfo(_configPath);
            if (!fileInfo.Directory.Exists) fileInfo.Directory.Create();

            // Create runs only when the file is missing, so the OpenOrCreate in Create always
            // starts from an empty file and the default JSON is its whole content.
            if (!fileInfo.Exists) Create(_configPath);
            Load(_configPath);
        }

        /// <summary>
        /// Building this instance runs the constructor, so the config file is created and read the
        /// first time the class is touched; ViewModelLocator hands out this same object.
        /// </summary>
        public static ConfigViewModel Instance = new ConfigViewModel();

        public void Create(string filePath)
        {
            lock (_locker)
            {
                var configModel = new ConfigModel();
                using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    var info = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(configModel));
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
            }
        }

        public void Load(string filePath)
        {
            lock (_locker)
            {
                using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    // The whole file is read in one call into a buffer sized from its length.
                    byte[] file = new byte[fs.Length];
                    fs.Read(file, 0, (int)fs.Length);
                    // An empty file reads as null and is taken as a new config, like a missing one.
                    _config = JsonConvert.DeserializeObject<ConfigModel>(Encoding.UTF8.GetString(file)) ?? new ConfigModel();
                    fs.Close();
                }
            }
            // Going through the LastTime setter stamps the current time and also saves the file,
            // so every load rewrites it.
            LastTime = DateTime.Now;
            RaisePropertyChanged("Remain");
        }

        public void Save(string filePath)
        {
            lock (_locker)
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (!fileInfo.Directory.Exists)
                    fileInfo.Directory.Create();

                // Truncate empties the existing file before the new JSON is written, so no bytes
                // of a longer old version remain; this mode needs the file to exist already.
                using (FileStream fs = new FileStream(_configPath, FileMode.Truncate, FileAccess.ReadWrite))
                {
                    var info = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_config));
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// 更新指定字段重新赋值
        /// </summary>
        /// <typeparam name="T">prop的类型</typeparam>
        /// <param name="source">私有prop的引用</param>
        /// <param name="value">待赋的值</param>
        /// <param name="propertyName">属性名；自动获取；</param>
        protected void OnPropertyChanged<T>(ref T source, T value, [CallerMemberName] string propertyName = null)
        {
            source = value;
            // Only Remain is announced: propertyName is not used, and the setters pass
            // nameof(Remain) anyway.
            RaisePropertyChanged("Remain");
            // Every assignment writes the whole model back, so each setter call costs one file
            // write.
            Save(_configPath);
        }

        public class ConfigModel
        {
            public int UsedCount;
            public int Remain
            {
                get
                {
                    if (DailyCount - UsedCount >= 0)
                    {
                        return DailyCount - UsedCount;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// A fresh model, and so a newly created file, starts with an allowance of 3.
            /// </summary>
            public int DailyCount = 3;
            public DateTime LastTime = DateTime.Now;
        }
    }
}
