/*
 * Chooses whether a project runs on the VM or on the C# backend, and reports the choice together
 * with where it came from.
 */
using Telsaren.Studio.Models;

namespace Telsaren.CompiledRuntime;

public enum OperationBackend { Vm, CSharp }

public sealed record RuntimeBackendSelection(OperationBackend Backend, string Name, string LogMessage);

public static class RuntimeBackendResolver
{
	/// <summary>
	/// The requested backend wins, then the project setting, then the VM; "auto" (or nothing) defers to the next.
	/// </summary>
	public static RuntimeBackendSelection Resolve(ProjectType projectType, string? projectBackend, string? requestedBackend)
	{
		// Null, blank and "auto" (in any case, with surrounding spaces) all count as unset. For
		// example, a request of "auto" with a project setting of "csharp" picks csharp from
		// Project Settings.
		var (value, source) = !IsAuto(requestedBackend) ? (requestedBackend!, "--backend")
			: !IsAuto(projectBackend) ? (projectBackend!, "Project Settings")
			: ("vm", "default");
		// An explicit value other than vm or csharp throws instead of falling back to the next
		// source.
		var backend = value.Trim().ToLowerInvariant() switch
		{
			"vm" => OperationBackend.Vm,
			"csharp" => OperationBackend.CSharp,
			_ => throw new ArgumentException($"Unknown runtime backend `{value}` from {source}; use vm, csharp, or auto.")
		};
		var name = backend == OperationBackend.CSharp ? "csharp" : "vm";
		return new RuntimeBackendSelection(backend, name, $"Runtime backend for the {projectType} project: {name} ({source}).");
	}

	private static bool IsAuto(string? value) =>
		string.IsNullOrWhiteSpace(value) || value.Trim().Equals("auto", StringComparison.OrdinalIgnoreCase);
}
