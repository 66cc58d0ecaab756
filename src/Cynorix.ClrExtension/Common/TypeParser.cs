/*
 * Type names are resolved through custom callbacks, so an assembly already in the AppDomain is
 * used before any fresh load.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Cynorix.ClrExtension.Common
{
    /// <summary>
    /// Resolves assembly-qualified type names against the assemblies loaded in this AppDomain, also those loaded from a path.
    /// </summary>
    internal static class TypeParser
    {
        public static Type GetType(string typeName)
        {
            // The final true makes an unresolvable name throw rather than return null.
            return Type.GetType(typeName, ResolveAssembly, ResolveType, true);
        }

        private static Assembly ResolveAssembly(AssemblyName assemblyName)
        {
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Tries an exact full-name match first, then any loaded assembly with the same simple
            // name whatever its version, and only then Assembly.Load.
            return loadedAssemblies.FirstOrDefault(assembly => assembly.FullName == assemblyName.FullName)
                ?? loadedAssemblies.FirstOrDefault(assembly => assembly.GetName().Name == assemblyName.Name)
                ?? Assembly.Load(assemblyName);
        }

        private static Type ResolveType(Assembly assembly, string typeName, bool ignoreCase)
        {
            return assembly == null
                ? Type.GetType(typeName, false, ignoreCase)
                : assembly.GetType(typeName, false, ignoreCase);
        }
    }
}
