using System;
using System.IO;
using Newtonsoft.Json;

namespace PAY.Client.Utils
{
    /// <summary>
    /// 本地设置：每个类型一个 JSON 文件，保存在程序目录的 settings 文件夹
    /// </summary>
    public class SerializeUtils
    {
        private static string PathOf<T>()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings", typeof(T).Name + ".json");
        }

        public static T Get<T>() where T : class
        {
            return Deserialize<T>();
        }

        /// <summary>
        /// 读取设置，没有时返回 null
        /// </summary>
        public static T Deserialize<T>() where T : class
        {
            var path = PathOf<T>();
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }

        public static void Serialize<T>(T value) where T : class
        {
            var path = PathOf<T>();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value));
        }
    }
}
