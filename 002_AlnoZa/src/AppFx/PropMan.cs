using System;
using System.Collections.Generic;
using System.Configuration;
using AlnoZa.AppFxApi;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The program's fixed properties: the appSettings of its .config file, and its folder
    /// (Defs.PN.AppPath, ending in a slash) and title (BrareniaMain.App_Title_PN) unless the file sets them.
    /// </summary>
    public class PropMan : IPropMan
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private readonly Dictionary<string, object> codeObjects = new Dictionary<string, object>();

        public PropMan(string title)
        {
            properties[Defs.PN.AppPath.ToString()] = Utils.FileUtils.AddSlashToPath(AppDomain.CurrentDomain.BaseDirectory);
            properties[BrareniaMain.App_Title_PN] = title;
            foreach (string name in ConfigurationManager.AppSettings.AllKeys)
                properties[name] = ConfigurationManager.AppSettings[name];
        }

        public string this[string name]
        {
            get
            {
                string value;
                return properties.TryGetValue(name, out value) ? value : null;
            }
        }

        public bool ContainsKey(string name)
        {
            return properties.ContainsKey(name);
        }

        public object GetObject(string name)
        {
            return this[name];
        }

        /// <summary>The property names a type ("Namespace.Type, Assembly"); its one object is created on first use.</summary>
        public object GetCodeObject(string name)
        {
            object codeObject;
            if (!codeObjects.TryGetValue(name, out codeObject))
            {
                string typeName = this[name];
                codeObject = string.IsNullOrEmpty(typeName) ? null : Activator.CreateInstance(Type.GetType(typeName, true));
                codeObjects[name] = codeObject;
            }
            return codeObject;
        }
    }
}
