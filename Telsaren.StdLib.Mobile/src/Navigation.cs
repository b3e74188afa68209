/*
 * Immutable records describing a saved navigation checkpoint: the application and its selected
 * tab, its stacks, and each stack's ordered pages with ids, header, optional state text and a
 * title style that defaults when omitted.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Telsaren.Runtime.UI;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

public sealed record MobileCheckpointData(
    string ApplicationName,
    string? BundleIdentifier,
    Guid SelectedTabId,
    IReadOnlyList<MobileCheckpointStackData> Stacks);

public sealed record MobileCheckpointStackData(
    Guid StackId,
    IReadOnlyList<MobileCheckpointPageData> Pages);

public sealed record MobileCheckpointPageData(
    Guid InstanceId,
    Guid SourceId,
    string Header,
    string? State,
    Telsaren.Mobile.Layout.MobilePageTitleStyle TitleStyle = default);
