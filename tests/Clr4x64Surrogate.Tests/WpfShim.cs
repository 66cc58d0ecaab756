using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Clr4x64Surrogate.Tests
{
    /// <summary>
    /// Mono has no WPF: answers the loads of PresentationCore and PresentationFramework with dynamic assemblies holding
    /// just UIElement, which ManagedObjectTable.CreateParameterCarrier names, the MessageBox enums of IFrameUi, which
    /// FrameUiRemoteProxy (named by RemoteProxyFactory) and the tests' host frame implement, and an empty Application, the
    /// base of App, whose SynchronizationContext LoadDtmUi runs through.
    /// </summary>
    internal static class WpfShim
    {
        private static readonly Lazy<Assembly> PresentationCore = new Lazy<Assembly>(() => Define("PresentationCore", module =>
            module.DefineType("System.Windows.UIElement", TypeAttributes.Public).CreateType()));

        private static readonly Lazy<Assembly> PresentationFramework = new Lazy<Assembly>(() => Define("PresentationFramework", module =>
        {
            foreach (var name in new[] { "MessageBoxResult", "MessageBoxButton", "MessageBoxImage" })
                module.DefineEnum("System.Windows." + name, TypeAttributes.Public, typeof(int)).CreateType();
            module.DefineType("System.Windows.Application", TypeAttributes.Public).CreateType();
        }));

        static WpfShim()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                args.Name.StartsWith("PresentationCore", StringComparison.Ordinal) ? PresentationCore.Value
                : args.Name.StartsWith("PresentationFramework", StringComparison.Ordinal) ? PresentationFramework.Value
                : null;
        }

        /// <summary>Installs the shim once; later calls do nothing.</summary>
        public static void Install()
        {
        }

        private static Assembly Define(string name, Action<ModuleBuilder> defineTypes)
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
            defineTypes(assembly.DefineDynamicModule(name));
            return assembly;
        }
    }
}
