/*
 * Runs CompareAttribute's equality check against another member only when a named dependent
 * property equals a given value. Otherwise the field always passes.
 */
using System.ComponentModel.DataAnnotations;

namespace Solrezo.Tools.ArchitectStarter.ViewModels.Validation;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
class CompareIfAttribute : CompareAttribute
{
  private readonly IfValidator ifValidator;

  public CompareIfAttribute(String otherProperty, String dependentProperty, Object targetValue) : base(otherProperty)
  {
    this.ifValidator = new IfValidator(dependentProperty, targetValue);
  }

  protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
  {
    // When the condition does not hold, the comparison is skipped entirely.
    if (!ifValidator.ShouldValidate(validationContext))
      return ValidationResult.Success;

    // ValidationResult.Success is null, so any non-null result from the base means the values
    // differ.
    if (base.IsValid(value, validationContext) != ValidationResult.Success)
    {
      String name = validationContext.DisplayName;
      String err = this.ErrorMessage;
      // With no ErrorMessage set, the fallback says the field is required, even though this check
      // is an equality check.
      if (String.IsNullOrEmpty(err))
        err = name + " is required.";

      // Ties the error to the validated member when its name is known, so the view can show the
      // error next to that field.
      var memberNames = validationContext.MemberName != null ?
          new[] { validationContext.MemberName } : null;

      return new ValidationResult(err, memberNames);
    }

    return ValidationResult.Success;
  }

}
