/*
 * Lists the actions a rule can take: permanent or one-time permit or block.
 */
namespace Dalrotia.EndpointProtection
{
    public enum RuleAction
    {
        Permit = 1,
        Block = 2,
        PermitOnce = 3,
        BlockOnce = 4,
        /// <summary>
        /// Shares value 3 with PermitOnce, so both names compare equal.
        /// </summary>
        [System.Obsolete("This value is EOL since 2024-12-31. It will be removed.")]
        PermiteOnce = 3
    }
}
