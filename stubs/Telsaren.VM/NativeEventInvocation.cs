// Stand-in for the Telsaren runtime's event invocation: calls one handler stored in an event field.
using Telsaren.Compiler;
using Telsaren.VM;

namespace Telsaren.Runtime.UI;

public static class NativeEventInvocation
{
    /// <summary>Calls a handler (a method value) with the event's source as its receiver.</summary>
    public static Value Invoke(VM.VM vm, TelsarenInstance source, Value handler, Value[] args) =>
        handler.Type == TelsarenType.Method
            ? vm.InvokeMethod(handler.AsMethod, Value.Obj(source), args)
            : throw new RuntimeError("An event handler must be a method.", SourceLocation.None, ErrorCategory.Type);

    /// <summary>Calls every handler in the event field, in order, on a copy of the handler list.</summary>
    internal static void InvokeAll(VM.VM vm, TelsarenInstance source, string declaringType, string eventName, params Value[] args)
    {
        if (!source.TryGetField(EventRuntimeNames.EventField(declaringType, eventName), out var handlers) || !handlers.IsArray) return;
        foreach (var handler in handlers.AsArray.ToArray()) Invoke(vm, source, handler, args);
    }
}
