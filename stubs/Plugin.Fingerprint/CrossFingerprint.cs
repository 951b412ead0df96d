// Stand-in for Plugin.Fingerprint, written from the app's calls (not the plug-in's source).
// The stand-in phone's fingerprint sensor: answers come from settable state, prompts are counted and reported.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        private static readonly FingerprintStandIn Instance = new FingerprintStandIn();

        public static IFingerprint Current => Instance;

        // Same instance, typed, for the launcher and tests.
        public static FingerprintStandIn Device => Instance;
    }

    public sealed class FingerprintStandIn : IFingerprint
    {
        private int requests;

        // The device has a fingerprint or a passcode.
        public bool HasFingerprint { get; set; } = true;

        // The member's next answers: true = authenticates, false = cancels.
        public bool MemberAuthenticates { get; set; } = true;

        // How many authentication prompts were shown.
        public int Requests => requests;

        // Raised with the request's title each time a prompt is shown.
        public event Action<string> Prompted;

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(HasFingerprint);
        }

        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(
            AuthenticationRequestConfiguration authRequestConfig,
            CancellationToken cancellationToken = default)
        {
            Interlocked.Increment(ref requests);
            Prompted?.Invoke(authRequestConfig?.Title);
            // The system prompt answers after the caller goes on, as on a phone: never within the call.
            await Task.Yield();
            var result = new FingerprintAuthenticationResult();
            if (!HasFingerprint)
            {
                result.Status = FingerprintAuthenticationResultStatus.NotAvailable;
            }
            else if (!MemberAuthenticates)
            {
                result.Status = FingerprintAuthenticationResultStatus.Canceled;
            }
            else
            {
                result.Status = FingerprintAuthenticationResultStatus.Succeeded;
            }
            return result;
        }
    }
}
