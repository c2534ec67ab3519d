/*
 * Applies RequiredAttribute's rule only while a named dependent property equals a given value,
 * such as requiring a password only in one mode.
 */
using System.ComponentModel.DataAnnotations;

namespace Solrezo.Tools.ArchitectStarter.ViewModels.Validation;

class RequiredIfAttribute : RequiredAttribute
{
  private readonly IfValidator ifValidator;

  public RequiredIfAttribute(String dependentProperty, Object targetValue)
  {
    this.ifValidator = new IfValidator(dependentProperty, targetValue);
  }

  protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
  {
    if (!ifValidator.ShouldValidate(validationContext))
      return ValidationResult.Success;

    // The base rule fails on null and, unless AllowEmptyStrings is set, on empty or
    // whitespace-only strings.
    if (!base.IsValid(value))
    {
      String name = validationContext.DisplayName;
      String err = this.ErrorMessage;
      // The error falls back to "<DisplayName> is required." when no ErrorMessage is configured.
      if (String.IsNullOrEmpty(err))
        err = name + " is required.";

      var memberNames = validationContext.MemberName != null ?
            new[] { validationContext.MemberName } : null;

      return new ValidationResult(err, memberNames);
    }

    return ValidationResult.Success;
  }
}
