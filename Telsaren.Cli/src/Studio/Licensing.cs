/*
 * Holds the licence state the Studio works from, the results of the licence service's operations,
 * and a token that only a usable state can produce. A caller asks an ILicenseService to validate,
 * activate or deactivate, then reads the returned LicenseState. It passes that state to
 * LicensedFeatureAuthorisation.FromState to get proof that licensed features may be used.
 */
namespace Telsaren.Studio.Services.Licensing;

public enum LicenseCondition { NotConfigured, Active }

/// <summary>What the licence service last knew about this machine's licence.</summary>
public sealed record LicenseState
{
	public bool IsConfigured { get; init; }
	public LicenseCondition Condition { get; init; } = LicenseCondition.NotConfigured;
	public bool IsActivated { get; init; }
	/// <summary>
	/// Both parts must hold, so an activated licence whose condition is still NotConfigured, the
	/// default, gives no licensed features.
	/// </summary>
	public bool CanUseLicensedFeatures => IsActivated && Condition == LicenseCondition.Active;
	public bool RequiresRenewal { get; init; }
	public bool IsOffline { get; init; }
	public string? InstanceId { get; init; }
	public string? CustomerEmail { get; init; }
	public string? CustomerName { get; init; }
	public string? LicenseStatus { get; init; }
	public bool HasConfirmedActivationUsage { get; init; }
	public int ActivationUsage { get; init; }
	public int ActivationLimit { get; init; }
	public DateTimeOffset? ExpiresAt { get; init; }
	public DateTimeOffset? LastValidatedAt { get; init; }
	public DateOnly StudioReleaseDate { get; init; }
	public string Summary { get; init; } = "";
	public string? FailureReason { get; init; }
}

public sealed record LicenseValidationResult(LicenseState State);

public sealed record LicenseOperationResult(bool Success, string? Error, LicenseState State);

public interface ILicenseService
{
	Task<LicenseValidationResult> ValidateAsync(bool force, CancellationToken cancellationToken = default);
	Task<LicenseOperationResult> ActivateAsync(string key, CancellationToken cancellationToken = default);
	Task<LicenseOperationResult> DeactivateAsync(CancellationToken cancellationToken = default);
	Task<LicenseOperationResult> CreateTemporaryActivationAsync(string key, CancellationToken cancellationToken = default);
	Task<LicenseOperationResult> DeactivateScopedInstanceAsync(string key, string instanceId,
		CancellationToken cancellationToken = default);
}

/// <summary>Proof, handed to the packaging engines, that licensed features may be used; only a usable state gives one.</summary>
public sealed class LicensedFeatureAuthorisation
{
	/// <summary>
	/// The constructor is private, so FromState is the only way to obtain an instance.
	/// </summary>
	private LicensedFeatureAuthorisation()
	{
	}

	/// <summary>
	/// Returns null rather than throwing when the state cannot use licensed features, so callers
	/// must check the result for null.
	/// </summary>
	public static LicensedFeatureAuthorisation? FromState(LicenseState state) =>
		state.CanUseLicensedFeatures ? new LicensedFeatureAuthorisation() : null;
}
