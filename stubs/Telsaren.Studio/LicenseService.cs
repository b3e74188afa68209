// Stand-in for the licence server client. It always refuses: validation reports that licensed features cannot
// be used, and activation, temporary activation and deactivation fail. It never grants a licence.
namespace Telsaren.Studio.Services.Licensing;

public sealed class LicenseService : ILicenseService
{
	private const string Refusal = "No licence server is available to this build, so licensed features cannot be used.";

	private static LicenseState Refused(string? reason = null) => new()
	{
		IsConfigured = false,
		Condition = LicenseCondition.NotConfigured,
		Summary = "Telsaren Studio is not licensed on this machine.",
		FailureReason = reason ?? Refusal,
		LastValidatedAt = DateTimeOffset.UtcNow,
		StudioReleaseDate = DateOnly.FromDateTime(File.GetLastWriteTimeUtc(typeof(LicenseService).Assembly.Location))
	};

	public Task<LicenseValidationResult> ValidateAsync(bool force, CancellationToken cancellationToken = default) =>
		Task.FromResult(new LicenseValidationResult(Refused()));

	public Task<LicenseOperationResult> ActivateAsync(string key, CancellationToken cancellationToken = default) => Refuse(key);

	public Task<LicenseOperationResult> DeactivateAsync(CancellationToken cancellationToken = default) =>
		Task.FromResult(new LicenseOperationResult(false, "There is no activation on this machine to deactivate.", Refused()));

	public Task<LicenseOperationResult> CreateTemporaryActivationAsync(string key, CancellationToken cancellationToken = default) =>
		Refuse(key);

	public Task<LicenseOperationResult> DeactivateScopedInstanceAsync(string key, string instanceId,
		CancellationToken cancellationToken = default) =>
		Task.FromResult(new LicenseOperationResult(false, $"Activation instance `{instanceId}` is not known.", Refused()));

	private static Task<LicenseOperationResult> Refuse(string key) =>
		Task.FromResult(new LicenseOperationResult(false,
			string.IsNullOrWhiteSpace(key) ? "The licence key is empty." : "The licence key was not activated: " + Refusal, Refused()));
}
