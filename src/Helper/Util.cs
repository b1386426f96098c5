/*
 * Reads one appSettings value from the configuration file opened for the executing assembly's
 * location, so the lookup follows that assembly file rather than the default application
 * configuration.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Reflection;

namespace horizon.CleaningMachineLib.Helper
{
    public static class Util
    {
        /// <summary>
        /// 从配置文件中读取appSettings节点下键为指定key的值
        /// </summary>
        /// <param name="key">节点名</param>
        /// <returns>节点值</returns>
        public static String GetAppSettings(string key)
        {
            //直接根据当前的exe路径读取配置文件，不要采用ConfigurationManager.AppSettings读取   
            Configuration config
                = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
            AppSettingsSection appSection
                = (AppSettingsSection)config.GetSection("appSettings");

            // Checking AllKeys first makes a missing key return string.Empty instead of reading
            // Value from an absent entry.
            if (appSection.Settings.AllKeys.Contains(key))
            {
                return appSection.Settings[key].Value;
            }
            return string.Empty;
        }
    }
}
