using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.PseudoRandomGenerators;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    /// <summary>
    /// Class containing the data for an overwriting pass
    /// </summary>
    public class DeletionMethodPass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="func"> Delegate that takes care of method pass ,might be a constant byte or a random method</param>
        /// <param name="passValue">Will take the form of a byte array or a pseudo-random generator object</param>
        public DeletionMethodPass(DeletionMethodPassFunc func, object passValue = null)
        {
            Function = func;
            PassValue = passValue;
        }

        /// <summary>
        /// The function receives either the stored pass value or the generator supplied at
        /// execution time.
        /// </summary>
        private DeletionMethodPassFunc Function { get; }

        private object PassValue { get; }

        /// <summary>
        /// Executes the delegate function
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="psRandomGen"></param>
        public void Execute(byte[] buffer, PseudoRandomGen psRandomGen)
        {
            // A null PassValue means the pass uses the caller's generator, which is the case for
            // random passes. Constant passes carry their own byte array.
            Function.Invoke(buffer, PassValue ?? psRandomGen);
        }
    }
}
