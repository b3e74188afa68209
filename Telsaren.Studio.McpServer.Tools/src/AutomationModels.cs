namespace Telsaren.Studio.Automation.Models;

internal sealed record AutomationTextRange(int Start, int Length);

internal sealed record AutomationTextEdit(int Start, int Length, string NewText);

internal enum AutomationSourceScope
{
    Solution,
    Project
}

internal enum AutomationSourceKind
{
    Class,
    Module,
    Interface,
    Enum
}

internal sealed record AutomationSourceContainer(
    AutomationSourceScope Scope,
    string? ProjectId,
    string Folder,
    string? ParentModuleId);
