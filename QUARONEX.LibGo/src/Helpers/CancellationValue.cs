using System.Linq;
using System.Threading;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Provides an easy wrapper for task cancelation offering implicit conversion from bool for convenience.
    /// </summary>
    public class CancellationValue
    {
        private readonly CancellationTokenSource? source;
        public readonly CancellationToken Token;
        /// <summary>
        /// Indicates if cancellation may be requested.
        /// </summary>
        public bool AllowCancel => source != null;
        /// <summary>
        /// Indicates if the wrapped token is capable of being canceled.
        /// </summary>
        public bool CanBeCanceled => Token.CanBeCanceled;
        /// <summary>
        /// Indicates if the cancellation was requested. If not allowed cancellation is never requested.
        /// </summary>
        public bool Canceled => Token.IsCancellationRequested;
        /// <summary>
        /// Static helper to create an instance that is already allowed to be canceled.
        /// </summary>
        /// <returns>The created instance that is allowed to be canceled.</returns>
        public static CancellationValue CreateAllowed()
        {
            // Each call creates its own source, so instances never share cancellation.
            return new CancellationValue(new CancellationTokenSource());
        }
        /// <summary>
        /// Static helper to create an instance that is allowed to be canceled from an existing <see cref="CancellationTokenSource"/>.
        /// </summary>
        /// <returns>The created instance that is allowed to be canceled.</returns>
        public static CancellationValue Create(CancellationTokenSource source)
        {
            return new CancellationValue(source);
        }
        /// <summary>
        /// Static helper to create an instance from an existing <see cref="CancellationToken"/>.
        /// </summary>
        /// <returns>The created instance with the existing cancellation token wrapped.</returns>
        public static CancellationValue Create(CancellationToken token)
        {
            return new CancellationValue(token);
        }
        /// <summary>
        /// The defaultc instance that is not allowed for cancellation.
        /// </summary>
        public static readonly CancellationValue NotAllowed = new CancellationValue();
        /// <summary>
        /// Implicit conversion operator from bool to convert false to <see cref="CancellationValue.NotAllowed"/> and true to an allowed instance.
        /// </summary>
        /// <param name="allowCancel">The value to convert</param>
        /// <returns>The corresponding non cancellable or cancellable instance depending on <paramref name="allowCancel"/>.</returns>
        public static implicit operator CancellationValue(bool allowCancel)
        {
            // true always creates a new cancellable instance; false returns the shared NotAllowed
            // instance.
            return allowCancel ? new CancellationValue(new CancellationTokenSource()) : NotAllowed;
        }
        private CancellationValue()
        {
            this.source = default;
            // CancellationToken.None can never be cancelled, so Canceled stays false.
            Token = CancellationToken.None;
        }

        private CancellationValue(CancellationTokenSource source)
        {
            this.source = source;
            Token = this.source.Token;
        }

        private CancellationValue(CancellationToken token)
        {
            // Without a source SetCanceled does nothing, though the wrapped token can still be
            // cancelled by its owner.
            this.source = default;
            Token = token;
        }
        /// <summary>
        /// Sets the cancellation flag/sends the cancellation message. Does nothing if not allowed (<see cref="AllowCancel"/> == false;).
        /// </summary>
        public void SetCanceled()
        {
            // Cancels the token for every holder of this source.
            source?.Cancel();
        }

    }
}
