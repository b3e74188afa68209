using Telsaren.Studio.Automation.Models;

namespace Telsaren.Studio.Automation.Operations;

// The typed parameters of each Studio operation, sent to the gateway as JSON.
internal sealed record StudioGetInfoParameters;

internal sealed record DocumentationSearchParameters(string Query, int MaxResults);

internal sealed record DocumentationReadSectionParameters(string SectionId, int Offset, int MaxCharacters);

internal sealed record SolutionGetSnapshotParameters;

internal sealed record ProjectGetActiveParameters;

internal sealed record DocumentGetTextParameters(string DocumentId, AutomationTextRange? Range);

internal sealed record EditorGetContextParameters;

internal sealed record DiagnosticsListParameters(string? ProjectId);

internal sealed record ProjectCompileParameters(string? ProjectId);

internal sealed record DocumentApplyEditsParameters(string DocumentId, long ExpectedDocumentVersion, AutomationTextEdit[] Edits);

internal sealed record DocumentReplaceTextParameters(string DocumentId, long ExpectedDocumentVersion, string Text);

internal sealed record SourceCreateParameters(
    AutomationSourceContainer Container,
    AutomationSourceKind Kind,
    string Name,
    string Namespace,
    long ExpectedSolutionRevision,
    string? Text);

internal sealed record SourceMoveParameters(string DocumentId, string ParentModuleId, long ExpectedSolutionRevision);

internal sealed record SourceRenameParameters(string DocumentId, string NewName, long ExpectedSolutionRevision);

internal sealed record EditorOpenDocumentParameters(string DocumentId, AutomationTextRange? RevealRange);

internal sealed record SolutionSaveParameters(bool SaveAllDocuments);
