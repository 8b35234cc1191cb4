/*
 * Product identifier that combines an integer signature with an optional patch key, written as
 * "signature-patch". For a MissingPatch, the key is built from its title and date. TryParse reads
 * the format back from ProductIdentifier.Id, and IsFor matches a patch by rebuilding its key.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
    using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;

    internal class ComplexProductId
    {
        public ComplexProductId(int signature)
        {
            Signature = signature;
        }

        public ComplexProductId(int patchManagementProductSignature, MissingPatch patch)
            : this(patchManagementProductSignature, CreatePatchId(patch))
        {
        }

        private ComplexProductId(int signature, string patch)
        {
            Signature = signature;
            Patch = patch;
        }

        public int Signature { get; }

        public string Patch { get; }

        /// <summary>
        /// A parsed "42" (null patch) or "42-" (empty patch) both count as plain products.
        /// </summary>
        public bool IsPatch => !string.IsNullOrEmpty(Patch);

        public bool IsFor(MissingPatch patch)
        {
            return CreatePatchId(patch) == Patch;
        }

        public override string ToString()
        {
            // When Patch is null the output is "42-", which TryParse reads back with an empty
            // patch, so IsPatch stays false.
            return $"{Signature}-{Patch}";
        }

        public static bool TryParse(ProductIdentifier value, out ComplexProductId id)
        {
            id = null;
            if (string.IsNullOrEmpty(value.Id))
            {
                return false;
            }

            // The split takes at most two parts, so dashes inside the patch key survive:
            // "42-Title-Date" gives "42" and "Title-Date".
            var parts = value.Id.Split(new[] { '-' }, 2);
            // A non-numeric prefix fails the parse, and id stays null.
            if (!int.TryParse(parts[0], out var signature))
            {
                return false;
            }

            id = new ComplexProductId(signature, parts.Length > 1 ? parts[1] : null);
            return true;
        }

        private static string CreatePatchId(MissingPatch patch)
        {
            // The same title-dash-date form is used both when building an id and in IsFor, so the
            // two must stay in step.
            return patch.Title + "-" + patch.Date;
        }
    }
}
