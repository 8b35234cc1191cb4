/*
 * Options for deserializing a token. Signature validation is on by default, and each static
 * property returns a fresh, mutable instance.
 */
namespace Dalrotia.Common.JWT
{
  public class ValidationPolicy
  {
    public static ValidationPolicy IgnoreSignature => new ValidationPolicy { ValidateSignature = false };
    public static ValidationPolicy Default => new ValidationPolicy();

    public ValidationPolicy()
    {
      ValidateSignature = true;
    }

    public bool ValidateSignature { get; set; }
  }
}
