// TelsarenCli.cs imports these namespaces but uses none of their types.
namespace Telsaren.VM { }
namespace Telsaren.DebugProtocol { }
