// Stand-in for Plugin.Fingerprint (namespaces Plugin.Fingerprint and Plugin.Fingerprint.Abstractions), which NuGet
// does not serve here. No sensor unless a test sets Availability; each prompt answers with the next queued result.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static FingerprintImplementation Current { get; set; } = new FingerprintImplementation();
    }

    public class FingerprintImplementation
    {
        public FingerprintAvailability Availability { get; set; } = FingerprintAvailability.NoSensor;

        // Results of the next prompts, in order; with none queued nobody touches the sensor: the prompt is
        // cancelled (failed when there is no usable sensor).
        public Queue<FingerprintAuthenticationResult> Results { get; } = new Queue<FingerprintAuthenticationResult>();

        public List<AuthenticationRequestConfiguration> Requests { get; } = new List<AuthenticationRequestConfiguration>();

        // Completed at once: the app reads some of these with .Result on the main thread.
        public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false)
            => Task.FromResult(Availability);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
        {
            Requests.Add(authRequestConfig);
            if (Results.Count > 0)
                return Task.FromResult(Results.Dequeue());
            return Task.FromResult(new FingerprintAuthenticationResult
            {
                Status = Availability == FingerprintAvailability.Available
                    ? FingerprintAuthenticationResultStatus.Canceled : FingerprintAuthenticationResultStatus.Failed
            });
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
        public string CancelTitle { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }

    public enum FingerprintAuthenticationResultStatus { Unknown, Succeeded, Failed, Canceled, TooManyAttempts, UnknownError }

    public enum FingerprintAvailability { Available, NoImplementation, NoApi, NoPermission, NoSensor, NoFingerprint, Unknown, Denied, NoFallback }
}
