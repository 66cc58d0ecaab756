// Namespaces that files import but from which they use nothing.
namespace Cynorix.ClrExtension.Common.Logging { }
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteInvocation { }
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteInterfaces { }
namespace Cynorix.ClrExtension.Common.Ui { }
