/*
 * Creates DTM objects by reflection. Every Load method loads the assembly named in the class
 * reference, finds the class by name, runs its constructor and casts the instance to the requested
 * interface. The constructor does nothing with its configuration and Initialize does nothing, so
 * the calls need no set-up order.
 */
using System;
using System.IO;
using System.Reflection;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using Cynorix.InteractionManagement.Configuration;

namespace Cynorix.InteractionManagement
{
    /// <summary>
    /// Creates the DTM objects that a <see cref="DtmObjectLoadingInfo"/> names, from their assemblies.
    /// </summary>
    internal class InteractionManager : IInteractionManager
    {
        public InteractionManager()
        {
        }

        public InteractionManager(InteractionManagerConfiguration configuration)
        {
        }

        public void Initialize(bool isSurrogateProcess)
        {
            // Assemblies are loaded on demand: nothing to prepare.
        }

        public IDtm LoadDtm(DtmObjectLoadingInfo objectLoadingInfo)
        {
            return Load<IDtm>(objectLoadingInfo);
        }

        public IDtmInfoBuilder LoadDtmInfoBuilder(DtmObjectLoadingInfo objectLoadingInfo)
        {
            return Load<IDtmInfoBuilder>(objectLoadingInfo);
        }

        public IStaticFunction LoadStaticFunction(DtmObjectLoadingInfo objectLoadingInfo)
        {
            return Load<IStaticFunction>(objectLoadingInfo);
        }

        public IDtmUiFunction LoadDtmUiFunction(DtmObjectLoadingInfo objectLoadingInfo)
        {
            return Load<IDtmUiFunction>(objectLoadingInfo);
        }

        private static T Load<T>(DtmObjectLoadingInfo objectLoadingInfo)
        {
            var classReference = objectLoadingInfo.DtmObjectRef;
            var assemblyInfo = classReference.AssemblyInfo;
            // Takes the local file path of an absolute URI and the text of a relative one; a null
            // Path gives null. An absolute path later ignores DtmRootPath, because Path.Combine
            // returns its second argument when that argument is rooted.
            var path = assemblyInfo.Path?.IsAbsoluteUri == true ? assemblyInfo.Path.LocalPath : assemblyInfo.Path?.ToString();

            // A relative assembly path is relative to the DTM's root folder.
            var assembly = string.IsNullOrEmpty(path)
                ? Assembly.Load(assemblyInfo.Name)
                : Assembly.LoadFrom(Path.Combine(objectLoadingInfo.DtmRootPath ?? string.Empty, path));

            // GetType with true throws when the class is missing. A class without a public
            // parameterless constructor fails in CreateInstance, and one that lacks the requested
            // interface fails at the cast with InvalidCastException.
            return (T)Activator.CreateInstance(assembly.GetType(classReference.ClassName, true));
        }
    }
}
