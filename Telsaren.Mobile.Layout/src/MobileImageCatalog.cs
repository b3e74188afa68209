namespace Telsaren.Mobile.Layout;

/// <summary>Resource variant referenced by a project display.</summary>
/// <param name="ResourcePath">Project-relative image identity.</param>
/// <param name="Scale">Display scale represented by the variant.</param>
public sealed record MobileImageVariantReference(string ResourcePath, double Scale);

/// <summary>Project-owned resource payload to include in a mobile form.</summary>
/// <param name="RelativePath">Project-relative resource identity.</param>
/// <param name="Data">Resource bytes.</param>
public sealed record MobileResource(string RelativePath, byte[] Data);
