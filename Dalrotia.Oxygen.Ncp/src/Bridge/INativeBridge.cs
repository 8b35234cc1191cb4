namespace Dalrotia.Oxygen.Ncp.Bridge
{
    /// <summary>
    /// Receives the result string of an asynchronous bridge call.
    /// </summary>
    public delegate void NativeBridgeCallback(string result);

    /// <summary>
    /// Script-callable entry point; results come back as serialized output strings.
    /// </summary>
    public interface INativeBridge
    {
        /// <summary>
        ///     Executes a synchronous API request and returns the result in a string format.
        /// </summary>
        /// <param name="api">A supported API call.</param>
        /// <param name="inputArgs">The input arguments. <seealso cref="Bridge.Api.ApiInput.InputArgs" /> </param>
        /// <returns><see cref="Bridge.Api.ApiOutput" /> instance as a JSON string</returns>
        string ProcessSync(string api, string inputArgs);

        /// <summary>
        ///     Executes an asynchronous API request and returns the result on the callback channel
        /// </summary>
        /// <param name="api">A supported API call.</param>
        /// <param name="inputArgs">The input arguments. <seealso cref="Bridge.Api.ApiInput.InputArgs" /> </param>
        /// <param name="callback">The callback.</param>
        void ProcessAsync(string api, string inputArgs, object callback);

        /// <summary>
        /// Supplies the invoker through which asynchronous results reach the caller.
        /// </summary>
        void SetCallbackInvoker(CallbackInvoker callbackInvoker);
        void SetDisplayContext(DisplayContext context);
        /// <summary>
        /// Ties subsequent calls to one message.
        /// </summary>
        void SetMessageId(string messageId);
    }
}
