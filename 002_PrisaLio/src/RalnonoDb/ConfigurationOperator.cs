/*
 * Opens the web configuration for an application path and adds or updates appSettings keys and
 * connection strings in memory. The changes reach disk through Save, or when the instance is
 * disposed.
 */
using System;
using System.Configuration;
using System.Web;

namespace RalnonoDb
{
    internal class ConfigurationOperator : IDisposable
    {
        private Configuration config;

        /// <summary>
        /// Takes the path from the current HTTP request, so it needs an active HttpContext.
        /// </summary>
        public ConfigurationOperator()
            : this(HttpContext.Current.Request.ApplicationPath)
        {
        }

        public ConfigurationOperator(string path)
        {
            this.config = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(path);
        }

        /// <summary>
        /// 为指定的 key 写入值 value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetAppSetting(string key, string value)
        {
            var setting = (AppSettingsSection)config.GetSection("appSettings");
            // A missing key is added and an existing one has its value replaced, so keys are never
            // duplicated.
            if (setting.Settings[key] == null)
            {
                setting.Settings.Add(key, value);
            }
            else
            {
                setting.Settings[key].Value = value;
            }
        }

        /// <summary>
        /// 为指定的 name 写入一组连接字符串
        /// </summary>
        /// <param name="key"></param>
        /// <param name="connectionString"></param>
        public void SetConnectionString(string key, string connectionString)
        {
            // Follows the same add-or-replace rule as SetAppSetting, applied to the
            // connectionStrings section.
            var setting = (ConnectionStringsSection)config.GetSection("connectionStrings");
            if (setting.ConnectionStrings[key] == null)
            {
                var connectionStringSetting = new ConnectionStringSettings(key, connectionString);
                setting.ConnectionStrings.Add(connectionStringSetting);
            }
            else
            {
                setting.ConnectionStrings[key].ConnectionString = connectionString;
            }
        }

        /// <summary>
        /// 保存当前操作保存到Configuration对象的数据，此方法在控制台程序中调用
        /// </summary>
        public void Save()
        {
            this.config.Save();
            // Clearing the reference keeps Dispose from saving a second time; after this the
            // instance holds no configuration, so Save should be the last call.
            this.config = null;
        }

        #region IDisposable

        /// <summary>
        /// 保存当前操作保存到Configuration对象的数据
        /// </summary>
        public void Dispose()
        {
            // Saves only when Save has not already run.
            if (this.config != null)
            {
                this.config.Save();
            }
        }

        #endregion
    }
}
