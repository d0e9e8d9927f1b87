using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// Utility class to help when using reflection
    /// </summary>
    public static class ReflectionUtility
    {
        /// <summary>
        /// Filled on the first lookup that Type.GetType misses and kept afterwards, so assemblies
        /// loaded later are never searched.
        /// </summary>
        private static List<Assembly> AssembliesList;

        /// <summary>
        /// Gets the type for a class that is located in an assembly
        /// </summary>
        /// <param name="className">Class name with namespace to look for</param>
        /// <returns>Type of the class or null if not found</returns>
        public static Type GetAssemblyType(string className)
        {
            //first see if the assembly is the current running assembly
            var type = Type.GetType(className);
            if (type != null)
            {
                return type;
            }

            //now look through the assemblies of the domain to see if we can find our class type
            if (AssembliesList == null)
            {
                AssembliesList = GetAssemblies();
            }

            foreach (var assembly in AssembliesList)
            {
                type = assembly.GetType(className);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        /// <summary>
        /// Reaches AppDomain through reflection, reading CurrentDomain and calling GetAssemblies by
        /// name, which fails with a null reference if either member is missing.
        /// </summary>
        public static List<Assembly> GetAssemblies()
        {
            var currentDomain = typeof(string).GetTypeInfo().Assembly.GetType("System.AppDomain").GetRuntimeProperty("CurrentDomain").GetMethod.Invoke(null, new object[] { });
            var assemblies = currentDomain.GetType().GetRuntimeMethod("GetAssemblies", new Type[] { }).Invoke(currentDomain, new object[] { }) as Assembly[];
            return assemblies.ToList();
        }
    }
}
