using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Clr4x64Surrogate.Tests
{
    /// <summary>
    /// Mono has no WPF: writes PresentationCore and PresentationFramework into the tests' base directory, where the loads
    /// of this AppDomain and of the AppDomains that AppDomainExtensionManager creates find them. They hold just
    /// UIElement, which ManagedObjectTable.CreateParameterCarrier names, the MessageBox enums of IFrameUi, which
    /// FrameUiRemoteProxy (named by RemoteProxyFactory) and the tests' host frame implement, and an empty Application, the
    /// base of App, whose SynchronizationContext LoadDtmUi runs through.
    /// </summary>
    internal static class WpfShim
    {
        /// <summary>
        /// The runtime runs this once per AppDomain, on first use, which the empty Install
        /// triggers; later calls find the files already written.
        /// </summary>
        static WpfShim()
        {
            Save("PresentationCore", module => module.DefineType("System.Windows.UIElement", TypeAttributes.Public).CreateType());
            Save("PresentationFramework", module =>
            {
                foreach (var name in new[] { "MessageBoxResult", "MessageBoxButton", "MessageBoxImage" })
                    module.DefineEnum("System.Windows." + name, TypeAttributes.Public, typeof(int)).CreateType();
                module.DefineType("System.Windows.Application", TypeAttributes.Public).CreateType();
            });
        }

        /// <summary>Installs the shim once; later calls do nothing.</summary>
        public static void Install()
        {
        }

        private static void Save(string name, Action<ModuleBuilder> defineTypes)
        {
            var fileName = name + ".dll";
            // Save-only access means this domain never runs the dynamic assembly itself; loads by
            // name then find the written file in the base directory.
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, AppDomain.CurrentDomain.BaseDirectory);
            // The module's file name equals the assembly's, so Save writes one file holding both
            // manifest and types.
            defineTypes(assembly.DefineDynamicModule(name, fileName));
            assembly.Save(fileName);
        }
    }
}
