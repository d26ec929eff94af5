namespace GARLAVEX.RetailFramework
{
    using System;
    using System.IO;
    using System.Reflection ;

    using GARLAVEX.RetailFramework;
    using GARLAVEX.RetailFramework.Logging;

    /// <summary>
    /// Assembly Utilities
    /// </summary>
    public static class AssemblyUtils
    {
        /// <summary>
        /// Load Assembly from the GAC
        /// </summary>
        /// <remarks>
        /// Use the full assembly name to ensure "exact" version match
        /// (name, version, culture, token)
        /// </remarks>
        /// <param name="name">Name of the Asssembly to Load in GAC</param>
        /// <returns>Assembly</returns>
        public static Assembly LoadAssembly(string name)
        {
            Assembly assembly = null;
            try
            {
                assembly = Assembly.Load(name);
            }
            catch (Exception ex)
            {
                string msg = string.Format("Unable to load Assembly - {0}  Error={1}", name, ex.Message);
                Logger.LogError(LogCategory.Utility, "AssemblyUtils.LoadAssembly", msg);
                throw new ApplicationException(msg);
            }
            return assembly;
        }

        /// <summary>
        /// Load Assembly from a file path 
        /// </summary>
        /// <param name="filePath">Full path to assembly to load</param>
        /// <returns>Assembly</returns>
        public static Assembly LoadAssemblyFromFile(string filePath)
        {                       
            try
            {
                return Assembly.LoadFrom(filePath);
            }
            catch (Exception ex)
            {
                string msg = string.Format("Unable to load Assembly - {0}  Error={1}", filePath, ex.Message);
                Logger.LogError(LogCategory.Utility, "AssemblyUtils.LoadAssemblyFromFile", msg);
                throw new ApplicationException(msg);
            }
        }

        /// <summary>
        /// Find the loaded assembly whose name matches the file name of the given path
        /// </summary>
        /// <param name="path">Path of the Assembly</param>
        /// <returns>Found Assembly or null</returns>
        public static Assembly FindAssembly(string path)
        {
            Assembly[] loadedAssemblyList = AppDomain.CurrentDomain.GetAssemblies();
            string name = Path.GetFileNameWithoutExtension(path);

            foreach (Assembly singleAssembly in loadedAssemblyList)
            {
                if (string.Compare(singleAssembly.GetName().Name, name, StringComparison.InvariantCultureIgnoreCase)==0)
                {
                    return singleAssembly;
                }
            }

            // Couldn't find it
            return null;
        }


        /// <summary>
        /// Create an Object from an assembly in the App Domain
        /// </summary>
        /// <required>
        /// Assembly having namespace of nameSpace must contain Class Object named objName
        /// Class Object is a Default Constructor
        /// </required>
        /// <param name="dllName">Assembly name</param>
        /// <param name="nameSpace">Namespace of the Object i.e. VSF.Entities</param>
        /// <param name="objName">Class of the Object i.e. Currency</param>
        /// <returns>System.Object or null</returns>
        public static object CreateAssemblyObject(string dllName, string nameSpace, string objName)
        {
            if (dllName == null)
            {
                throw new ArgumentNullException("dllName");
            }
            if (dllName.Trim().Length == 0)
            {
                throw new ArgumentException("dllName parameter is empty or blank");
            }
            if (nameSpace == null)
            {
                throw new ArgumentNullException("nameSpace");
            }
            if (nameSpace.Trim().Length == 0)
            {
                throw new ArgumentException("nameSpace parameter is empty or blank");
            }
            if (objName == null)
            {
                throw new ArgumentNullException("objName");
            }
            if (objName.Trim().Length == 0)
            {
                throw new ArgumentException("objName parameter is empty or blank");
            }

            object obj = null;
            Assembly sourceAssembly = AssemblyUtils.FindAssembly(dllName);
            if (sourceAssembly != null)
            {
                string fullClassName = nameSpace + "." + objName;
                Type classType = sourceAssembly.GetType(fullClassName);
                if (classType == null)
                {
                    Logger.LogError(LogCategory.Entity, "EntityFactory.CreateAssemblyObject", "Failed to Get Class Type {0} in {1} so Entity {2} Create Failed!", fullClassName, dllName, objName);
                    return null;
                }
                obj = Activator.CreateInstance(classType);

                if (obj == null)
                {
                    Logger.LogError(LogCategory.Entity, "EntityFactory.CreateAssemblyObject", "Failed to Create Instance of Class Object of Type {0} in {1} so Entity {2} Create Failed!", fullClassName, dllName, objName);
                    return null;
                }
            }

            return obj;
        }
    }
}
